/*
 * Lists contracts in a scrollable grid sorted by one of seven columns, with sort arrows on the
 * column headers and a bar for market opinion. Subclasses supply filtering, row creation and view
 * switching. Show first filters and then calls RedrawDisplay, which clears the grid, fills it,
 * hands the sort comparison to the planner and repositions the grid. A header click goes through
 * SortChange into the SortedBy setter, which re-sorts the grid through the custom comparer and
 * asks the planner to recalculate. A new company is also passed to the planner and the info area.
 */
using System.Collections;
using System.Collections.Generic;
using IndustryModel.Data;
using IndustryModel.Tool;
using UnityEngine;

public abstract class ContractScreen : CompanyWindow
{
	public GameObject contractPrefab;

	public UIScrollView scrollView;

	public UIPanel scrollPanel;

	public GameObject emptyLabel;

	public UIColorProgressBar pbMarket;

	public UILabel valMarket;

	public UIButton btSwitchView;

	public UISmoothGrid parentGrid;

	public UIButton[] sortHeadlines;

	public Color sortSpriteSorted;

	public Color sortSpriteNormal;

	public ContractScreenContractplanner planner;

	public ContractScreenInfoarea info;

	protected List<ContractListEntry> displayList;

	protected List<Contract> filteredContracts;

	protected Dictionary<SortBy, UISprite[]> sortSprite;

	protected enum SortBy
	{
		CLevel = 0,
		DailyAmount = 1,
		Price = 2,
		Duration = 3,
		Start = 4,
		Sum = 5,
		Prereq = 6
	}

	protected SortBy sortedByVal;

	protected bool sortinvert;

	/// <summary>
	/// Setting a different column resets to the default order; setting the current column again
	/// toggles sortinvert. Every set recolors the header arrows, re-sorts the grid and resets the
	/// scroll position at the end of the frame.
	/// </summary>
	protected SortBy SortedBy
	{
		get
		{
			return sortedByVal;
		}
		set
		{
			if (sortedByVal != value)
			{
				sortinvert = false;
				sortedByVal = value;
			}
			else
			{
				sortinvert = !sortinvert;
			}
			UpdateSortSprite();
			parentGrid.Reposition();
			StartCoroutine(ResetPos());
			if (planner != null)
			{
				planner.JustRenewCalculation();
			}
		}
	}

	protected UICenterOn centeron;

	protected abstract void UpdateByFilters();

	protected abstract void FillDisplay();

	protected abstract void HandleSwitchView();

	protected override void Start()
	{
		base.Start();
		filteredContracts = new List<Contract>();
		displayList = new List<ContractListEntry>();
		// Custom sorting makes each grid Reposition order the rows through
		// CustomGridSort(Transform, Transform). OnRepositionList then reports the final order so
		// that row backgrounds can alternate.
		parentGrid.sorting = UIGrid.Sorting.Custom;
		parentGrid.onCustomSort = CustomGridSort;
		parentGrid.OnRepositionList += parentGrid_OnRepositionList;
		centeron = scrollView.GetComponent<UICenterOn>();
		if (btSwitchView != null)
		{
			EventDelegate.Add(btSwitchView.onClick, HandleSwitchView);
		}
		sortSprite = new Dictionary<SortBy, UISprite[]>();
		UIButton[] array = sortHeadlines;
		foreach (UIButton bt in array)
		{
			EventDelegate.Add(bt.onClick, SortChange);
			FillSprite(bt);
		}
		// sortedByVal still has its default CLevel here, so this assignment takes the same-column
		// branch and sets sortinvert to true, which opens the list in ascending level order and
		// applies the first arrow colours.
		SortedBy = SortBy.CLevel;
	}

	/// <summary>
	/// Without sortinvert the result is negated, so the order is descending. Example: levels 2 and
	/// 5 give num = -1; not inverted this returns 1 and level 5 comes first. Prereq sorts by Level
	/// just like CLevel.
	/// </summary>
	protected virtual int CustomGridSort(Contract c1, Contract c2)
	{
		int num = 0;
		switch (SortedBy)
		{
		case SortBy.CLevel:
		case SortBy.Prereq:
			num = c1.Level.CompareTo(c2.Level);
			break;
		case SortBy.DailyAmount:
			num = c1.DailyAmount.CompareTo(c2.DailyAmount);
			break;
		case SortBy.Price:
			num = c1.PricePerUnit.CompareTo(c2.PricePerUnit);
			break;
		case SortBy.Duration:
			num = c1.DurationDays.CompareTo(c2.DurationDays);
			break;
		case SortBy.Start:
			num = c1.Start.CompareTo(c2.Start);
			break;
		case SortBy.Sum:
			num = c1.TotalRevenue.CompareTo(c2.TotalRevenue);
			break;
		}
		if (!sortinvert)
		{
			return num * -1;
		}
		return num;
	}

	/// <summary>
	/// Children without a ContractListEntry count as lower than any contract: they go last in
	/// descending order and first when sortinvert is set.
	/// </summary>
	protected virtual int CustomGridSort(Transform t1, Transform t2)
	{
		ContractListEntry component = t1.GetComponent<ContractListEntry>();
		ContractListEntry component2 = t2.GetComponent<ContractListEntry>();
		if (component == null && component2 == null)
		{
			return 0;
		}
		if (component == null)
		{
			return (!sortinvert) ? 1 : (-1);
		}
		if (component2 == null)
		{
			return sortinvert ? 1 : (-1);
		}
		return CustomGridSort(component.data, component2.data);
	}

	/// <summary>
	/// Slot 0 is lit for inverted order and slot 1 for the default order. A lone sprite fills both
	/// slots. If the first sprite is not flipped vertically, the first two are swapped.
	/// UpdateSortSprite reads only slots 0 and 1.
	/// </summary>
	protected virtual void FillSprite(UIButton bt)
	{
		UISprite[] componentsInChildren = bt.GetComponentsInChildren<UISprite>(true);
		if (componentsInChildren.Length == 0)
		{
			return;
		}
		if (componentsInChildren.Length == 1)
		{
			componentsInChildren = new UISprite[2]
			{
				componentsInChildren[0],
				componentsInChildren[0]
			};
		}
		else if (componentsInChildren[0].flip != UIBasicSprite.Flip.Vertically)
		{
			componentsInChildren = new UISprite[2]
			{
				componentsInChildren[1],
				componentsInChildren[0]
			};
		}
		// The first two characters of the button name are skipped, so a name like "xxLabelPrice"
		// maps to Price. A name that matches no case registers no sprites, and that header gets no
		// arrow updates.
		switch (bt.name.Substring(2))
		{
		case "LabelCLevel":
			sortSprite[SortBy.CLevel] = componentsInChildren;
			break;
		case "LabelDailyAmount":
			sortSprite[SortBy.DailyAmount] = componentsInChildren;
			break;
		case "LabelPrice":
			sortSprite[SortBy.Price] = componentsInChildren;
			break;
		case "LabelDuration":
			sortSprite[SortBy.Duration] = componentsInChildren;
			break;
		case "LabelStart":
			sortSprite[SortBy.Start] = componentsInChildren;
			break;
		case "LabelContractsum":
			sortSprite[SortBy.Sum] = componentsInChildren;
			break;
		case "LabelPrereq":
			sortSprite[SortBy.Prereq] = componentsInChildren;
			break;
		}
	}

	protected virtual void SortChange()
	{
		// UIButton.current is the header that was clicked; its name is matched with the same
		// two-character prefix rule that FillSprite uses.
		switch (UIButton.current.name.Substring(2))
		{
		case "LabelCLevel":
			SortedBy = SortBy.CLevel;
			break;
		case "LabelDailyAmount":
			SortedBy = SortBy.DailyAmount;
			break;
		case "LabelPrice":
			SortedBy = SortBy.Price;
			break;
		case "LabelDuration":
			SortedBy = SortBy.Duration;
			break;
		case "LabelStart":
			SortedBy = SortBy.Start;
			break;
		case "LabelContractsum":
			SortedBy = SortBy.Sum;
			break;
		case "LabelPrereq":
			SortedBy = SortBy.Prereq;
			break;
		}
	}

	/// <summary>
	/// Only the active column gets a highlight, on slot 0 when inverted or slot 1 otherwise. Every
	/// other header shows both arrows in the normal colour.
	/// </summary>
	protected virtual void UpdateSortSprite()
	{
		foreach (KeyValuePair<SortBy, UISprite[]> item in sortSprite)
		{
			if (item.Value == null)
			{
				Debug.Log("UpdateSortSprite: No Sprite for " + item.Key);
			}
			else if (item.Key == SortedBy)
			{
				item.Value[0].color = (sortinvert ? sortSpriteSorted : sortSpriteNormal);
				item.Value[1].color = ((!sortinvert) ? sortSpriteSorted : sortSpriteNormal);
			}
			else
			{
				item.Value[0].color = sortSpriteNormal;
				item.Value[1].color = sortSpriteNormal;
			}
		}
	}

	/// <summary>
	/// res holds the rows in their new sorted order; each row's index becomes altpos so its
	/// background follows its position.
	/// </summary>
	private void parentGrid_OnRepositionList(Transform[] res)
	{
		for (int i = 0; i < res.Length; i++)
		{
			ContractListEntry component = res[i].GetComponent<ContractListEntry>();
			if (component != null)
			{
				component.altpos = i;
				component.UpdateBG();
			}
		}
	}

	protected virtual void ClearList()
	{
	}

	/// <summary>
	/// Smooth animation is switched off so refilled rows jump into place. The planner gets the
	/// comparer before it recalculates. The scroll position is reset again after the layout and
	/// once more at the end of the frame, since the bounds change while the grid repositions.
	/// </summary>
	protected void RedrawDisplay()
	{
		ClearList();
		scrollView.ResetPosition();
		parentGrid.animateSmoothly = false;
		FillDisplay();
		if (planner != null)
		{
			planner.sortMethod = CustomGridSort;
			planner.RenewCalculation(null);
		}
		parentGrid.Reposition();
		scrollView.ResetPosition();
		scrollView.UpdateScrollbars(true);
		StartCoroutine(ResetPos());
	}

	private IEnumerator ResetPos()
	{
		// Waiting for the end of the frame lets the reset run after this frame's layout changes.
		yield return new WaitForEndOfFrame();
		scrollView.ResetPosition();
	}

	public override void Hide()
	{
		base.Hide();
		// displayList is only created in Start, so the null check skips clearing when Hide comes
		// before Start.
		if (displayList != null)
		{
			ClearList();
		}
		TutorialControl.Event("winclose_contract");
	}

	public override void Show()
	{
		base.Show();
		UpdateByFilters();
		RedrawDisplay();
	}

	protected virtual void ForwardScroll(float amount)
	{
		scrollView.Scroll(amount);
	}

	protected override void UpdateData()
	{
		base.UpdateData();
		// An opinion from -10 to 10 maps to 0..1 on the bar and 0..100 on the label; for example,
		// opinion 2 gives a bar of 0.6 and a label of 60.
		pbMarket.Value = (cc.OpinionMarket + 10f) / 20f;
		valMarket.text = Mathf.Round((cc.OpinionMarket + 10f) * 5f).ToString();
		if (planner != null)
		{
			planner.UpdateData();
		}
		if (info != null)
		{
			info.UpdateData();
		}
	}

	public override void SetCompany(Company newcomp)
	{
		if (planner != null)
		{
			planner.cc = newcomp;
		}
		if (info != null)
		{
			info.cc = newcomp;
		}
		base.SetCompany(newcomp);
	}

	public override void OnControllerUpdate()
	{
		base.OnControllerUpdate();
		// The mouse cursor is hidden while a controller is active.
		Cursor.visible = !InputControl.ControllerActive;
	}

	/// <summary>
	/// Hovering in lets the planner preview with that contract; hovering out passes null to return
	/// to the plain calculation. With a controller, the hovered row is centred only when the list
	/// can scroll vertically.
	/// </summary>
	protected void HandleOnContractHover(ContractListEntry cle, bool isin)
	{
		if (planner != null)
		{
			planner.RenewCalculation(isin ? cle.data : null);
		}
		if (InputControl.ControllerActive && isin && scrollView.shouldMoveVertically && centeron != null)
		{
			centeron.CenterOnAdv(cle.transform);
		}
	}
}
