/*
 * List row that shows one company's name, region, effective production and yearly production cost
 * per unit. It refreshes whenever that company raises OnDataUpdate and makes the company current
 * when either jump button is clicked.
 */
using UnityEngine;

using IndustryModel.Data;


public class CompanyListEntry : MonoBehaviour {
	
	public UILabel companyName;
	public UILabel region;
	public UILabel dailyProduction;
	public UILabel costPerUnit;
	public UIButton btJump;
	public UIButton btJump2;

	void Start() {
		EventDelegate.Add(btJump.onClick, HandleJump);
		EventDelegate.Add(btJump2.onClick, HandleJump);
	}
	
	void HandleJump(){
		MCP.i.SetCurrentCompany(cc, true);
	}
	
	public IndustryModel.Data.Company cc { get; set; }
	public bool checkDone { get; set; }
	
	/// <summary>
	/// The subscription follows the enable state, so a hidden row receives no updates.
	/// </summary>
	void OnEnable(){
		if(cc!=null) cc.OnDataUpdate+= UpdateData;
	}
	
	void OnDisable(){
		if(cc!=null) cc.OnDataUpdate-= UpdateData;
	}
	
	void UpdateData(){
		dailyProduction.text = IndustryModel.Tool.GlobalTools.nf(cc.EffectiveProduction,"N0");
		
		System.DateTime t = TimeController.inst.CurrentTime;
		
		float sum1 = cc.GetYearlySum(IndustryModel.Tool.ReportGroup.overallExpenseProduction, t.Year);
		
		float amnt = cc.GetYearlySum(IndustryModel.Tool.ReportGroup.commodityProduction, t.Year);
		
		// Cost per unit is this year's production expense divided by produced amount; for example,
		// 1000 over 400 gives 2.50. With no output, dashes are shown instead of dividing by zero.
		if(amnt>0){
			costPerUnit.text = IndustryModel.Tool.GlobalTools.nf(sum1/amnt,"N2");
		}else{
			costPerUnit.text = "---";
		}
		companyName.text = cc.name;
	}
	
	public void SetCompany(Company newcomp){
		// Detaches from the previous company first, so a reused row does not keep updating for it.
		if(cc!=null) cc.OnDataUpdate-= UpdateData;
		checkDone = true;
		this.cc = newcomp;
		region.text = IndustryModel.Loca.Get("region_"+cc.site.Region);
		cc.OnDataUpdate+= UpdateData;
		UpdateData();
	}
}
