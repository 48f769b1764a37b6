/*
 * Draws one contract as a bar on a timeline at 3 pixels per day, with each lane 16 pixels lower
 * than the one before. The planner places it with SetContract and calls UpdateSizeAndPosition as
 * time passes. Once the contract has ended, the entry only calls OnExpire.
 */
using UnityEngine;
using System;
using IndustryModel.Data;
using IndustryModel.Tool;
public class ContractPlannerEntry : MonoBehaviour {
	public delegate void SimpleCallback(ContractPlannerEntry which);
	const int onedayWidth = 3;
	const int onelaneHeight = -16;
	public UISprite duration;
	public Color highlightColor = Color.white, normalColor = Color.grey;
	public Translate description;
	UILabel descLabel;
	int lane;
	public Contract cc{get;set;}
	public SimpleCallback OnExpire;
	
	public void SetContract(Contract c, int onLane)
	{
		lane = onLane;
		cc = c;
		UpdateSizeAndPosition();
		
		description.UpdateParams(new string[]{cc.DurationDays.ToString(),GlobalTools.nf(cc.DailyAmount, "N0"), cc.Comm.UnitShort});
	}
	
	public void Highlight(bool doit)
	{
		Color highlight = doit ? highlightColor : normalColor;
		if (duration.color != highlight)
		{
			TweenColor.Begin(duration.gameObject, 0.5f, highlight);
		}
	}
	/// <summary>
	/// Gives the same start x as UpdateSizeAndPosition but works before the entry has a contract; a
	/// start 4.5 days ahead gives floor(4.5) * 3 = 12.
	/// </summary>
	public static int GetPosFromContract(Contract c)
	{
		DateTime time = TimeController.inst.CurrentTime;
		if (c.Start <= time)
			return 0;
		else
			return Mathf.FloorToInt((float)(c.Start-time).TotalDays) * onedayWidth;
	}
	public void UpdateSizeAndPosition()
	{
		DateTime time = TimeController.inst.CurrentTime;		
		if (cc.End < time)
		{
			if (OnExpire != null)
				OnExpire(this);
			return;
		}
		if (descLabel == null)
			descLabel = description.target as UILabel;
		int width = (int)(cc.DurationDays * onedayWidth);
		int pos = 0;
		// A running contract sits at x 0 and shows only its remaining whole days.
		if (cc.Start <= time)
		{
			width = Mathf.FloorToInt((float)(cc.End-time).TotalDays) * onedayWidth;
		}
		else
		{
			pos = Mathf.FloorToInt((float)(cc.Start-time).TotalDays)* onedayWidth;
		}
		transform.localPosition = new Vector3(pos, lane*onelaneHeight);
		
		duration.width = width;
	}
	public int RightEdge
	{
		get{
			// Needs descLabel, which UpdateSizeAndPosition caches; adds a 10-pixel gap after the
			// wider of bar and label.
			return (Mathf.RoundToInt(transform.localPosition.x + Mathf.Max(duration.width, descLabel.width))) + 10;}
	}
}
