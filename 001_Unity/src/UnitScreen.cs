/*
 * Base window that lists units in a scrolling grid, filtered by unit type and production resource
 * and sorted by a chosen column. Start connects the two multi-switches to FilterChange and the
 * headline buttons to SortChange, and installs CustomGridSort as the grid's comparer. A filter
 * change stores the switch value, lets the subclass rebuild filteredUnits in UpdateByFilters, and
 * then RedrawDisplay reuses or creates entries in FillDisplay and repositions the grid. SetCompany
 * has to run before the filters are used, because it builds prodFilter and the production switch
 * labels. The sort column and direction live in sortedByVal and sortinvert, and the SortedBy
 * property changes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IndustryModel.Unit;
using IndustryModel.Tool;
using IndustryModel.Data;

public abstract class UnitScreen : CompanyWindow {
	protected enum SortBy {Type, Caption, Capacity, Cost, Delay, State, Upkeep}

	public GameObject unitPrefab;

	public UIMultiSwitch msUnitType;
	public UIMultiSwitch msProductionType;

	public UIScrollView scrollView;
	public UIPanel scrollPanel;
	public Translate headline;
	public GameObject emptyLabel;
	public UIButton[] sortHeadlines;
	public UISmoothGrid parentGrid;

	public Color sortSpriteSorted;
	public Color sortSpriteNormal;

	/// <summary>
	/// Static, so every UnitScreen instance shares it; the trader subclasses set it in Show and
	/// ignore unit actions while it is false.
	/// </summary>
	protected static bool traderMode = false;
	public static bool DirectUnitView = false;
	/// <summary>
	/// Written only through the SortedBy setter, which also handles the direction toggle.
	/// </summary>
	protected SortBy sortedByVal = SortBy.Type;
	protected bool sortinvert = false;
	protected List<UnitListEntry> displayList;
	protected List<SingleUnit> filteredUnits;
	protected Dictionary<SortBy, UISprite[]> sortSprite;
	/// <summary>
	/// Rebuilt by FillProductionType; pFilt indexes into it, while tFilt holds the raw unit type
	/// switch value.
	/// </summary>
	protected Resource[] prodFilter;
	protected int pFilt = 0;
	protected int tFilt = 0;
	/// <summary>
	/// Suppresses the redraw inside FilterChange while Show resets both switches, so that only one
	/// redraw follows.
	/// </summary>
	private bool SkipRedraw = false;

	public float prodTypeRightCoordinate = 200f;

	protected override void Start() {
		base.Start();
		// sortedByVal already starts as Type, so this assignment takes the toggle branch of the
		// setter and leaves sortinvert true.
		SortedBy = SortBy.Type;
			
		// The grid sorts through CustomGridSort, and both reposition callbacks renumber the
		// entries so their backgrounds match their new places.
		if (parentGrid != null) {
			parentGrid.onCustomSort = CustomGridSort;
			parentGrid.OnRepositionDone += CustomGridSortDone;
			parentGrid.OnRepositionList += CustomGridSortHighlight;
			parentGrid.sorting = UIGrid.Sorting.Custom;
		}
		
		// sortSprite must exist before the loop below calls FillSprite, which writes into it.
		sortSprite = new Dictionary<SortBy, UISprite[]>();
		filteredUnits =  new List<SingleUnit>();
		displayList =  new List<UnitListEntry>();

		EventDelegate.Add(msUnitType.onChange, FilterChange);
		EventDelegate.Add(msProductionType.onChange, FilterChange);
		foreach (UIButton bt in sortHeadlines) {
			EventDelegate.Add(bt.onClick, SortChange);
			FillSprite(bt);
		}
	}

	/// <summary>
	/// Example: if ProductionValue is [a, b, c] and only b passes the check, prodFilter becomes
	/// [none, b] and the labels become ["switch_area_all", "res_b"].
	/// </summary>
	protected virtual void FillProductionType() {
		List<Resource> v = new List<Resource>();
		List<string> l = new List<string>();
		
		prodFilter = GlobalTools.ProductionValue;
		// Index 0 is always none and matches the "switch_area_all" label, so pFilt 0 means no
		// production filter and pFilt lines up with the switch elements.
		v.Add(Resource.none);
		for (int i = 0; i < prodFilter.Length; i++) {
			if (ProductionlistentryValid(prodFilter[i])) {
				v.Add(prodFilter[i]);
			}
		}
		
		l.Add("switch_area_all");
		// Starts at 1 because index 0 already has the "all" label.
		for (int i = 1; i < v.Count; i++) {
			l.Add("res_"+v[i].ToString());
		}

		prodFilter = v.ToArray();
		msProductionType.elements = l.ToArray();
	}
	
	/// <summary>
	/// The checks run in a fixed order. None and credits are rejected, and Building appears only
	/// for non-MainCompany owners. A resource in the global production chain appears only if the
	/// company's own chain holds it. Machine, Vehicle and people appear only for MainCompany, and
	/// anything else is accepted. The chain check is skipped when cc is null.
	/// </summary>
	protected virtual bool ProductionlistentryValid(Resource r) {
		if (r == Resource.none || r == Resource.credits) {
			return false;
		}

		if (r == Resource.Building) {
			return !(cc is MainCompany);
		}
		
		if (cc != null) {
			List<Resource> tmp = new List<Resource>();
			tmp.AddRange(GlobalTools.ProductionChain);

			if (tmp.Contains(r)) {
				tmp.Clear();
				tmp.AddRange(cc.Comm.productionChain);
				return tmp.Contains(r);
			}
		}

		if (r == Resource.Machine || r == Resource.Vehicle || r == Resource.people) {
			return cc is MainCompany;
		}
		
		return true;
	}
	
	public virtual void SetFilters(int unittype, int productiontype) {
		msUnitType.SetCurrentValue(unittype);
		msProductionType.SetCurrentValue(productiontype);
	}
	
	protected virtual void FilterChange() {
		// Any switch other than the production switch is treated as the unit type switch.
		if ( UIMultiSwitch.current == msProductionType ) {
			pFilt = msProductionType.Value;
		} else {
			tFilt = msUnitType.Value;
		}
		
		int countblub = filteredUnits.Count;
		
		UpdateByFilters();
		
		if (!SkipRedraw) {
			// Example: going from 20 units to 10 (difference 10 > 8) passes true, 20 to 15 passes
			// false, and an empty previous list always passes true.
			if (Mathf.Abs(countblub - filteredUnits.Count)> 8 || countblub == 0) {
				RedrawDisplay(true);
			} else {
				RedrawDisplay(false);
			}
		}
	}
	
	protected virtual void ClearList() {}
	
	protected virtual void CustomGridSortDone(Transform[] finallist) {
		CustomGridSortHighlight(finallist);
		StartCoroutine(ResetPos());
	}

	/// <summary>
	/// Assumes each grid child carries a UnitListEntry; it stores the final index in altpos and
	/// refreshes the background.
	/// </summary>
	protected virtual void CustomGridSortHighlight(Transform[] finallist) {
		for (int i = 0; i < finallist.Length; i++) {
			UnitListEntry uc = finallist[i].GetComponent<UnitListEntry>();
			uc.altpos = i;
			uc.UpdateBG(true);
		}
	}

	/// <summary>
	/// Entries are pooled in displayList: existing ones are reused in order, new ones are only
	/// appended, and surplus ones are hidden, never destroyed.
	/// </summary>
	protected virtual void FillDisplay() {
		GameObject go;
		UnitListEntry uu;
		float newy = 0f;

		// Finds the lowest existing entry, starting from 0. Example: with entries at 0, -40 and
		// -80 and a cellHeight of 40, the next new entry goes to -120.
		foreach (UnitListEntry item in displayList) {
			if (newy > item.transform.localPosition.y) {
				newy = item.transform.localPosition.y;
			}
		}
		
		int i;
		for (i = 0; i<filteredUnits.Count; i++) {
			if (i < displayList.Count) {
				uu = displayList[i];
			} else {
				go = NGUITools.AddChild(parentGrid.gameObject, unitPrefab.gameObject);
				uu = go.GetComponent<UnitListEntry>();
				uu.OnUnitClick += HandleOnUnitClick;
				uu.transform.localPosition = new Vector3(0f, newy-parentGrid.cellHeight, 0f);
				newy -= parentGrid.cellHeight;
				displayList.Add(uu);
			}
			uu.gameObject.SetActive(true);
			uu.SetUnit(filteredUnits[i], cc);
		}
		while (i < displayList.Count) {
			displayList[i++].gameObject.SetActive(false);
		}
		
		// The empty label follows the filtered count, not the number of active entries.
		emptyLabel.SetActive(filteredUnits.Count == 0);
	}

	protected abstract void UpdateByFilters();

	protected abstract void HandleOnUnitClick(SingleUnit su);

	/// <summary>
	/// The scroll view is reset before filling; the reposition is not animated, and ResetPos fixes
	/// the scroll after the grid has moved.
	/// </summary>
	protected virtual void RedrawDisplay(bool isinitial) {
		ClearList();
		
		scrollView.ResetPosition();
		FillDisplay();

		parentGrid.animateSmoothly = false;
		parentGrid.repositionNow = true;
		StartCoroutine(ResetPos());
	}
	
	protected virtual IEnumerator ResetPos() {
		yield return new WaitForEndOfFrame();
		// Have a second waitframe so the grid can reposition before resetting the position
		yield return new WaitForEndOfFrame();

		if (scrollView != null) {
			scrollView.ResetPosition();
			scrollView.UpdateScrollbars(true);
			scrollView.Scroll(1000f);
		}
	}

	/// <summary>
	/// Entries without a UnitListEntryBase go after those with one, and before them when the order
	/// is inverted.
	/// </summary>
	protected virtual int CustomGridSort(Transform t1, Transform t2) {
		UnitListEntryBase uc1 = t1.GetComponent<UnitListEntryBase>();
		UnitListEntryBase uc2 = t2.GetComponent<UnitListEntryBase>();
		if (uc1 == null && uc2 == null) {
			return 0;
		}
		if (uc1 == null) {
			return sortinvert ? -1 : 1;
		}
		if (uc2 == null) {
			return sortinvert ? 1 : -1;
		}
		
		int comp = 0;
		switch (SortedBy) {
		      case SortBy.Type:
		      case SortBy.Capacity:
				// Type and Capacity both group by the index of the main resource in
				// ProductionValue, with higher capacity first inside a group.
				int tmp1 = System.Array.IndexOf(GlobalTools.ProductionValue, uc1.MainRes);
				int tmp2 = System.Array.IndexOf(GlobalTools.ProductionValue, uc2.MainRes);
				if (tmp1 == tmp2) {
					comp = uc2.Capacity.CompareTo(uc1.Capacity);
				} else {
					// Returns before the inversion, so the resource grouping keeps its order and
					// only the capacity order inside a group flips.
					return tmp1 > tmp2 ? 1 : -1;
				}
				break;
		      case SortBy.Caption:
				comp = uc1.Caption.CompareTo(uc2.Caption);
				break;
			  case SortBy.Cost:
				comp = uc1.Cost.CompareTo(uc2.Cost);
				break;
			  case SortBy.Delay:
				comp = uc1.Delay.CompareTo(uc2.Delay);
				break;
			  case SortBy.State:
				// State and Upkeep compare uc2 with uc1, so their default order is descending.
				comp = uc2.State.CompareTo(uc1.State);
				break;
			  case SortBy.Upkeep:
				comp = uc2.Upkeep.CompareTo(uc1.Upkeep);
				break;
		}

		return sortinvert ? comp*-1 : comp;
	}

	/// <summary>
	/// Resets both filters to 0 under SkipRedraw, then runs exactly one update, sort-arrow refresh
	/// and redraw.
	/// </summary>
	public override void Show() {
		base.Show();
		SkipRedraw = true;
		DirectUnitView = false;
		msUnitType.SetCurrentValue(0);
		msProductionType.SetCurrentValue(0);
		SkipRedraw = false;
		UpdateByFilters();
		UpdateSortSprite();
		RedrawDisplay(true);
	}

	/// <summary>
	/// Keeps the current pFilt and tFilt; the trader subclasses reopen the window this way after a
	/// cancelled or failed placement.
	/// </summary>
	public virtual void ShowNoFilterReset() {
		base.Show();
		UpdateByFilters();
		RedrawDisplay(true);
	}
	
	#region Sortingmechanism
	protected SortBy SortedBy {
		get { return sortedByVal; }
		// Example: clicking Cost and then Cost again inverts the order, and clicking Caption
		// afterwards returns to the normal direction.
		set {
			if (sortedByVal != value) {
				sortinvert = false;
				sortedByVal = value;
			} else {
				sortinvert = !sortinvert;
			}
		}
	}
	
	/// <summary>
	/// With one sprite, it fills both arrow slots. With two or more, the first two are swapped
	/// unless the first is vertically flipped.
	/// </summary>
	protected virtual void FillSprite(UIButton bt) {
		UISprite[] tmp = bt.GetComponentsInChildren<UISprite>(true);
		if (tmp.Length == 0) {
			return;
		} else if (tmp.Length == 1) {
			tmp = new UISprite[] {tmp[0], tmp[0]};
		} else {
			if (tmp[0].flip != UIBasicSprite.Flip.Vertically) {
				tmp = new UISprite[] {tmp[1], tmp[0]};
			}
		}

		// A button whose name matches no case gets no entry, and there is no case for Upkeep here.
		switch (bt.name) {
		     case "LabelCapacity":
		        sortSprite[SortBy.Capacity] = tmp;
		        break;
		     case "LabelCaption":
		        sortSprite[SortBy.Caption] = tmp;
		        break;
		     case "LabelCost":
		        sortSprite[SortBy.Cost] = tmp;
		        break;
		     case "LabelDelivery":
		        sortSprite[SortBy.Delay] = tmp;
		        break;
		     case "LabelState":
		        sortSprite[SortBy.State] = tmp;
		        break;
		     case "LabelType":
		        sortSprite[SortBy.Type] = tmp;
		        break;
		 }
	}
	
	protected virtual void SortChange() {
		// An unknown button name leaves the sort column unchanged, but the arrows and the grid are
		// still refreshed.
		switch (UIButton.current.name) {
		     case "LabelCapacity":
		        SortedBy = SortBy.Capacity;
		        break;
		     case "LabelCaption":
		        SortedBy = SortBy.Caption;
		        break;
		     case "LabelCost":
		        SortedBy = SortBy.Cost;
		        break;
		     case "LabelDelivery":
		        SortedBy = SortBy.Delay;
		        break;
		     case "LabelState":
		        SortedBy = SortBy.State;
		        break;
		     case "LabelType":
		        SortedBy = SortBy.Type;
		        break;
		}
		
		UpdateSortSprite();
		parentGrid.repositionNow = true;
		StartCoroutine(ResetPos());
	}
	
	protected virtual void UpdateSortSprite() {
		foreach (KeyValuePair<SortBy, UISprite[]> item in sortSprite) {
			if (item.Value == null) {
				Debug.Log("UpdateSortSprite: No Sprite for "+item.Key);
			} else if (item.Key == SortedBy) {
				// On the active column, slot 1 is highlighted in normal order and slot 0 when
				// inverted; all other columns get the normal colour.
				item.Value[0].color = sortinvert ? sortSpriteSorted : sortSpriteNormal;
				item.Value[1].color = !sortinvert ? sortSpriteSorted : sortSpriteNormal;
			} else {
				item.Value[0].color = sortSpriteNormal;
				item.Value[1].color = sortSpriteNormal;
			}
		}
	}
	#endregion

	public override void SetCompany(Company newcomp) {
		base.SetCompany(newcomp);
		// The valid production resources depend on the company, so the filter list is rebuilt on
		// every company change.
		FillProductionType();
	}
}
