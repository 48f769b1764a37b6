/*
 * Lists the contracts held by every company under the current company's parent, reusing a pool of
 * list entries and sorting by end date by default. The player cancels a contract through the
 * contract view and a confirmation dialog. The window listens to the current company's contract
 * updates and rebuilds the list only while it is visible.
 */
using UnityEngine;
using IndustryModel;
using IndustryModel.Data;
using System.Collections.Generic;
using IndustryModel.Tool;

public class ActiveContracts : ContractScreen {
	Contract ccontract = null;
	protected override void UpdateByFilters()
	{
		//Clear the Filtered List
		filteredContracts.Clear();
		
		//For now, gather from hq and all children comps
		MainCompany mc = cc.parent;
		foreach (Company c in mc.children)
		{
			foreach(Contract d in c.contracts)
			{
                // Stamps each contract with the company that holds it, so a later cancellation
                // goes to that company rather than to the current one.
                d.owner = c;
				filteredContracts.Add(d);
			}
		}

	}
	/// <summary>
	/// Called when the 'switch view' button is pressed
	/// </summary>
	protected override void HandleSwitchView()
	{
		Hide();
		WindowMCP.inst.ShowWindow("opencontracts");
	}
	
	protected override void FillDisplay()
	{
		GameObject go;
		ContractListEntry cl;
		
		int amon = 0;
		foreach (Contract d in filteredContracts)
		{
			// Entries are pooled by position. A new entry is created only when the pool is shorter
			// than the contract count; otherwise the existing entry at that index is reactivated
			// and reused.
			if(displayList.Count <= amon)
			{
				go = NGUITools.AddChild(parentGrid.gameObject, contractPrefab.gameObject);
				cl = go.GetComponent<ContractListEntry>();
				go.name = "aCLE " + (displayList.Count + 1);
				cl.OnContractClicked += HandleOnContractClick;
                cl.OnContractHover = HandleOnContractHover;
                cl.OnScrollForward = ForwardScroll;
				
				if(displayList.Count == 0) //1st
				{
	                //Start selected
	                UIKeyNavigation x = go.GetComponent<UIKeyNavigation>();
	                if(x != null)
	                    x.startsSelected = true;
				}
				
				displayList.Add(cl);
			}
			else
			{
				cl = displayList[amon];
				cl.gameObject.SetActive(true);
			}
			
			cl.SetContract(d);
			amon++;
		}
		
		//Disable rest
		for(int i = amon; i < displayList.Count; i++)
		{
			// Surplus entries are hidden rather than destroyed. For example, 5 pooled entries and
			// 3 contracts leave the last 2 inactive for later reuse.
			displayList[i].gameObject.SetActive(false);
		}
		
		//Empty?
		emptyLabel.SetActive(amon == 0);
		
		//Update Data
		UpdateData();
	}
	
	protected override int CustomGridSort(Contract c1, Contract c2)
	{
		//Prepare
		bool invert = sortinvert;
		int val = 0;

        //Apply Sorting
		switch(SortedBy)
		{
		case SortBy.Duration:
			// Duration compares end dates. Any other SortBy goes to the base comparison and skips
			// the inversion below.
			val = c1.endDate.CompareTo(c2.endDate);
			break;
		default:
			return base.CustomGridSort(c1, c2);
		}
		
		//Invert?
		if(invert)
			return val * -1;
		return val;
	}
	
	void HandleOnContractClick(Contract c)
	{
		ccontract = c;
	    // The listener is attached on each click and removed at the start of HandleOnAction, so
	    // each click gets one action callback.
	    WindowMCP.inst.contractview.OnAction += HandleOnAction;
		WindowMCP.inst.contractview.list = filteredContracts;

		WindowMCP.inst.contractview.ShowActiveContract(c);
	}
	
	void HandleOnAction(ContractView sender, ContractView.ActionType tp)
	{
		//Unlisten
		WindowMCP.inst.contractview.OnAction -= HandleOnAction;
		
		//Do Something?
		switch(tp)
		{
		// Do means cancel. The quoted penalty is PenaltyCancelActive if the contract is active at
		// the current game time, and PenaltyCancelBefore otherwise.
		case ContractView.ActionType.Do:
			//Open Confirmation Dialog
			double penalty = ccontract.IsActive(TimeController.inst.CurrentTime) ? 
                ccontract.PenaltyCancelActive : 
                ccontract.PenaltyCancelBefore;
			string msg = Loca.Get("dialog_reallycancelcontract", sender.Data.PartnerName, penalty.nf("N0"));

			Dialog.ShowConfirm(msg, delegate(int res) {
				//Cancel?
				if(res == 1)
				{
                    // Result 1 confirms the cancellation. A contract without an owner is cancelled
                    // on the current company, and the window is shown again whatever the answer.
                    if (ccontract.owner != null)
                    {
                        Debug.Log("ActiveContracts: Canceling contract on company " + ccontract.owner);
                        ccontract.owner.CancelContract(ccontract);
                    }
                    else
                    {
                        Debug.Log("ActiveContracts: No owner company defined, canceling on current company " + cc);
                        cc.CancelContract(ccontract);
                    }
				}
				//Show again, reject or accept r result
				Show();
			});

			break;
		default:
				Show();
			break;
		}
	}
	
	protected override void UpdateData ()
    {
        base.UpdateData();

        //Update Progressbars
        System.DateTime currtime = TimeController.inst.CurrentTime;
        // Progress is refreshed on every pooled entry, including hidden ones.
        foreach (ContractListEntry cc in displayList)
        {
            cc.UpdateProgress(currtime);
        }
    }

	/// <summary>
	/// Moves the contract-update listener from the old company to the new one, so only the current
	/// company's changes trigger a redraw.
	/// </summary>
	public override void SetCompany(Company newcomp)
	{
		//Unlisten
		if(cc != null)
			cc.OnContractUpdate -= HandleOnContractUpdate;

		//Set
		base.SetCompany(newcomp);

		//Listen
		cc.OnContractUpdate += HandleOnContractUpdate;
	}

	void HandleOnContractUpdate ()
	{
		//Redraw if the window is open, do nothing otherwise
		if(IsVisible)
		{
			//Update
			UpdateByFilters();
			RedrawDisplay();
		}
	}

	protected override void Start ()
	{
		base.Start();
		SortedBy = SortBy.Duration;
	}

}
