/*
 * Keeps one list entry per child company of the HQ, refreshed each time the window is shown.
 * Existing entries are marked, those whose company is still present are kept, entries are added
 * for new companies and the rest are destroyed. When a controller is in use, hovering an entry
 * centers the scroll view on it.
 */
using UnityEngine;
using System.Collections.Generic;
using IndustryModel;
using IndustryModel.Tool;
using IndustryModel.Data;

/// <summary>
/// Shows a Company List. By Default this creates one entry on start, and then uses only that as a prefab, instancing it.
/// </summary>
public class CompanyListWindow : BaseWindow
{

    public GameObject listEntryPrefab;
    public UIGrid listGrid;
    public Translate tCostPerUnit;
    public UIScrollView scrollview;

    private List<CompanyListEntry> actualList;
    UICenterOn centeron;

    protected override void Start()
    {
        base.Start();
        actualList = new List<CompanyListEntry>();
        centeron = scrollview.GetComponent<UICenterOn>();
    }



    public override void Show()
    {
        base.Show();
        UpdateCompanyList();
    }

    void OnLocalize()
    {
        //Update translation params
        try
        {
            MainCompany mc = GameControl.inst.game.HQ;
            // Fills the cost label's first parameter with the first child company's unit short
            // name. Any exception, such as a missing game or an empty child list, is ignored.
            tCostPerUnit.UpdateSingleParam(0, mc.children[0].Comm.UnitShort);
        }
        catch (System.Exception)
        {
        }
    }

    void UpdateCompanyList()
    {
        //Set all visible companies to delete.
        foreach (CompanyListEntry c in actualList)
        {
            // Mark phase: any entry not confirmed in the loop below is removed at the end.
            c.checkDone = false;
        }

        //Get company list and assign
        MainCompany m = GameControl.inst.game.HQ;

        OnLocalize(); //Translation

        foreach (Company c in m.children)
        {
            bool found = false;
            foreach (CompanyListEntry f in actualList)
            {
                if (f.cc == c)
                {
                    f.checkDone = true;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                //Not in this list - add
                GameObject go = NGUITools.AddChild(listGrid.gameObject, listEntryPrefab);
                CompanyListEntry cl = go.GetComponent<CompanyListEntry>();

                UIKeyNavigation x = go.GetComponentInChildren<UIKeyNavigation>();
                if (x != null)
                {
                    UIEventListener.Get(x.gameObject).onHover = OnElementHover;

                    // The first entry ever added to the list starts selected for key navigation.
                    if(actualList.Count == 0)
                    {
                        //Our first one
                        x.startsSelected = true;
                    }

                }
                cl.SetCompany(c);
                actualList.Add(cl);
            }
        }


        //Delete remaining
        int i = 0;
        // The index advances only on kept entries, because RemoveAt shifts the next entry into the
        // current slot.
        while (i < actualList.Count)
        {
            if (actualList[i].checkDone == false)
            {
                //Delete
                Destroy(actualList[i].gameObject);
                actualList.RemoveAt(i);
            }
            else
                i++;
        }

        //Update
        listGrid.Reposition();

        //Reset scroll view position to top
        scrollview.ResetPosition();

    }

    void OnElementHover(GameObject go, bool state)
    {

        // Centers only while a controller is in use, when the pointer enters the entry, and when
        // the list is tall enough to scroll vertically.
        if(InputControl.ControllerActive && state && scrollview.shouldMoveVertically)
        {
            centeron.CenterOnAdv(go.transform);
        }
    }
}
