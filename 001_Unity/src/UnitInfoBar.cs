/*
 * Fills a column of UnitDetailEntry rows with the figures of one unit as seen by a given company.
 * The price, capacity, delivery time, maintenance and safety rows also get a tooltip that breaks
 * the value down into its modifiers. SetUnit stores the unit and calls UpdateUnitData, which
 * writes each row, hides rows that do not apply and repositions the grid; OnEnable repeats this
 * with the game's current company once a unit is set. The Handle methods work out a region
 * modifier and pass base and final values to AddStandardCalcEntries. UpdateDelay shows the
 * remaining downtime of owned units and can also be called on its own between full updates.
 */
using UnityEngine;
using IndustryModel;
using IndustryModel.Tool;

public class UnitInfoBar : MonoBehaviour {
	public UnitDetailEntry type;
	public UnitDetailEntry caption;
	public UnitDetailEntry buyprice;
	public UnitDetailEntry state;
	public UnitDetailEntry capacity;
	public UnitDetailEntry delay;
	public UnitDetailEntry upkeep;
	public UnitDetailEntry safety;
	public UnitDetailEntry maint;
	public UnitDetailEntry efficiency;

	/// <summary>
	/// The unit shown; stays null until SetUnit runs, and UpdateUnitData reads it without a null
	/// check.
	/// </summary>
	public IndustryModel.Unit.SingleUnit data { set; get; }
	/// <summary>
	/// When true, the delay row shows remaining downtime through UpdateDelay instead of build or
	/// delivery time.
	/// </summary>
	public bool IsOwned = false;
	
	/// <summary>
	/// Translate of the delay row, fetched lazily in UpdateUnitData; UpdateDelay relies on that
	/// having run first.
	/// </summary>
	private Translate delayT;
	private UIGrid grid;
	
	private void OnEnable() {
		// Skips the refresh when no unit has been assigned yet, since UpdateUnitData dereferences
		// data.
		if (data == null) return;
		UpdateUnitData( IndustryModel.GameControl.inst.game.CurrentCompany );
	}
	
	public void SetUnit(IndustryModel.Unit.SingleUnit su, IndustryModel.Data.Company cc) {
		data = su;
		UpdateUnitData(cc);
	}
	
	/// <summary>
	/// Rebuilds the calculation breakdown of one row: the base value, one line per building effect,
	/// per regional and per company temporary effect, the region modifier rmod for non-main
	/// companies, then the total. Each effect line shows its share as baseval times (multiplier -
	/// 1), so a building effect of 1.1 on a base of 200 reads +10% and 20. positive is passed
	/// through to GetMultiplier.
	/// </summary>
	private void AddStandardCalcEntries(UnitDetailEntry ude, IndustryModel.Data.Company cc,
		IndustryModel.Tool.Resource which, float baseval, float finalval, string basecap, float rmod = 0f, bool positive = true) {
		
		// This single check decides the whole breakdown, so a row whose multiplier is 1 gets no
		// lines and no region line even when rmod is nonzero.
		bool mod = cc.parent.GetMultiplier(which, positive, cc) != 1f;
		ude.ValueModified = mod;
		ude.ClearCalc();
		if (mod) {
			ude.AddCalcEntry(IndustryModel.Loca.Get("tooltip_calc_" + basecap),
				              GlobalTools.nf(baseval, "N0"));
			
			IndustryModel.Event.BuildingEffect[] beff = cc.parent.GetBuildingEffects(which);
			foreach (IndustryModel.Event.BuildingEffect be in beff) {
				float bemod = be.Multiplier - 1f;
				ude.AddCalcEntry(IndustryModel.Loca.Get("tooltip_calc_buildingeffect",
					                  IndustryModel.Loca.Get(be.origin), GlobalTools.nf(bemod, "+0%;-0%")),
					              GlobalTools.nf(baseval * bemod, "N0"));
			}
			
			// Temporary effects of the region of the company's site; the site is cast to Site here
			// and again for the region line.
			IndustryModel.Event.TemporaryEffect[] reff = IndustryModel.GameControl.inst.game.effect.GetTemporaryEffects((cc.site as IndustryModel.Data.Site).Region, which);
			foreach (IndustryModel.Event.TemporaryEffect re in reff) {
				float remod = re.GetMultiplier(which) - 1f;
				
				ude.AddCalcEntry(IndustryModel.Loca.Get("tooltip_calc_temporaryeffect",
					IndustryModel.Loca.Get(re.origin), GlobalTools.nf(remod, "+0%;-0%")),
					GlobalTools.nf(baseval * remod, "N0"));
			}
			
			// Then effects attached to the company itself, formatted the same way.
			reff = cc.GetTemporaryEffects(which);
			foreach (IndustryModel.Event.TemporaryEffect re in reff) {
				float remod = re.GetMultiplier(which) - 1f;
				
				ude.AddCalcEntry(IndustryModel.Loca.Get("tooltip_calc_temporaryeffect",
					IndustryModel.Loca.Get(re.origin), GlobalTools.nf(remod, "+0%;-0%")),
					GlobalTools.nf(baseval * remod, "N0"));
			}
			
			if (!(cc is IndustryModel.Data.MainCompany) && rmod != 0f) {
				ude.AddCalcEntry(IndustryModel.Loca.Get("tooltip_calc_regioneffect",
					IndustryModel.Loca.Get("region_" + (cc.site as IndustryModel.Data.Site).Region),
					GlobalTools.nf(rmod, "+0%;-0%")),
					GlobalTools.nf(baseval * rmod, "N0"));
			}
			
			ude.AddCalcEntry(IndustryModel.Loca.Get("tooltip_calc_total"),
				              GlobalTools.nf(finalval, "N0"));
		}
	}
	
	private void HandleModifiedPrice(UnitDetailEntry ude, IndustryModel.Data.Company cc) {
		if (ude == null) return;
		float rmod = 0f;
		// The region modifier comes from the worldmap entry's PricePerc as a percentage, so 120
		// gives 0.2, shown as +20%; main companies keep rmod at 0.
		if (!(cc is IndustryModel.Data.MainCompany)) {
			rmod = IndustryModel.GameControl.CurrentScenario.worldmap[(cc.site as IndustryModel.Data.Site).Region].PricePerc / 100f - 1f;
		}
		// The final value is the effective price for this company, so the total line matches the
		// row text.
		AddStandardCalcEntries(ude, cc, IndustryModel.Tool.Resource.buyCost, data.BasePrice,
			data.EffectivePrice(cc), "baseprice", rmod);
		ude.UpdateTooltip(IndustryModel.Loca.Get("tooltip_unit_buyprice"));
	}
	
	private void HandleModifiedCapacity(UnitDetailEntry ude, IndustryModel.Data.Company cc) {
		if (ude == null) return;
		IndustryModel.Tool.ResourceValue rv = data.MainProductionValue;
		// The capacity total is the main production value times the parent's multiplier; no region
		// modifier applies here.
		float efficiency = rv.val * cc.parent.GetMultiplier(rv.type, true, cc);
		AddStandardCalcEntries(ude, cc, rv.type, rv.val, efficiency, "basecap");
		ude.UpdateTooltip(IndustryModel.Loca.Get("tooltip_unit_capacity"));
		
	}
	
	private void HandleModifiedConstructiontime(UnitDetailEntry ude, IndustryModel.Data.Company cc) {
		if (ude == null) return;
		float rmod = 0f;
		// Same pattern with ConstructionPerc; the total is the effective delivery time.
		if (!(cc is IndustryModel.Data.MainCompany)) {
			rmod = IndustryModel.GameControl.CurrentScenario.worldmap[(cc.site as IndustryModel.Data.Site).Region].ConstructionPerc / 100f - 1f;
		}
		AddStandardCalcEntries(ude, cc, IndustryModel.Tool.Resource.constructionTime, data.BaseTime,
			data.EffectiveDeliveryTime(cc), "baseduration", rmod);
		ude.UpdateTooltip(IndustryModel.Loca.Get("tooltip_unit_delay"));
	}
	
	private void HandleModifiedMaint(UnitDetailEntry ude, IndustryModel.Data.Company cc) {
		if (ude == null) return;
		float rmod = 0f;
		if (!(cc is IndustryModel.Data.MainCompany)) {
			rmod = IndustryModel.GameControl.CurrentScenario.worldmap[(cc.site as IndustryModel.Data.Site).Region].MaintPerc / 100f - 1f;
		}
		// Maintenance is stored as a negative value and negated for display: a stored -40 with
		// rmod 0.1 gives a base of 40 and a total of 40 + 4 = 44.
		float rv = data.Maint[IndustryModel.Tool.Resource.maint] * -1f;
		AddStandardCalcEntries(ude, cc, IndustryModel.Tool.Resource.maint, rv,
			rv + (rv * rmod), "basemaint", rmod, false);
		ude.UpdateTooltip(IndustryModel.Loca.Get("tooltip_unit_maint"));
	}
	
	private void HandleModifiedSafety(UnitDetailEntry ude, IndustryModel.Data.Company cc) {
		if (ude == null) return;
		float rmod = 0f;
		if (!(cc is IndustryModel.Data.MainCompany)) {
			rmod = IndustryModel.GameControl.CurrentScenario.worldmap[(cc.site as IndustryModel.Data.Site).Region].SafetyPerc / 100f - 1f;
		}
		// Safety follows the maintenance pattern, negating the stored penalty and using SafetyPerc
		// for rmod.
		float rv = data.Property[IndustryModel.Tool.Resource.safety] * -1f;
		AddStandardCalcEntries(ude, cc, IndustryModel.Tool.Resource.safety, rv,
			rv + (rv * rmod), "basesafety", rmod, false);
		ude.UpdateTooltip(IndustryModel.Loca.Get("tooltip_unit_safety"));
	}
	
	/// <summary>
	/// Writes every row in a fixed order; rows whose field is unassigned are skipped by SetEntry
	/// and the Handle methods. The grid is looked up once and repositioned at the end so that
	/// hidden rows leave no gaps.
	/// </summary>
	public void UpdateUnitData(IndustryModel.Data.Company cc) {
		if (grid == null) grid = GetComponent<UIGrid>();
		
		string commodityId = data.CommodityID;
		
		SetEntry(caption, data.Caption, "tooltip_unit_caption");
		// Set without a tooltip key, so HandleModifiedPrice alone builds the breakdown and the
		// tooltip.
		SetEntry(buyprice, GlobalTools.nf(data.EffectivePrice(cc), "N0"));
		HandleModifiedPrice(buyprice, cc);
		
		string spc = "P0";
		// With the console active the condition is shown as a percentage with three decimals.
		if (CraftyConsole.Active) spc = "P3";
		SetEntry(state, GlobalTools.nf(data.state, spc), "tooltip_unit_state");
		
		IndustryModel.Tool.ResourceValue rv = data.MainProductionValue;
		string iconType = "res_" + rv.type.ToString() + "_" + commodityId;
		float val = rv.val;
		string thenum;
		// Ordinary units show capacity scaled by the parent's multiplier. The hq commodity shows
		// its value as a bonus instead: safety as a signed integer, price or build time as a
		// reduction where 15 reads -15%, and anything else as a percentage with a plus sign when
		// positive, so 25 reads +25%.
		if (data.CommodityID != "hq") {
			thenum = GlobalTools.nf(val * cc.parent.GetMultiplier(rv.type, true, cc), "N0");
		} else if (rv.type == IndustryModel.Tool.Resource.safety) {
			thenum = GlobalTools.nf(val, "+#;0;-#");
		} else if (rv.type == IndustryModel.Tool.Resource.buyCost ||
		           rv.type == IndustryModel.Tool.Resource.constructionTime) {
			thenum = GlobalTools.nf(val / 100f, "-#%");
		} else {
			string form = "{0:P0}";
			if (rv.val > 0f) form = "+" + form;
			thenum = string.Format(form, (val / 100f));
		}
		SetEntry(capacity, string.Format("{0} {1}", thenum, Loca.Get(iconType + "_productionunit")), "tooltip_unit_capacity");
		// hq gets no breakdown, so its capacity tooltip stays as SetEntry set it.
		if (data.CommodityID != "hq") HandleModifiedCapacity(capacity, cc);
		
		string subtype = "tooltip_unit_type_" + rv.type.ToString();
		// Prefers a commodity-specific type tooltip when the localization has one, else the
		// generic key of the resource type.
		if (Loca.Contains("tooltip_unit_type_" + commodityId + "_" + rv.type.ToString())) {
			subtype = "tooltip_unit_type_" + commodityId + "_" + rv.type.ToString();
		}
		
		// Falls back to the plain resource name when no commodity-specific caption exists.
		if (Loca.Contains(iconType)) SetEntry(type, Loca.Get(iconType), subtype);
		else SetEntry(type, Loca.Get("res_" + rv.type), subtype);
		
		// The delay row does not go through SetEntry and is not activated here; owned units get
		// remaining downtime, others the build time for buildings and the delivery time otherwise.
		if (delay != null) {
			delay.ttText.text = Loca.Get("tooltip_unit_delay");
			if (delayT == null) delayT = delay.GetComponent<Translate>();
			if (IsOwned) UpdateDelay();
			else {
				delayT.LangKey = data is IndustryModel.Unit.Building ? "caption_buildtime" : "caption_deliverytime";
				delay.value.text = Loca.GetTimespan(data.EffectiveDeliveryTime(cc), true, true);
				HandleModifiedConstructiontime(delay, cc);
			}
		}

		SetEntry(upkeep, GlobalTools.nf(data.TotalCost(cc.AverageEffectiveSalary, true), "N0"), "tooltip_unit_upkeep");
		
		// Only negative safety values are shown, as positive figures after the parent's
		// multiplier; hq and non-negative values hide the row.
		if (data.Property[Resource.safety] < 0f && data.CommodityID != "hq") {
			float baseval = data.Property[IndustryModel.Tool.Resource.safety];
			float mult = cc.parent.GetMultiplier(IndustryModel.Tool.Resource.safety, false, cc);
			SetEntry(safety, GlobalTools.nf((baseval * mult) * -1f, "N0"), "tooltip_unit_safety");
			HandleModifiedSafety(safety, cc);
		} else {
			OffEntry(safety);
		}
		
		// The maintenance row follows the same rule.
		if (data.Maint[Resource.maint] < 0f && data.CommodityID != "hq") {
			SetEntry(maint, GlobalTools.nf((data.Maint[Resource.maint] *
				cc.parent.GetMultiplier(Resource.maint, false, cc)) * -1f, "N0"), "tooltip_unit_maint");
			HandleModifiedMaint(maint, cc);
		} else {
			OffEntry(maint);
		}
		
		// Efficiency appears only for buildings whose main production resource is collection.
		if (data is IndustryModel.Unit.Building && (data as IndustryModel.Unit.Building).MainProductionResource == Resource.collection) {
			SetEntry(efficiency, GlobalTools.nf((data as IndustryModel.Unit.Building).Efficiency, "P0"));
		} else {
			OffEntry(efficiency);
		}
		
		if (grid != null) grid.Reposition();
	}
	
	/// <summary>
	/// Acts only for owned units with a delay row. It hides the row while the unit is operational;
	/// otherwise it labels the row with the inoperational state's caption and shows the time left
	/// until that state's timeout on the game clock.
	/// </summary>
	public void UpdateDelay() {
		if (delay != null && IsOwned) {
			bool op = data.IsOperational;
			if (op) {
				delay.gameObject.SetActive(false);
			} else {
				delay.gameObject.SetActive(true);
				IndustryModel.Unit.UnitState us = data.InoperationalState;
				delayT.LangKey = "inop_" + us.Caption;
				
				System.TimeSpan ts = us.Timeout.Subtract(TimeController.inst.CurrentTime);
				delay.value.text = Loca.GetTimespan(ts, true, true);
			} // if operational else
		} // if delay
	}
	
	private void OffEntry(UnitDetailEntry ude) {
		if (ude != null) ude.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Activates the row and sets its text; a non-empty tooltip key also clears any old breakdown,
	/// so a breakdown has to be added after this call.
	/// </summary>
	private void SetEntry(UnitDetailEntry ude, string val, string tooltip = "") {
		if (ude != null) {
			ude.gameObject.SetActive(true);
			ude.value.text = val;
			
			if (tooltip != string.Empty) {
				ude.ClearCalc();
				ude.UpdateTooltip(Loca.Get(tooltip));
			}
		}
	}
	
	void Update() {
		
	}
}
