/*
 * Buy window that lists a UnitMarket's new and used units in the pooled grid and runs the purchase
 * flow. SetTraderData must supply the company and market before Show, because UpdateByFilters
 * reads um. Clicking an entry opens the shared unit view with the filtered list, and that view's
 * Main action comes back through OnUnitAction. The purchase checks the balance against the
 * scenario's shutdown and warning limits, prepares a buyer unit, and hands it to build mode. The
 * build mode callback then confirms the buy or removes the placed unit. Headline buttons are
 * matched by name without their first two characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IndustryModel.Unit;
using IndustryModel.Tool;
using IndustryModel.Data;
using IndustryModel.Scenario;
using IndustryModel;

public class UnitTrader : UnitScreen {
	UnitMarket um;
	
	public BuildMode buildModeController;
	/// <summary>
	/// Kept so that PlaceAnotherUnit can replay the Main action on the same view.
	/// </summary>
	UnitView lastSender;
	
	public void SetTraderData(Company newcomp, UnitMarket newmarket) {
		SetCompany(newcomp);
		um = newmarket;
	}
	
	protected override void Start() {
		base.Start();
		// The unit view is shared, so OnUnitAction checks traderMode and DirectUnitView before
		// acting.
		WindowMCP.inst.unitview.OnAction += OnUnitAction;
	}

	protected override void ClearList() {}
	
	protected override void SortChange() {
		// Drops the two-character prefix of the button name; ConstructionTime maps to Delay, and
		// Upkeep is supported here.
		switch (UIButton.current.name.Substring(2)) {
		      case "Capacity":
		        SortedBy = SortBy.Capacity;
		        break;
		      case "Caption":
		        SortedBy = SortBy.Caption;
		        break;
		      case "Cost":
		        SortedBy = SortBy.Cost;
		        break;
		      case "ConstructionTime":
		        SortedBy = SortBy.Delay;
		        break;
		      case "State":
		        SortedBy = SortBy.State;
		        break;
		      case "Type":
		        SortedBy = SortBy.Type;
		        break;
		      case "Upkeep":
		        SortedBy = SortBy.Upkeep;
		        break;
		}
		
		UpdateSortSprite();
		// Repositions at once instead of setting repositionNow.
		parentGrid.Reposition();
		StartCoroutine(ResetPos());
	}

	/// <summary>
	/// Same sprite pairing as the base method, but keyed on the prefix-stripped name and including
	/// Upkeep.
	/// </summary>
	protected override void FillSprite(UIButton bt) {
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
		switch (bt.name.Substring(2)) {
		      case "Capacity":
		        sortSprite[SortBy.Capacity] = tmp;
		        break;
		      case "Caption":
		        sortSprite[SortBy.Caption] = tmp;
		        break;
		      case "Cost":
		        sortSprite[SortBy.Cost] = tmp;
		        break;
		      case "ConstructionTime":
		        sortSprite[SortBy.Delay] = tmp;
		        break;
		      case "State":
		        sortSprite[SortBy.State] = tmp;
		        break;
		      case "Type":
		        sortSprite[SortBy.Type] = tmp;
		        break;
		      case "Upkeep":
		        sortSprite[SortBy.Upkeep] = tmp;
		        break;
		 }
	}

	/// <summary>
	/// New market units are added before used ones, so that is their order before the grid sorts
	/// them.
	/// </summary>
	protected override void UpdateByFilters() {
		filteredUnits.Clear();
		foreach (SingleUnit su in um.NewUnitMarket) {
			// prodFilter[pFilt] relies on the order built in FillProductionType; index 0 (none)
			// is never looked up because of the pFilt != 0 check.
			if (pFilt != 0 && su.Property[prodFilter[pFilt]] <= 0) {
				continue;
			}
			
			if (tFilt != 0) {
				if (tFilt == 1 && !(su is Vehicle)) {
					continue;
				} 
				if (tFilt == 2 && !(su is Machine)) {
					continue;
				}
				if (tFilt == 3 && !(su is Building)) {
					continue;
				}
			}
			if (!cc.UnitAllowed(su)) {
				continue;
			}
			
			filteredUnits.Add(su);
		}
		foreach (SingleUnit su in um.UsedUnitMarket) {
			if (pFilt != 0 && su.Property[prodFilter[pFilt]] <= 0) {
				continue;
			}
			
			if (tFilt != 0) {
				if (tFilt == 1 && !(su is Vehicle)) {
					continue;
				} 
				if (tFilt == 2 && !(su is Machine)) {
					continue;
				}
				// With tFilt 3, every used unit is skipped.
				if (tFilt == 3) {
					// buildings can not be bought used
					continue;
				}
			}
			if (!cc.UnitAllowed(su)) {
				continue;
			}
			
			filteredUnits.Add(su);
		}
	}

	protected override void HandleOnUnitClick (SingleUnit su) {
		// Passes filteredUnits to the unit view so that it works on the same filtered list.
		WindowMCP.inst.unitview.DisplayList = filteredUnits;
		WindowMCP.inst.unitview.ShowBuyableUnit(su);
	}
	
	/// <summary>
	/// Waits one frame, then replays the Main action on the last sender, which starts another
	/// purchase of that view's current unit.
	/// </summary>
	IEnumerator PlaceAnotherUnit() {
		yield return (new WaitForEndOfFrame());
		OnUnitAction(UnitView.ViewAction.Main, lastSender);
	}
	
	/// <summary>
	/// PrepareBuyUnit returns the unit to place through buyer. If buyer is null, nothing follows
	/// apart from hiding the unit view. The pause state from before the dialogs is restored before
	/// build mode starts.
	/// </summary>
	void PlaceUnit(SingleUnit data, bool wasPaused) {
		SingleUnit buyer;
		WindowMCP.inst.unitview.Hide();
		cc.PrepareBuyUnit(data, TimeController.inst.CurrentTime, out buyer);
		if (buyer != null) {
			Hide();
			TimeController.inst.Paused = wasPaused;
			buildModeController.InitiateBuild(buyer, cc, delegate (bool done, bool showwindow) {
				if (done) {
					try {
						Debug.Log("Confirming Buy with buyer "+buyer.ToString());
						cc.ConfirmBuyUnit(data, buyer);
					} catch (System.Exception e) {
						Debug.LogException(e);
						buildModeController.RemoveBuilding(buyer);
						Dialog.Show("error_"+e.Message, delegate(int res2) {
							TimeController.inst.Paused = wasPaused;
							ShowNoFilterReset();
						});
						return;
					}
					if (cInput.GetKey("PlaceAnotherUnit")) {
						StartCoroutine(PlaceAnotherUnit());
						return;
					}
					Dialog.Show (Loca.Get (data is Building ? "message_buildingbought" : "message_machinebought", Loca.GetTimespan(data.EffectiveDeliveryTime(cc), true, true)),delegate(int res2) {
						TimeController.inst.Paused = wasPaused;
						TutorialControl.Event("msg_buildingplaced");
					});
				} else {
					// A cancelled placement removes the unit, and the list reopens only when build
					// mode asks for it.
					buildModeController.RemoveBuilding(buyer);
					if (showwindow) {
						ShowNoFilterReset();
					}
				}
			});
		}
	}

	void OnUnitAction(UnitView.ViewAction which, UnitView sender) {
		// Ignored unless a trader screen set traderMode and the unit view was not opened directly.
		if (!traderMode || DirectUnitView) {
			return;
		}
		lastSender = sender;
		
		if ( which ==  UnitView.ViewAction.Main) {
            // place unit
            SingleUnit data = sender.Data;
			bool wasPaused = TimeController.inst.Paused;

			float price = data.EffectivePrice(cc);
			// The shutdown limit is checked first. Example: with a balance of 50000, a price of
			// 45000 and a shutdown limit of 10000, the remaining 5000 cancels the buy. With a
			// shutdown limit of 0 and a warning limit of 20000, the same buy instead asks for
			// confirmation.
			if (cc.AccountBalance-price <= GameScenario.active.AccountBankShutdown) {
				Dialog.ShowSpecial("message_buycanceled_hl",Loca.Get("message_buycanceled", GlobalTools.nf(GameScenario.active.AccountBankShutdown,"N0")),"dialogue_bank",new string[] {"caption_okay"}, null);
				Show();
			} else {
				if (cc.AccountBalance-price <= GameScenario.active.AccountBankWarning) {
					string msg = Loca.Get((data is Building ? "dialog_confirmbuybuilding" : "dialog_confirmbuymachine"), data.Caption, GlobalTools.nf(price,"N0"));
					msg += "\n" + Loca.Get("message_warnlimit", GlobalTools.nf(GameScenario.active.AccountBankWarning,"N0"));
					Dialog.ShowConfirm(msg,delegate(int res) {
						if (res == 1) {
							PlaceUnit(data , wasPaused);
						}
					});
				} else {
					PlaceUnit(data , wasPaused);
				}
			}
		} else {
			// Any action other than Main reopens the list without resetting the filters.
			ShowNoFilterReset();
		}
	}
	
	public override void Show () {
		base.Show();
		// Set after base.Show, which itself clears DirectUnitView.
		traderMode = true;
		if (cc is MainCompany) {
			headline.LangKey = "win_headline_buyunitshq";
		} else { 
			headline.LangKey = "win_headline_buyunits";
		}
	}

	/// <summary>
	/// Every pooled entry, hidden ones included, gets the longest delivery time among the filtered
	/// units. Example: times of 3, 7 and 5 give 7. The cast expects each entry to be a
	/// UnitTraderListEntry.
	/// </summary>
	protected override void FillDisplay() {
		base.FillDisplay();
		
		float maxtime = 0f;
		foreach (SingleUnit item in filteredUnits) {
			maxtime = Mathf.Max(maxtime, item.EffectiveDeliveryTime(cc));
		}
		foreach (UnitListEntry c in displayList) {
			(c as UnitTraderListEntry).MaxDurationDays = maxtime;
		}
	}
}
