/*
 * Splits a company's public relations points across the public, market and government opinion
 * groups and shows the resulting opinion states. Show subscribes to the day change once and calls
 * UpdateSlowData, which reads the total points from the opinion resource, caps each of the three
 * inputs at it and copies the company's current split into them. Any input change or submit goes
 * through OnPRChanged, which keeps the edited value, redistributes the rest, writes the split to
 * the company with SetPR, and then refreshes the inputs and state bars from the company.
 */
using TimeControl = IndustryModel.Tool.TimeControl;
using System;

using IndustryModel.Data;
using IndustryModel.Tool;
using UnityEngine;

/// <summary>
/// Control the Public Relations view.
/// </summary>
public class PublicRelations : CompanyWindow {
	public PRStateControl statePub;
	public PRStateControl stateMarket;
	public PRStateControl stateGov;
	public PRActionControl actPub;
	public PRActionControl actMarket;
	public PRActionControl actGov;
	public UILabel lblTotalPoints;
	/// <summary>
	/// Total PR points available to split; set by UpdateSlowData and is the sum OnPRChanged
	/// rebalances to.
	/// </summary>
	int prpoints;
	/// <summary>
	/// Guards the day-change subscription so repeated Show calls add DayChanged only once.
	/// </summary>
	bool dcset = false;
	
	public Color positive = Color.green;
	public Color negative = Color.red;
	
	protected override void Start()
	{
		base.Start();
		actPub.niValue.OnInputChange += OnPRChangedPub;
		actMarket.niValue.OnInputChange += OnPRChangedMarket;
		actGov.niValue.OnInputChange += OnPRChangedGov;
		// Submit is wired as well as OnInputChange, so a typed value also triggers the rebalance.
		EventDelegate.Add(actPub.niValue.inpMain.onSubmit, OnPRChangedPub);
		EventDelegate.Add(actMarket.niValue.inpMain.onSubmit, OnPRChangedMarket);
		EventDelegate.Add(actGov.niValue.inpMain.onSubmit, OnPRChangedGov);
	}

	protected void OnPRChangedPub() {
		OnPRChanged(0);
	}
	
	protected void OnPRChangedMarket() {
		OnPRChanged(1);
	}
	
	protected void OnPRChangedGov() {
		OnPRChanged(2);
	}
	
	/// <summary>
	/// Daily values are refreshed only while the window is visible; Show refreshes them anyway when
	/// it opens.
	/// </summary>
	protected void DayChanged() {
		if (this.IsVisible)
			UpdateSlowData();
	}
	
	protected void OnPRChanged(int which) {
		int inpPub, inpMarket, inpGov;
		inpPub = actPub.niValue.value;
		inpMarket = actMarket.niValue.value;
		inpGov = actGov.niValue.value;
		
		// With no points available, every group is forced to zero.
		if (prpoints == 0) {
			inpPub = 0;
			inpMarket = 0;
			inpGov = 0;
		} else {
			// The edited group keeps its value, and the rest is split between the other two in
			// proportion to their current values. The second group gets the remainder, so the
			// three always add up to prpoints. Example: 100 points with public set to 40, market
			// 30 and government 10 gives 60 left; market becomes floor(30/40*60)=45 and government
			// 15. If both others are 0, the 60 is halved to 30 and 30.
			if (which == 0) {
				int restpoints = prpoints - inpPub;
				if (inpMarket + inpGov == 0) {
					inpMarket = restpoints / 2;
				} else {
					inpMarket = Mathf.FloorToInt(inpMarket*1.0f / (inpMarket + inpGov*1.0f) * restpoints);
				}
				inpGov = restpoints - inpMarket;
			} else if (which == 1) {
				int restpoints = prpoints - inpMarket;
				if (inpPub + inpGov == 0) {
					inpPub = restpoints / 2;
				} else {
					inpPub = Mathf.FloorToInt(inpPub*1.0f / (inpPub + inpGov*1.0f) * restpoints);
				}
				inpGov = restpoints - inpPub;
			} else {
				int restpoints = prpoints - inpGov;
				if (inpMarket + inpPub == 0) {
					inpMarket = restpoints / 2;
				} else {
					inpMarket = Mathf.FloorToInt(inpMarket*1.0f / (inpMarket + inpPub*1.0f) * restpoints);
				}
				inpPub = restpoints - inpMarket;
			}
		}
		Debug.Log("Setting PR Points to: " + inpPub + "/" + inpMarket + "/" + inpGov);
		cc.SetPR(inpPub, inpMarket, inpGov);
		// The inputs are reloaded from the company, rounded, so they show the values SetPR
		// actually stored.
		SyncActionValues();
		UpdateData();
	}
	
	/// <summary>
	/// Synchronizing inputs with real data.
	/// </summary>
	void SyncActionValues() {
		actPub.niValue.value = Mathf.RoundToInt(cc.PRPublic);
		actMarket.niValue.value = Mathf.RoundToInt(cc.PRMarket);
		actGov.niValue.value = Mathf.RoundToInt(cc.PRGov);
	}
	
	protected override void UpdateData () {
		base.UpdateData ();

		statePub.UpdateState(cc.OpinionPublic);
		// Tendency is the assigned PR divided by the opinion requirement for that group.
		statePub.UpdateTendency(cc.PRPublic / cc.OpinionPublicReq);
		
		stateMarket.UpdateState(cc.OpinionMarket);
		stateMarket.UpdateTendency(cc.PRMarket / cc.OpinionMarketReq);
		
		stateGov.UpdateState(cc.OpinionGov);
		stateGov.UpdateTendency(cc.PRGov / cc.OpinionGovReq);
	}

	/// <summary>
	/// Format number as percent.
	/// </summary>
	/// <param name="value">The number.</param>
	/// <param name="delta">If the number is a change and prefix should have sign.</param>
	/// <returns>String with number formatted as percent.</returns>
	public static string FormatPercent(float value, bool delta = false) {
		// In delta mode 1 is subtracted so a factor reads as a change, e.g. 1.25 becomes 0.25
		// before the signed percent pattern.
		if (!delta)
			return GlobalTools.nf(value, "0%");
		else
			return GlobalTools.nf(value-1, "+0%;0%");
	}
	
	/// <summary>
	/// Update PR Values in former GUIDynItems, now the displays are in Translate objects.
	/// </summary>
	/// <param name="cc">The player company.</param>
	/// <param name="pubEffect">Show the effect on Public Opinion.</param>
	/// <param name="marketEffect">Show the effect on Market Opinion.</param>
	/// <param name="govEffect">Show the effect on Government Opinion.</param>
	public static void UpdatePRValues(Company cc, Translate pubEffect, Translate marketEffect, Translate govEffect) {
		pubEffect.UpdateParams(GlobalTools.nf(cc.AverageEffectiveSalary), FormatPercent(cc.OpinionEffectSalary));
		marketEffect.UpdateParams(cc.OpinionEffectContractlevel.ToString(), FormatPercent(cc.OpinionEffectSaleFactor));
		govEffect.UpdateParams(FormatPercent(cc.OpinionEffectDeliveryTimeFactor, true), FormatPercent(cc.OpinionEffectDeliveryTimeFactor, true), FormatPercent(cc.OpinionEffectBuildingDestroyFactor, true));
	}

	/// <summary>
	/// Colours each effect widget by the sign of its group's opinion: zero or above uses pos, below
	/// zero uses neg.
	/// </summary>
	public static void UpdatePRValuesColor(Company cc, Translate pubEffect, Translate marketEffect, Translate govEffect, Color pos, Color neg) {
		UpdatePRValues(cc, pubEffect, marketEffect, govEffect);
		(pubEffect.target as UIWidget).color = (cc.OpinionPublic >= 0f) ? pos : neg;
		(marketEffect.target as UIWidget).color = (cc.OpinionMarket >= 0f) ? pos : neg;
		(govEffect.target as UIWidget).color = (cc.OpinionGov >= 0f) ? pos : neg;
	}
	
	
	void UpdateSlowData() {
		actPub.minValue.UpdateParams(GlobalTools.nf(cc.OpinionPublicReq));
		actMarket.minValue.UpdateParams(GlobalTools.nf(cc.OpinionMarketReq));
		actGov.minValue.UpdateParams(GlobalTools.nf(cc.OpinionGovReq));

		UpdatePRValuesColor(cc, actPub.effectData, actMarket.effectData, actGov.effectData, positive, negative);
		UpdatePRValues(cc, actPub.effectData2, actMarket.effectData2, actGov.effectData2);
		// All three tooltips follow whether the public effect text's key exists.
		if (actPub.effectData2.KeyExists) {
			actPub.ttData.enabled = true;
			actMarket.ttData.enabled = true;
			actGov.ttData.enabled = true;
		} else {
			actPub.ttData.enabled = false;
			actMarket.ttData.enabled = false;
			actGov.ttData.enabled = false;
		}
		
		// Total points are recomputed each day and on Show, then become the maximum of every
		// input.
		prpoints = Mathf.RoundToInt(cc.GetSum(Resource.opinion, true, true, false, true));
		
        lblTotalPoints.text = GlobalTools.nf(prpoints);
		actPub.niValue.SetMaxValue(prpoints);
		actMarket.niValue.SetMaxValue(prpoints);
		actGov.niValue.SetMaxValue(prpoints);
        SyncActionValues();
	}
	
	
	public override void Show () {
		base.Show ();
		if (!dcset) {
			dcset = true;
        	TimeController.inst.TimeCont.OnDayChange += DayChanged;
		}
		UpdateSlowData();
	}
}
