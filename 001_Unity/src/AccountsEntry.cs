/*
 * Shows one row of the yearly accounts report for the year chosen in the owning TradeAccounts
 * window. After every hover, open, close or finished tween, it asks that window to update its
 * scroll view around this row.
 */
using UnityEngine;
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Report;

public class AccountsEntry : AccountsEntryBase {
	
	public TradeAccounts Window{ get; set; }
	
	protected override void AnimationDone (){
		base.AnimationDone();
		Window.UpdateScroll(transform);
	}
	
	public override void UpdateAccount (){
		// The overall result is yearly income minus yearly expense. A value above zero shows the
		// gain label; zero or less shows the loss label with the negated amount. For example,
		// income 500 and expense 800 give val -300, shown as a loss of 300.
		if(account==ReportGroup.overallResult){
			float val = (comp.GetYearlySum(ReportGroup.overallIncome, Window.Year)-comp.GetYearlySum(ReportGroup.overallExpense, Window.Year));
			ispos = val>0;
			posValue.gameObject.SetActive(ispos);
			negValue.gameObject.SetActive(!ispos);
			UpdateColor();
			if(ispos){
				lblCaption.LangKey = "caption_overallGain";
				posValue.text = IndustryModel.Tool.GlobalTools.nf(val,"N0");
			}else{
				lblCaption.LangKey = "caption_overallLoss";
				negValue.text = IndustryModel.Tool.GlobalTools.nf(-val,"N0");
			}
		} else {
			// Other groups keep the sign that SetCompany set from the income list, so the label
			// side is fixed and the yearly sum is printed as returned.
			if(ispos){ 
				negValue.gameObject.SetActive(false); 
				val = posValue; 
			} else { 
				posValue.gameObject.SetActive(false); 
				val = negValue;
			}
			val.text = IndustryModel.Tool.GlobalTools.nf(comp.GetYearlySum(account, Window.Year),"N0");
		}
	}
	
	protected override void OnHoverElement ( GameObject go, bool state )	{
		base.OnHoverElement ( go, state );
		Window.UpdateScroll(transform);
	}
	
	protected override void HandleOpenPanel (){
		base.HandleOpenPanel ();
		Window.UpdateScroll(transform);
	}
	
	protected override void HandleClosePanel (){
		base.HandleClosePanel ();
		Window.UpdateScroll(transform);
	}
}
