/*
 * Buy window that shows new market units in a fixed set of entries instead of the pooled grid,
 * with no column sorting. Its production filter has no "all" choice, so every shown unit matches
 * the selected resource. Show refuses to open when the market or the filter list is empty, and it
 * moves to a matching resource when the default filter shows nothing. Clicking an entry goes
 * straight into the same balance check, placement and confirmation flow as the list trader.
 * SetTraderData must run before Show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IndustryModel.Data;
using IndustryModel.Unit;
using IndustryModel.Tool;
using IndustryModel.Scenario;
using IndustryModel;

public class UnitTraderBig : UnitScreen {
	UnitMarket um;
	/// <summary>
	/// Only as many units as there are entries are ever shown.
	/// </summary>
	public UnitTraderBigEntry[] shortDisplayList;
	public BuildMode buildModeController;
	/// <summary>
	/// Remembered so that PlaceAnotherUnit can buy the same unit again.
	/// </summary>
	SingleUnit lastUnit;
	
	public UnitTraderBig() : base() {}
	
	protected override void Start() {
		base.Start();
		// Each fixed entry is subscribed once, here.
		foreach (UnitTraderBigEntry item in shortDisplayList) {
			item.OnUnitClick += HandleOnUnitClick;
		}
	}
	
	public void SetTraderData(Company newcomp, UnitMarket newmarket) {
		SetCompany(newcomp);
		um = newmarket;
	}
	
	/// <summary>
	/// Example: if ProductionValue is [a, b, c] and a and c pass the check, prodFilter becomes [a,
	/// c] with the labels "res_a" and "res_c".
	/// </summary>
	protected override void FillProductionType() {
		List<Resource> v = new List<Resource>();
		List<string> l = new List<string>();
		
		prodFilter = GlobalTools.ProductionValue;
		// There is no none entry at index 0 here, so pFilt always points at a real resource and
		// every unit is filtered by production.
		for (int i = 0; i < prodFilter.Length; i++) {
			if (ProductionlistentryValid(prodFilter[i])) {
				v.Add(prodFilter[i]);
			}
		}
		
		for (int i = 0; i < v.Count; i++) {
			l.Add("res_"+v[i].ToString());
		}

		prodFilter = v.ToArray();
		msProductionType.elements = l.ToArray();
	}
	
	/// <summary>
	/// For MainCompany, a resource also needs at least one allowed new-market unit that produces
	/// it. The market check uses whatever um holds when FillProductionType runs, and it is skipped
	/// while um or its list is null.
	/// </summary>
	protected override bool ProductionlistentryValid(Resource r) {
		bool valid = base.ProductionlistentryValid(r);
		if (valid && (cc is MainCompany) && um != null && um.NewUnitMarket != null) {
			foreach (var item in um.NewUnitMarket) {
				if (item.Property[r] > 0 && cc.UnitAllowed(item)) {
					 return true;
				}
			}
			return false;
		}
		return valid;
	}
	
	/// <summary>
	/// Always indexes prodFilter[pFilt], so prodFilter must not be empty; Show checks that before
	/// calling here. Only new units are considered.
	/// </summary>
	protected override void UpdateByFilters() {
		filteredUnits.Clear();
		foreach (SingleUnit su in um.NewUnitMarket) {
			if (su.Property[prodFilter[pFilt]] <= 0) {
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
	}

	/// <summary>
	/// No column sorting; it only repositions the grid and resets the scroll, and RedrawDisplay
	/// calls it too.
	/// </summary>
	protected override void SortChange() {
		parentGrid.repositionNow = true;
		StartCoroutine(ResetPos());
	}
	
	/// <summary>
	/// No sort arrows are collected, so sortSprite stays empty and UpdateSortSprite has nothing to
	/// colour.
	/// </summary>
	protected override void FillSprite(UIButton bt) {
	}
	
	protected override void HandleOnUnitClick (SingleUnit su) {
		// A click starts the purchase directly, without the unit view.
		OnUnitAction(su);
	}
	#region Control
	IEnumerator PlaceAnotherUnit() {
		yield return (new WaitForEndOfFrame());
		OnUnitAction(lastUnit);
	}
	
	/// <summary>
	/// Same flow as the list trader's placement, but there is no unit view to hide first.
	/// </summary>
	void PlaceUnit(SingleUnit data, bool wasPaused) {
		SingleUnit buyer;
		cc.PrepareBuyUnit(data, TimeController.inst.CurrentTime, out buyer);
		if (buyer != null) {
			Hide();
			TimeController.inst.Paused = wasPaused;
			buildModeController.InitiateBuild(buyer, cc, delegate (bool done, bool showwindow) {
				if (done) {
					try {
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
					Dialog.Show (Loca.Get (data is Building ? "message_buildingbought" : "message_machinebought", Loca.GetTimespan(data.EffectiveDeliveryTime(cc),true,true)),delegate(int res2) {
						TimeController.inst.Paused = wasPaused;
						TutorialControl.Event("msg_buildingplaced");
					});
				} else {
					buildModeController.RemoveBuilding(buyer);
					if (showwindow) {
						ShowNoFilterReset();
					}
				}
			});
		}
	}
	#endregion
	
	// just override it without doing anything, these windows do not use the grid sorting
	protected override void CustomGridSortDone(Transform[] finallist) { }
	protected override void CustomGridSortHighlight(Transform[] finallist) { }
	
	/// <summary>
	/// Same limit order as the list trader: the shutdown limit cancels the buy and reopens the
	/// window, and the warning limit asks for confirmation.
	/// </summary>
	void OnUnitAction(SingleUnit data) {
		if (!traderMode || DirectUnitView) {
			return;
		}

		this.lastUnit = data;
		bool wasPaused = TimeController.inst.Paused;

		float price = data.EffectivePrice(cc);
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
	}

	public override void Show() {
		// Returns before base.Show, so the window does not open at all; prodFilter must already be
		// built by SetCompany.
		if (um.NewUnitMarket.Count == 0 || prodFilter.Length == 0) {
			Dialog.Show("message_nothingtobuild");			
			return;
		}
		
		base.Show();

		traderMode = true;
		// When the default filter matches nothing, it switches to the first resource that a market
		// unit mainly produces, with credits used as the "not found" marker.
		if (filteredUnits.Count == 0) {
			// Only the first matching market unit counts. If none matches, the filter stays at
			// index 0 and the list stays empty.
			Resource r = Resource.credits;
			foreach (var unit in um.NewUnitMarket) {
				if (unit.MainProductionResource != Resource.credits && prodFilter.Contains(unit.MainProductionResource)) {
					r = unit.MainProductionResource;
					break;
				}
			}
			if (r != Resource.credits) {
				pFilt = System.Array.IndexOf(prodFilter, r);
				msProductionType.SetCurrentValue(pFilt);
				UpdateByFilters();
				RedrawDisplay(true);
			}
		}
		if (cc is MainCompany) {
			headline.LangKey = "win_headline_buyunitshq";
		} else {
			headline.LangKey = "win_headline_buyunits";
		}
	}

	/// <summary>
	/// Example: with 5 entries and 3 units, the first 3 entries are shown and the last 2 are
	/// hidden. The empty label is not updated here.
	/// </summary>
	protected override void FillDisplay() {
		for (int i = 0; i < shortDisplayList.Length; i++) {
			if (filteredUnits.Count > i) {
				shortDisplayList[i].gameObject.SetActive(true);
				shortDisplayList[i].SetUnit(filteredUnits[i], cc);
			} else {
				shortDisplayList[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Skips the base scroll reset and grid rebuild; SortChange repositions the grid and resets the
	/// scroll.
	/// </summary>
	protected override void RedrawDisplay(bool isinitial) {
		ClearList();
		FillDisplay();
		SortChange();
	}
}
