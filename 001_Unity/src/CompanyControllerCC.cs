/*
 * Fills one header bar's labels from a company that the parent controller passes in. SetCompany
 * stores the company, sets the region label and refreshes the unit suffixes through OnLocalize.
 * UpdateDisplay rewrites the name, credits, income, net production, storage and a
 * storage-per-truck bar. Each button opens a different window, and btIncome, lblIncome and
 * pbStorage may be left unassigned.
 */
using UnityEngine;
using System.Linq;
/**
 * Provides derived values from the parent companycontroller. This prevents an overly complex tool controller parent
 * 
 **/
public class CompanyControllerCC : MonoBehaviour {

	private IndustryModel.Data.Company cc;
	
	public UILabel lblName;
	public Translate lblProduction;
	public Translate lblStorage;
	public UILabel lblIncome;
	public UILabel lblCredits;
	public Translate lblRegion;
	
	public UIButton btName;
	public UIButton btProduction;
	public UIButton btStorage;
	public UIButton btIncome;
	public UIButton btCredits;
	
	public UIColorProgressBar pbStorage;
	
	void Start() {
		EventDelegate.Add(btName.onClick, BarClick);
		EventDelegate.Add(btProduction.onClick, BarClick);
		EventDelegate.Add(btStorage.onClick, BarClick);
		if ( btIncome != null) {
			EventDelegate.Add(btIncome.onClick, BarClick);
		}
		EventDelegate.Add(btCredits.onClick, BarClick);
	}
	
	/// <summary>
	/// Parameter 1 of the storage and production labels is the commodity's short unit, and a main
	/// company uses its first child's commodity. SetCompany also calls this, so the units follow a
	/// company switch.
	/// </summary>
	void OnLocalize() {
		if ( cc == null ) {
			return;
		}
		if ( cc is IndustryModel.Data.MainCompany ) {
			lblStorage.UpdateSingleParam(1,(cc as IndustryModel.Data.MainCompany).children[0].Comm.UnitShort);
			lblProduction.UpdateSingleParam(1,(cc as IndustryModel.Data.MainCompany).children[0].Comm.UnitShort);
		}else{
			if ( cc.Comm != null ) {
				lblStorage.UpdateSingleParam(1,cc.Comm.UnitShort);	
			}
			if ( cc.Comm != null ) {
				lblProduction.UpdateSingleParam(1,cc.Comm.UnitShort);
			}
		}
	}
	
	void BarClick() {
		WindowMCP window = WindowMCP.inst;
		if ( UIButton.current == btName) {
			window.ShowWindow("company");
		}
		if ( UIButton.current == btProduction) {
			window.ShowWindow("productionoverview");
		}
		if ( UIButton.current == btStorage) {
			window.ShowWindow("market");
		}
		if ( UIButton.current == btIncome) {
			window.ShowWindow("opencontracts");
		}
		if ( UIButton.current == btCredits) {
			window.ShowWindow("tradeaccounts");
		}
	}
	
	public void UpdateDisplay() {
		if ( ! gameObject.activeInHierarchy || cc == null ) {
			return;
		}
		if ( lblName.text != cc.name ) {
			lblName.text = cc.name;
		}
		lblCredits.text = IndustryModel.Tool.GlobalTools.nf(cc.AccountBalance,"N0");
		if ( lblIncome != null ) {
			lblIncome.text = IndustryModel.Tool.GlobalTools.nf((double)cc.IncomeThisMonth,"N0");
		}
		float val = cc.RegionProduction;
		// Net production is regional production minus the contracted amount; for example, 500 -
		// 320 shows 180.
		val -= cc.RegionContractSum;
		lblProduction.UpdateSingleParam(0,IndustryModel.Tool.GlobalTools.nf(val,"N0"));
		
		lblStorage.UpdateSingleParam(0,IndustryModel.Tool.GlobalTools.nf(cc.CommodityStorage,"N0"));
		if ( pbStorage != null) {
			//This is primarily intended to work with cargo truck semitrailers and their resource values
			float trucks = cc.GetSum( IndustryModel.Tool.Resource.TRUCK, true, true, false, true);
			// This is storage divided by the truck sum, so 300 over 600 gives 0.5; with no trucks
			// the bar shows 0 instead of dividing by zero.
			pbStorage.Value = trucks > 0 ? (float) (cc.CommodityStorage / trucks) : 0f;
		}
	}
	
	public void SetCompany(IndustryModel.Data.Company newcomp) {
		cc = newcomp;
		if ( newcomp is IndustryModel.Data.MainCompany) {
			//No Region message for main comp
			lblRegion.LangKey = "menu_viewhq";
		}else{
			// The region label key is region_ followed by the site's Region value.
			lblRegion.LangKey = "region_" + ((IndustryModel.Data.Site)cc.site).Region;
		}
		OnLocalize();
	}

}
