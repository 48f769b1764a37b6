using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Tool;
using System;
using UnityEngine;

/// <summary>
/// Control for the offered contracts.
/// </summary>
public class OpenContracts : ContractScreen {
	IndustryModel.Data.ContractMarket _cm;
	Contract ccontract;
	
	/// <summary>
	/// The CM that this window controls.
	/// </summary>
	public IndustryModel.Data.ContractMarket CM {
		get {
			return _cm;
		}
		set {
			// Unsubscribe from the previous market so updates from it no longer reach this window;
			// assigning null fails on the subscribe below.
			if (_cm != null)
				_cm.OnContractUpdate -= ContractUpdate;
			_cm = value;
			_cm.OnContractUpdate += ContractUpdate;
		}
	}
	
	/// <summary>
	/// Switch to the active contract view.
	/// </summary>
	protected override void HandleSwitchView() {
		this.Hide();
		WindowMCP.inst.ShowWindow("activecontracts");
	}
	
	/// <summary>
	/// Update display data.
	/// </summary>
	protected void ContractUpdate() {
		UpdateByFilters();
		if (this.IsVisible)
			RedrawDisplay();
	}
	
	/// <summary>
	/// Filter contracts for display by checking the rejected checkbox.
	/// </summary>
	protected override void UpdateByFilters()
	{
		filteredContracts.Clear();
		foreach(Contract co in CM.contracts) {
			filteredContracts.Add(co);
		}
	}

	/// <summary>
	/// Create the list of items to be displayed.
	/// </summary>
	protected override void FillDisplay()
	{
		ContractListEntry entry = null;
		GameObject o = null;
		int curdcidx = 0;
		float cop = cc.OpinionMarket;
		
		foreach (Contract contract in filteredContracts) {
			// Entries are reused: new list entries are created only when there are more contracts
			// than existing ones.
			if (displayList.Count <= curdcidx) {
				o = NGUITools.AddChild(parentGrid.gameObject, contractPrefab.gameObject);
				entry = o.GetComponent<ContractListEntry>();
				o.name = "oCLE " + (displayList.Count + 1);
				entry.OnContractClicked += HandleOnContractClick;
				entry.OnContractHover = HandleOnContractHover;
				entry.OnScrollForward = ForwardScroll;
				// The very first entry created starts selected for key navigation.
				if (displayList.Count == 0) {
					UIKeyNavigation nav = o.GetComponent<UIKeyNavigation>();
					if (nav != null)
						nav.startsSelected = true;
				}
				displayList.Add(entry);
			} else {
				entry = displayList[curdcidx];
				entry.gameObject.SetActive(true);
			}
			

			++curdcidx;
			
			// Passes true when the company's market opinion is below the contract's opinion
			// threshold.
			entry.SetContract(contract, (cop < (float)contract.opthres));
			entry.HideProgress();
		}
		
		// Surplus entries from an earlier, longer list are hidden, not destroyed.
		for(int i = curdcidx; i < displayList.Count; i++)
			displayList[i].gameObject.SetActive(false);
		
		emptyLabel.SetActive(curdcidx == 0);
	}
	
	/// <summary>
	/// Relay, what happens when a contract is clicked.
	/// </summary>
	/// <param name="c">C.</param>
	void HandleOnContractClick(Contract c) {
		this.ccontract = c;
		// The handler is removed again in HandleOnAction, so each click subscribes exactly once
		// per action.
		WindowMCP.inst.contractview.OnAction += HandleOnAction;
		WindowMCP.inst.contractview.list = filteredContracts;
		WindowMCP.inst.contractview.ShowOpenContract(c);
	}
	
	/// <summary>
	/// Add an open contract to the players company.
	/// </summary>
	void AddContractSuccess() {
		cc.AddContract(ccontract, CM);
        Dialog.ShowSpecial("msg_contractsigned_hl",
            Loca.Get("msg_contractsigned", GlobalTools.dtf(ccontract.Start, "dd/MMM/yyyy"),
                GlobalTools.nf(ccontract.DailyAmount), ccontract.Comm.UnitShort), "dialogue_contract", new string[] { "caption_okay" },
			delegate(int res) {
				Show();
			});
	}

	/// <summary>
	/// Failed to add open contract.
	/// </summary>
	void AddContractFailed() {
		Dialog.Show("msg_contractnotavailable", delegate(int res) {
			Show();
		});
	}
	
	/// <summary>
	/// Add a contract that a player just accept to HIS company.
	/// </summary>
	/// <param name="succ">Was adding the Contract successful at all?</param>
	void AddContractResult(bool succ) {
		if (succ)
			AddContractSuccess();
		else
			AddContractFailed();
	}
	
	/// <summary>
	/// Reaction to company close or sell offer.
	/// </summary>
	/// <param name="sender">Passing ContractView object.</param>
	/// <param name="tp">The type of  performed action.</param>
	void HandleOnAction(ContractView sender, ContractView.ActionType tp) {
		WindowMCP.inst.contractview.OnAction -= HandleOnAction;
		if (tp == ContractView.ActionType.Do) {
			// A contract whose start already lies in the past can no longer be accepted.
			if (ccontract.Start < TimeController.inst.CurrentTime) {
				AddContractFailed();
			} else {
				if (NetworkTools.IsNetworkGame) {
					// In network games the acceptance is confirmed remotely and the result arrives
					// through AddContractResult.
					DormeZaNetworkManager.MyPlayer.AcceptContract(ccontract.UniqueID, AddContractResult);
				} else {
					AddContractSuccess();
				}
			}
		}
		if (tp == ContractView.ActionType.Close) {
			Show();
		}
	}
	
	/// <summary>
	/// Standard component setup.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		SortedBy = SortBy.CLevel;
	}
}
