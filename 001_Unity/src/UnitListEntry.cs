/*
 * Renders one row of a unit list: caption, cost, capacity, resource names, condition and, while
 * the unit is inoperational, the time left with a progress bar. The base class's SetUnit fills the
 * cached values, calls ShowBaseData once and calls ShowVolatileData on each OnDataUpdate of the
 * unit. This class formats those values into its labels and tints the background sprites by
 * operational state. Clicking the details button raises OnUnitClick with the current unit.
 */
using UnityEngine;
using IndustryModel;
using IndustryModel.Tool;

public class UnitListEntry : UnitListEntryBase {
	public UILabel lblCaption;
	public UILabel lblCapacity;
	public UILabel lblCost;
	public UILabel lblState;
	public Translate lblProductionunit;
	
	public UISprite res1;
	public UISprite res2;
	public UILabel lblResCaption;
	
	public UIButton btDetails;
	
	public UIColorProgressBar pbState;
	public UIProgressBar pbDuration;
	public UILabel lblDuration;

	/// <summary>
	/// Indexed by altpos modulo the array length, so rows with different altpos can get alternating
	/// tints.
	/// </summary>
	public Color[] normalBgTint = new Color[] { Color.white, Color.white };
	public Color[] inopBgTint = new Color[] { Color.red, Color.red };
	public int altpos = 0;
	public UISprite[] bg;
	/// <summary>
	/// Operational state the background was last painted for; UpdateBG repaints only when this
	/// differs or force is set.
	/// </summary>
	protected bool lastOpData = false;
	
	public event UnitClickEvent OnUnitClick;

	
	void Start () {
		EventDelegate.Add(btDetails.onClick, OnDetailsClick);
		altpos = 0;
	}
	
	void OnDetailsClick() {
		if (OnUnitClick != null) OnUnitClick(su);
	}

	public override void SetUnit(IndustryModel.Unit.SingleUnit which, IndustryModel.Data.Company comp) {
		base.SetUnit(which, comp);
		// The base call has already run UpdateBG; setting the opposite of the current state makes
		// the next UpdateBG repaint for certain.
		lastOpData = !su.IsOperational;
	}
	
	protected override void ShowBaseData() {
		lblCost.text = GlobalTools.nf(Cost, "N0");
		lblCaption.text = su.Caption;
		System.Collections.Generic.List<IndustryModel.Tool.Resource> types = new System.Collections.Generic.List<IndustryModel.Tool.Resource>();
		// Collects each production resource with a positive value; only the first two are named.
		foreach (IndustryModel.Tool.Resource res in GlobalTools.ProductionValue) {
			float val = su.Property[res];
			if (val > 0f) types.Add(res);
		}
		
		SetResourceIcons(types.ToArray());
		// Capacity was set to the raw value in the base SetUnit, so it is scaled once per SetUnit;
		// main companies see it unscaled.
		if (!(cc is IndustryModel.Data.MainCompany)) {
			Capacity *= cc.parent.GetMultiplier(MainRes, true, cc);
		}
		
		// Same formatting as the info bar's capacity row, except that price and build time
		// reductions also render zero as 0.
		if (su.CommodityID != "hq") {
			lblCapacity.text = GlobalTools.nf(Capacity, "N0");
		} else if (MainRes == IndustryModel.Tool.Resource.safety) {
			lblCapacity.text = GlobalTools.nf(Capacity, "+#;0;-#");
		} else if (MainRes == IndustryModel.Tool.Resource.buyCost ||
		           MainRes == IndustryModel.Tool.Resource.constructionTime) {
			lblCapacity.text = GlobalTools.nf(Capacity / 100f, "-#%;0;-#");
		} else {
			string form = "{0:P0}";
			if (Capacity > 0f) form = "+" + form;
			lblCapacity.text = string.Format(form, (Capacity / 100f));
		}
	}
	
	protected void SetResourceIcons(IndustryModel.Tool.Resource[] res) {
		if (res.Length == 0) {
			lblResCaption.text = string.Empty;
			(lblProductionunit.target as UILabel).text = string.Empty;
		} else if (res.Length == 1) {
			lblResCaption.text = Loca.Get("res_" + res[0]);
			lblProductionunit.LangKey = "res_" + res[0] + "_" + su.CommodityID + "_productionunit";
		} else if (res.Length >= 2) {
			lblResCaption.text = Loca.Get("rescaption_2res", Loca.Get("res_" + res[0]), Loca.Get("res_" + res[1]));
			lblProductionunit.LangKey = "res_" + res[0] + "_" + su.CommodityID + "_productionunit";
		}
	}
	
	public virtual void UpdateBG(bool force = false) {
		bool op = su.IsOperational;
		if (bg != null && bg.Length > 0) {
			if (lastOpData != op || force) {
				foreach (UISprite uisprite in bg) {
					uisprite.color = (op) ? normalBgTint[altpos % normalBgTint.Length] : inopBgTint[altpos % inopBgTint.Length];
				}

				lastOpData = op;
			}
		}
	}
	
	protected override void ShowVolatileData() {
		if (lblState != null) lblState.text = GlobalTools.nf(su.state * 100f, CraftyConsole.DebugPrecision ? "N3" : "N0");
		if (pbState != null) {
			pbState.Value = su.state;
		}
		
		State = su.state;
		bool op = su.IsOperational;
		UpdateBG();
		pbDuration.gameObject.SetActive(!op);
		lblDuration.gameObject.SetActive(!op);
		
		if (!op) {
			IndustryModel.Unit.UnitState us = su.InoperationalState;
			System.TimeSpan ts = us.Timeout.Subtract(TimeController.inst.CurrentTime);
			lblDuration.text = Loca.GetTimespan(ts, true, true);
			Delay = (float) ts.TotalDays;
			
			// Downtime progress: 2 days left of an 8-day span gives 0.75; a span of 0 shows an
			// empty bar.
			if (us.OriginalTimespan > 0f) pbDuration.value = 1f - ((float) ts.TotalDays / us.OriginalTimespan);
			else pbDuration.value = 0f;
		} else Delay = 0f;
	}

	void OnDisable() {
		// Detaches from the unit so a disabled row stops updating; it listens again only after the
		// next SetUnit.
		if (su != null) su.OnDataUpdate -= ShowVolatileData;
	}
}
