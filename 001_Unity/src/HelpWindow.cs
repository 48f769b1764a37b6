/*
 * Help browser with three views shown one at a time: a two-column directory tree, a page view
 * whose url markup becomes coloured clickable links, and a list of full-text search results. Init
 * must run before a search or ShowHelp(string), because it sets the help system and the entry
 * lists. It builds the tree recursively from entries with an empty parent, then moves the lower
 * half to the second column. Scroll events from the content and from every generated entry go to
 * the shared scroll area. Search results reuse pooled entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel;

public class HelpWindow : BaseWindow {
    [Header("Directory")]
    public GameObject dirParent;
    public GameObject dirCol1;
    public GameObject dirCol2;
    public DirEntry dirPrefab;    
    public UIButton btDirectory;

    [Header("Page")]
    public GameObject viewParent;
    public Translate headline;
    public UILabel content;
    
    [Header("Search")]
    public UIGrid searchParent;
    public HelpResultEntry resPrefab;
    public UIInput searchField;
    public UIButton btSearch;
    
    [Header("General")]
    public UIScrollView scrollarea;	
	
	/// <summary>
	/// Pool of result entries that only grows. Surplus entries are deactivated, not destroyed.
	/// </summary>
	private List<HelpResultEntry> hrlist;
	private List<DirEntry> dlist;
	private HelpSystem hs;
	private HelpEntry[] lastresult;
    /// <summary>
    /// Last query that was run; while it is empty, no search has run and the search button stays
    /// disabled.
    /// </summary>
    private string lastsearch = string.Empty;
    /// <summary>
    /// Entry in the page view, or null in the directory and search views. OnLocalize uses it to
    /// redraw the page.
    /// </summary>
    private HelpEntry cEntry;

    public Color linkColor = Color.blue;

    protected override void Start()
    {
        base.Start();
        EventDelegate.Add(btDirectory.onClick, ShowDirectory);
        UIEventListener.Get(content.gameObject).onClick += HandleLinkClick;
        EventDelegate.Add(btSearch.onClick, ShowSearchResult);        
        EventDelegate.Add(searchField.onChange, SearchFieldChange);
        UIEventListener.Get(content.gameObject).onScroll += ForwardScroll;
    }

    private void SearchFieldChange()
    {
        // Queries under three characters are ignored and the previous results stay.
        if (searchField.value.Length < 3) return;
        ShowSearchResult();

        // When the new query extends the last one, such as "engi" after "eng", the previous result
        // is passed to FullTextSearch along with the query.
        if (!string.IsNullOrEmpty(lastsearch) && searchField.value.StartsWith(lastsearch))
        {
            lastresult = hs.FullTextSearch(searchField.value, lastresult);
        }
        else
        {
            lastresult = hs.FullTextSearch(searchField.value);
        }
        lastsearch = searchField.value;

        HelpResultEntry hre;
        for (int i = 0; i < lastresult.Length; i++)
        {
            HelpEntry te = lastresult[i];
            // Pooled entries are reused by index. A new one is created only when the results
            // outnumber the pool, and it gets its scroll forwarder then.
            if (i < hrlist.Count)
            {
                hre = hrlist[i];
            }
            else
            {
                GameObject go = NGUITools.AddChild(searchParent.gameObject, resPrefab.gameObject);
                hre = go.GetComponent<HelpResultEntry>();
                go.name = "hrlist_" + i;
                hrlist.Add(hre);
                UIEventListener.Get(hre.bt.gameObject).onScroll += ForwardScroll;
            }

            hre.SetEntry(te, lastsearch);
            hre.gameObject.SetActive(true);
        }

        // Entries past the result count are hidden: with 3 results and 5 pooled entries, entries 3
        // and 4 become inactive.
        for (int i = lastresult.Length; i < hrlist.Count; i++) hrlist[i].gameObject.SetActive(false);

        searchParent.repositionNow = true;
        scrollarea.ResetPosition();
        scrollarea.UpdateScrollbars(true);
    }

    private void ForwardScroll(GameObject go, float delta)
    {
        scrollarea.Scroll(delta);
    }

    private void HandleLinkClick(GameObject go)
    {
        // The url comes from the content label at the last click's world position. A click on
        // plain text only logs.
        string url = content.GetUrlAtPosition(UICamera.lastWorldPosition);
        if (!string.IsNullOrEmpty(url)) ShowHelp(url);        
        else Debug.Log("Didn't click on a url");
    }

    public void Init()
    {
        // The result pool survives a repeated Init, but the directory list is rebuilt; OnLocalize
        // destroys its old entries first.
        if (hrlist == null) hrlist = new List<HelpResultEntry>();
        dlist = new List<DirEntry>();
        hs = BaseGameData.inst.help;
        List<HelpEntry> hel = new List<HelpEntry>();
        hel.AddRange(hs.GetByParent(string.Empty));
        hel.Sort(SortByHeadline);
        // p is the running vertical offset: each top-level entry is placed at -p, and p grows by
        // the entry's total height, children included.
        int p = 0;
        foreach (HelpEntry he in hel)
        {
            DirEntry de = AddEntry(he, dirCol1, p, true);
            if (p == 0)
            {
                UIKeyNavigation kb = de.GetComponent<UIKeyNavigation>();
                if (kb != null) kb.startsSelected = true;
            }
            dlist.Add(de);
            p += de.TotalHeight;
            UIEventListener.Get(de.bt.gameObject).onScroll += ForwardScroll;
        }

        // col is half of the total height. Entries whose y lies below -col move to the second
        // column and are restacked from 0. For example, entries at 0, -40 and -100 with heights
        // 40, 60 and 50 give p = 150 and col = 75, so only the third entry moves, to y 0.
        int col = p / 2;
        p = 0;
        Transform par = dirCol2.transform;
        for (int i = 0; i < dlist.Count; i++)
        {
            Transform go = dlist[i].transform;
            if (go.localPosition.y > -col) continue;
            go.parent = par;
            dlist[i].transform.localPosition = new Vector3(0, -p, 0);
            p += dlist[i].TotalHeight;
        }

    }

    void OnLocalize()
    {
        // Before the first Init there is nothing to rebuild.
        if (dlist == null) return;

        foreach (DirEntry de in dlist)
        {
            Destroy(de.gameObject);
        }
        Init();
        // btDirectory is enabled in the page and search views, and cEntry is set only in the page
        // view, so only an open page is redrawn in the new language.
        if (btDirectory.isEnabled && cEntry != null)
        {
            ShowHelp(cEntry);
        }
    }
		
	private int SortByHeadline(HelpEntry a, HelpEntry b) {
		return a.Headline.CompareTo(b.Headline);
	}
	
	/// <summary>
	/// Builds one directory entry and, recursively, its children sorted by headline beneath it.
	/// Child offsets start at the entry's own height, children are indented by 25, and top-level
	/// entries sit at x 0.
	/// </summary>
	private DirEntry AddEntry(HelpEntry he, GameObject parent, int pos, bool isFirst = false) {
		GameObject go = NGUITools.AddChild(parent, dirPrefab.gameObject);
		go.name = "HelpEntry_" + pos;
		DirEntry de = go.GetComponent<DirEntry>();
        de.SetEntry(he, new Vector3(isFirst ? 0 : 25, -pos, 0));
		List<HelpEntry> hel = new List<HelpEntry>();
		hel.AddRange(hs.GetByParent(he.ID));
		hel.Sort(SortByHeadline);
		int p = de.elHeight;
        foreach (HelpEntry nhe in hel)
        {
            DirEntry chd = AddEntry(nhe, go, p, false);
            de.children.Add(chd);
            p += chd.TotalHeight;
            UIEventListener.Get(chd.bt.gameObject).onScroll += ForwardScroll;
        }

		return de;
	}

    public void ShowSearchResult()
    {
        cEntry = null;
        searchParent.gameObject.SetActive(true);
        dirParent.SetActive(false);
        viewParent.SetActive(false);
        btDirectory.isEnabled = true;
        btSearch.isEnabled = false;

        scrollarea.ResetPosition();
        scrollarea.UpdateScrollbars(true);
    }

    public void ShowHelp(HelpEntry data) {
		cEntry = data;
		btDirectory.isEnabled = true;
        // The search button is enabled only once a search has run, so the user can go back to
        // those results.
        btSearch.isEnabled = !string.IsNullOrEmpty(lastsearch);
		headline.LangKey = data.LangKey + "_hl";
		string rest = data.Text;
		dirParent.SetActive(false);
		viewParent.SetActive(true);
        searchParent.gameObject.SetActive(false);

        if (!vis) Show();		
		
		// Wraps each url tag in colour and underline markup: "[url=a]Text[/url]" becomes
		// "[c][colour][u][url=a]Text[/url][/u][-][/c]", with the colour taken from linkColor.
		rest = rest.Replace("[url=", "[c][" + NGUIText.EncodeColor(linkColor) + "][u][url=").Replace("/url]", "/url][/u][-][/c]");
		
		content.text = rest;
        scrollarea.ResetPosition();
        scrollarea.UpdateScrollbars(true);
    }

    IEnumerator DelayedResize() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        content.ResizeCollider();
    }
	
	public void ShowHelp(string id) {        
		HelpEntry he;
		if (!string.IsNullOrEmpty(id) && hs.repo.TryGetValue(id, out he)) {
			ShowHelp(he);
		} else {
            Debug.LogWarning("Didn't find helpid " + id);
            // An unknown id opens the directory only when IsVisible is false; otherwise the window
            // stays as it is.
            if (!IsVisible) ShowDirectory();
        }
	}
	
	public void ShowDirectory() {
		cEntry = null;
		btDirectory.isEnabled = false;
        btSearch.isEnabled = !string.IsNullOrEmpty(lastsearch);
        dirParent.SetActive(true);
		viewParent.SetActive(false);
		searchParent.gameObject.SetActive(false);

        if (!vis) Show();

        scrollarea.ResetPosition();
        scrollarea.UpdateScrollbars(true);
    }

    /// <summary>
    /// Clearing searchField fires its change handler, which returns early on the now-short query.
    /// Mouse input is turned back on for every UI camera, undoing OnControllerUpdate.
    /// </summary>
    public override void Hide() {
        if (vis) {
            if (WindowMCP.iface != null) WindowMCP.iface.HidingWindow(this);
            if (btMove != null) btMove.SavePos(false);
            vis = false;
        }
		
		win.SetActive(false);
		searchField.value = string.Empty;
		foreach (UICamera cam in UICamera.list) {
			cam.useMouse = true;
		}
    }
    /// <summary>
    /// While a controller is active, mouse input is off on all UI cameras and the search field is
    /// hidden.
    /// </summary>
    public override void OnControllerUpdate() {
        base.OnControllerUpdate();
		foreach (UICamera cam in UICamera.list) {
			cam.useMouse = !InputControl.ControllerActive;
		}
		searchField.gameObject.SetActive(!InputControl.ControllerActive);
    }

    protected override void Update()
    {
        base.Update();

        if (cInput.GetKeyDown("Help") || (InputControl.ControllerActive && cInput.GetKeyDown("ControllerHelp"))) {
			ShowDirectory();
		}
    }

    public override void OnBtHelp()
    {
        ShowDirectory();
    }

    /// <summary>
    /// OnControllerUpdate runs on every Show, even when the window is already visible, so the input
    /// mode follows the controller state.
    /// </summary>
    public override void Show() {
        if (!vis) {
            if (WindowMCP.iface != null) WindowMCP.iface.ShowingWindow(this);
            if (btMove != null) btMove.RestorePos(false);
            win.SetActive(true);
            vis = true;
        }
        OnControllerUpdate();
    }
}
