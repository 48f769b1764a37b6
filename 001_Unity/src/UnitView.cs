/*
 * Shows one unit in a window, either as an owned unit that can be sold, dismantled or repaired, or
 * as a buyable unit that can be bought or built. ShowExistingUnit and ShowBuyableUnit set the
 * shown unit, the mode flag and the button captions, pick one of two info bars, and then call
 * Show. For an owned unit, its OnDataUpdate event keeps the remark and info bar current. That
 * subscription is removed on the next Show call or on Hide. Both action buttons raise OnAction,
 * and the view handles its own event only for owned units by opening confirm dialogs. The arrow
 * buttons cycle through DisplayList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Event;
using IndustryModel.Tool;
using IndustryModel.Unit;

public class UnitView : CompanyWindow {
	/// <summary>
	/// Main and Add map to the two action buttons, and Close is raised when the window is closed.
	/// </summary>
	public enum ViewAction { Main, Add, Close };
	public delegate void UnitViewAction(ViewAction which,UnitView sender);
	/// <summary>
	/// Start subscribes HandleOnAction here too, so the view reacts to its own actions alongside
	/// any outside listeners.
	/// </summary>
	public event UnitViewAction OnAction;
	
	public UIButton btMainAction;
	public UIButton btAddAction;
	public Translate lblBtMain;
	public Translate lblBtAdd;
	public UIButton btLeft;
	public UIButton btRight;
	public UILabel lblHeadline;
	public UIButton debugBreakdown;
	public UIButton debugAccident;
	public UIButton debugAccelerate;
	public UITexture unitimage;
	public UILabel lblRemark;
	public UnitInfoBar unitExist;
	public UnitInfoBar unitNew;
	public UISprite mainprodIcon;
	
	private SingleUnit data;
	public SingleUnit Data { get { return data; } }
	private TooltipForward ttf;
	private List<SingleUnit> unitlist;
	/// <summary>
	/// The list the arrow buttons cycle through, set from outside; it is searched by UniqueID to
	/// find the shown unit's position.
	/// </summary>
	public List<SingleUnit> DisplayList { set { unitlist = value; } }
	private bool modeExisting;
	/// <summary>
	/// Index of the shown unit in unitlist, or -1 when the unit is not in it or there is no list.
	/// </summary>
	private int cunit;
	
	protected override void Start() {
		base.Start();
		ttf=btMainAction.GetComponent<TooltipForward>();
		if(ttf!=null) {
			// The tooltip is only wired if the main button carries a TooltipForward; otherwise a
			// warning is logged and no tooltip appears.
			EventDelegate.Add(ttf.onTooltip,ActionButtonTooltip);
		} else Debug.LogWarning("UnitView: No Mainbutton tooltip component found!");
		EventDelegate.Add(btMainAction.onClick,ActionClick);
		EventDelegate.Add(btAddAction.onClick,ActionClick);
		OnAction+=HandleOnAction;
		if(debugBreakdown!=null) EventDelegate.Add(debugBreakdown.onClick,DebugBreakdown);
		if(debugAccident!=null) EventDelegate.Add(debugAccident.onClick,DebugAccident);
		if(debugAccelerate!=null) EventDelegate.Add(debugAccelerate.onClick,DebugAccelerate);
		if(btLeft!=null) {
			// btRight is assumed to exist whenever btLeft does.
			EventDelegate.Add(btLeft.onClick,SwitchUnit);
			EventDelegate.Add(btRight.onClick,SwitchUnit);
		}
	}

	void DebugBreakdown() {
		if(data.IsOperational) data.Breakdown(TimeController.inst.CurrentTime,2f);
	}

	void DebugAccident() {
		if(data.IsOperational) cc.UnitAccident(TimeController.inst.CurrentTime,data,3f,0.02f);
	}

	void DebugAccelerate() {
		// Moves the inoperational state's Timeout to the current time.
		if(!data.IsOperational) { UnitState us=data.InoperationalState; us.Timeout=TimeController.inst.CurrentTime; }
	}
	
	void ActionClick() {
		// UIButton.current tells which button fired; anything other than the main button is
		// reported as Add.
		if(OnAction!=null) OnAction( (UIButton.current==btMainAction?ViewAction.Main:ViewAction.Add), this);
	}

	public override void OnBtClose() {
		base.OnBtClose();
		if(OnAction!=null) OnAction(ViewAction.Close,this);
	}

    public override void OnBtHelp() {
		Resource r=data.MainProductionResource;
		string hlptopic=r.ToString();
		// Safety and maintenance share their help topic names with other pages, so those two
		// resources are remapped.
		if(r==Resource.safety) hlptopic="bldsafety";
		if(r==Resource.maint) hlptopic="bldmaintenance";
		WindowMCP.inst.helpwin.ShowHelp(hlptopic);
	}

	void SwitchUnit() {
		if(unitlist==null || unitlist.Count==0) return;
		int direction=1;
		if(UIButton.current==btLeft) direction=-1;
		// Wraps at both ends: with three units, going right from index 2 gives 0, and going left
		// from 0 gives 2.
		if(cunit+direction>=unitlist.Count) cunit=0;
		else if(cunit+direction<0) cunit=unitlist.Count-1;
		else cunit+=direction;
		// The current mode is kept, so owned units stay in sell view and buyable ones in buy view.
		if(modeExisting) ShowExistingUnit(unitlist[cunit]);
		else ShowBuyableUnit(unitlist[cunit]);
	}
	
	void HandleOnAction(ViewAction which,UnitView sender) {
		// Buyable units are left entirely to outside listeners.
		if(!modeExisting) return;
		if(which==ViewAction.Main) { 
			// For buildings the sign of SellPrice is flipped before formatting; both branches
			// confirm through ConfirmSell.
			if(data is Building) Dialog.ShowConfirm(Loca.Get("dialog_confirmdismantlebuilding",GlobalTools.nf(data.SellPrice(cc)*-1f,"N0")) ,ConfirmSell);
			else Dialog.ShowConfirm(Loca.Get("dialog_confirmsellmachine",GlobalTools.nf(data.SellPrice(cc),"N0")) ,ConfirmSell);
		}
		// Repair is only offered while the unit is operational. After a confirmed repair, Show
		// refreshes the window.
		if(which==ViewAction.Add && data.IsOperational) {
			Dialog.ShowConfirm(Loca.Get("dialog_confirmrepair",GlobalTools.nf(data.RepairCost,"N0")) ,
				delegate(int res){
					if(res==1) {
						data.RepairUnit(TimeController.inst.CurrentTime);
						Show();
					}
				});
		}
	}
	
	void ConfirmSell(int res) {
		// A dialog result of 1 is the confirmation; any other result leaves the unit untouched.
		if(res==1) {
			cc.SellUnit(data);
			if(data is Building) Dialog.Show("message_buildingdismantled");
			else Dialog.Show("message_machinesold");
			// Hide also drops the OnDataUpdate subscription for the unit just sold.
			Hide();
		}
	}
	
	void UpdateBaseData() {
		lblHeadline.text=Loca.Get("unitview_headline",data.Caption,data.Brand).ToUpper();
		// Reset first so an index from the previous unit never survives when the new one is not
		// found.
		cunit=-1;
		if(unitlist!=null && unitlist.Count>0) {
			for(int i=0;i<unitlist.Count;i++) {
				if(unitlist[i].UniqueID==data.UniqueID) {
					cunit=i;
					break;
				}
			}
		}
		if(mainprodIcon!=null) mainprodIcon.spriteName="res_"+data.MainProductionResource.ToString();
		if(btLeft!=null) {
			// Arrows are hidden when the unit is not in the list, because SwitchUnit would have no
			// valid position to step from.
			if(cunit==-1) {
				btLeft.gameObject.SetActive(false);
				btRight.gameObject.SetActive(false);
			} else {
				btLeft.gameObject.SetActive(true);
				btRight.gameObject.SetActive(true);
			}
		}
	}
	
	public void ShowExistingUnit(SingleUnit su) {
		// Clean up before
		if(data!=null) {
			data.OnDataUpdate -= UpdateChangingData;
		}
		
		// Handle new data
		data=su;
		modeExisting=true;
		UpdateBaseData();
		
		// Order change is important, or else collider space pushes next "open again" button to a new place preventing ability to do so
		unitNew.gameObject.SetActive(false);
		unitExist.gameObject.SetActive(true);
		unitExist.SetUnit(su,cc);
		lblBtMain.LangKey = data is Building ? "caption_dismantle" : "caption_sell";
		btAddAction.gameObject.SetActive(true);
		lblBtAdd.LangKey = "caption_repair";
		// Repair is enabled only for operational units here; UpdateChangingData can enable it
		// later but never disables it.
		btAddAction.isEnabled = data.IsOperational;

		// Additional data processing
		data.OnDataUpdate+=UpdateChangingData;
		
		Debug.Log("Setting Unit "+su.ToString()+"\nDelivery Time "+su.deliveryTime+"\nEffective DTime: "+su.EffectiveDeliveryTime(cc));
		
		// Runs once directly so the remark and info bar are filled before the window appears.
		UpdateChangingData();

		Show();
	}
	
	public override void Hide() {
		base.Hide();
		// The unsubscribe is skipped when cc is null.
		if(cc!=null && data!=null) data.OnDataUpdate-=UpdateChangingData;
	}
	
	void UpdateChangingData() {
		// Only the bar that is currently active is refreshed.
		if(unitNew.gameObject.activeSelf) unitNew.UpdateUnitData(cc);
		if(unitExist.gameObject.activeSelf) unitExist.UpdateUnitData(cc);
		
		if(!data.IsOperational) {
			UnitState us = data.InoperationalState;
			// The remark's inner text key is built from the state's caption, e.g. "inop_" +
			// Caption + "_remark".
			lblRemark.text=Loca.Get("unitview_remark",Loca.Get("inop_"+us.Caption+"_remark"));
		} else {
			btAddAction.isEnabled=true;
			lblRemark.text=string.Empty;
		}
	}
	
	public void ShowBuyableUnit(SingleUnit su) {
		// Clean up before
		if(data!=null) {
			data.OnDataUpdate -= UpdateChangingData;
		}
		
		// Handle new data
		data=su;
		UpdateBaseData();
		
		// Order change is important, or else collider space pushes next "open again" button to a new place preventing ability to do so
		unitExist.gameObject.SetActive(false);
		unitNew.gameObject.SetActive(true);
		unitNew.SetUnit(su,cc);
		lblRemark.text=string.Empty;
		// Set after UpdateBaseData, which does not read the mode.
		modeExisting=false;
		
		Debug.Log("Setting Unit "+su.ToString()+"\nDelivery Time "+su.deliveryTime+"\nEffective DTime: "+su.EffectiveDeliveryTime(cc));
		
		lblBtMain.LangKey = data is Building ? "caption_build" : "caption_buy";
		btAddAction.gameObject.SetActive(false);

		Show();
	}
	
	public void ActionButtonTooltip() {
		// Leaving the button hides the tooltip instead of computing a new one.
		if(!TooltipForward.over) {
			UICraftyTooltip.HideTooltip();
			return;
		}
		string tip=string.Empty;
		
		if(modeExisting) {
			ResourceValue[] prod=data.ProductionValues;
			// Negating every production value models removing the unit: a unit making 10 is passed
			// as -10.
			for(int i=0;i<prod.Length;i++) { prod[i].val*= -1; }
			float wp=cc.CalculateWhatIfProduction(prod);
			// When selling or buying would not change production, no tooltip is shown at all.
			if(wp==cc.Production) return;
			
			// When effective and nominal production match, only the nominal before/after pair is
			// shown; otherwise the effective what-if (second argument true) is added.
			if(cc.EffectiveProduction==cc.Production) {
				tip=Loca.Get(data is Building ? "whatif_sellbuilding_eff" : "whatif_sellmachine_eff",GlobalTools.nf(cc.Production,"N0"),GlobalTools.nf(wp,"N0"));
			} else {
				float result=cc.CalculateWhatIfProduction(prod,true);
				tip=Loca.Get(data is Building ? "whatif_sellbuilding_both" : "whatif_sellmachine_both",GlobalTools.nf(cc.Production,"N0"),GlobalTools.nf(wp,"N0"),GlobalTools.nf(cc.EffectiveProduction,"N0"),GlobalTools.nf(result,"N0"));
			}
		} else {
			// The buy case passes the unit's production unchanged, adding it to the company.
			float wp=cc.CalculateWhatIfProduction(data.ProductionValues);
			if(wp==cc.Production) return;
			
			if(cc.EffectiveProduction==cc.Production) {
				tip=Loca.Get(data is Building ? "whatif_buybuilding_eff" : "whatif_buymachine_eff",GlobalTools.nf(cc.Production,"N0"),GlobalTools.nf(wp,"N0"));
			} else {
				float result=cc.CalculateWhatIfProduction(data.ProductionValues,true);
				tip=Loca.Get(data is Building ? "whatif_buybuilding_both" : "whatif_buymachine_both",GlobalTools.nf(cc.Production,"N0"),GlobalTools.nf(wp,"N0"),GlobalTools.nf(cc.EffectiveProduction,"N0"),GlobalTools.nf(result,"N0"));
			}
		}
		UICraftyTooltip.ShowSimpleText(tip);
	}
}
