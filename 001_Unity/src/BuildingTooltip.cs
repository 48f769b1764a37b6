/*
 * Drives the floating info panel shown over a placed building. Connect binds it to a
 * PlacedBuilding, attaches the follow targets to that building's transform and loads the unit
 * through SetUnit. Show fades the panel in and starts a coroutine that refreshes the caption,
 * status and inoperational progress every half second. Hide fades the panel out, and the loop ends
 * once the alpha has reached zero. While a building is being placed, UpdatePlacement takes over
 * the panel, and placementActive makes UpdateUnitData return early until FinalizePlacement clears
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IndustryModel;
using IndustryModel.Unit;
using IndustryModel.Tool;
using IndustryModel.Data;

public class BuildingTooltip : MonoBehaviour 
{
	/// <summary>
	/// Links a state name or action to the background and foreground sprites of the state bubble;
	/// an entry named "default" is the fallback when nothing matches.
	/// </summary>
	[Serializable]
	public struct UnitStateDisplay 
	{
		public string name;

		public string bg;

		public string fg;
	}

	public UILabel caption;

	public UIColorProgressBar status;

	public UIWidget basepanel;

	public UIFollowTarget[] followerTop;

	public UIFollowTarget[] followerCenter;

	public UISprite spMainResource;

	public UIProgressBar pbProgress;

	public UILabel lblProgress;

	public UISprite stateBG;

	public UISprite stateFG;

	/// <summary>
	/// Hidden position of the state bubble; Hide and Connect return it here, while Show tweens it
	/// to stateBGVisPos.
	/// </summary>
	public Vector3 stateBGBasePos = new Vector3(40f, 32f);

	public Vector3 stateBGVisPos = new Vector3(67f, 59f);

	public UnitStateDisplay[] BubbleStates;

	[NonSerialized]
	private PlacedBuilding pb;

	/// <summary>
	/// Set in SetUnit and read by UpdatePlacement to decide whether the efficiency bar and label
	/// are shown.
	/// </summary>
	private bool hasEfficiency;

	[NonSerialized]
	private SingleUnit data;

	private bool placementActive;

	public void Connect(PlacedBuilding _pb)
	{
	    gameObject.name = "tt_" + _pb.unit.Unit.id;
	    _pb.tt = this;
		placementActive = false;
		// Starts fully transparent; the panel only appears through Show or UpdatePlacement.
		basepanel.alpha = 0f;

		SetUnit(_pb.unit);

		foreach (UIFollowTarget uft in followerTop)
		{
			uft.SetTarget(_pb.transform);
			uft.boundsColl = _pb.ttForward.GetComponent<Collider>();
		}
		foreach (UIFollowTarget uft2 in followerCenter)
		{
			uft2.SetTarget(_pb.transform);
		}
	    pb = _pb;
        if (stateBG != null)
            stateBG.transform.localPosition = stateBGBasePos;
	}

	public void SetUnit(SingleUnit dta)
	{
		data = dta;
		ResourceValue mpv = data.MainProductionValue;
		if (mpv == null)
		{
			spMainResource.spriteName = "bigcogwheel";
		}
		else
		{
			spMainResource.spriteName = "res_" + mpv.type;
		}
		// True only for a Building whose commodity is "oil" and whose main production resource is
		// collection.
		hasEfficiency = ((data.CommodityID == "oil") && (data as Building) is Building && (data as Building).MainProductionResource == Resource.collection);
		lblProgress.alpha = 0f;
		UpdateUnitData();
	}

	public void Show()
	{
        TweenAlpha.Begin(basepanel.gameObject, 0.5f, 1f);
	    pb.ShowRange();
        if (stateBG != null)
            TweenPosition.Begin(stateBG.gameObject, 0.25f, stateBGVisPos);
        StartCoroutine(RegularUpdate());
	}

	public void Hide()
	{
        TweenAlpha.Begin(basepanel.gameObject, 0.2f, 0f);
        if (stateBG != null)
            TweenPosition.Begin(stateBG.gameObject, 0.2f, stateBGBasePos);
	    pb.HideRange();
	}

    private IEnumerator RegularUpdate()
    {
        // The check comes after the half-second wait, so the first refresh always runs, and by
        // then Show's 0.5 s fade has raised the alpha above zero.
        do
        {
            UpdateUnitData();
            yield return new WaitForSeconds(0.5f);
        }
        while (basepanel.alpha > 0);
    }

	public void UpdateUnitData()
	{
		// Without a unit there is nothing to show, so the panel is hidden instead.
		if (data == null)
		{
			basepanel.alpha = 0f;
			return;
		}
        // During placement UpdatePlacement owns the widgets, so normal refreshes are skipped.
        if (placementActive)
            return;
        string tooltipCaption = data.Caption;
		if (data.IsOperational)
		{
			pbProgress.alpha = 0f;
		    if (stateBG != null)
                stateBG.alpha = 0f;
		}
		else
		{
			pbProgress.alpha = 1f;

            UnitState us = data.InoperationalState;
            // Progress is the fraction of the timespan already elapsed, with remaining time in
            // days: OriginalTimespan 4 and 1 day left gives 1 - 1/4 = 0.75.
            if (us.OriginalTimespan > 0)
            {
                TimeSpan dt = us.Timeout.Subtract(TimeController.inst.CurrentTime);
                double rem = dt.TotalDays;
                pbProgress.value = 1f - ((float)rem / us.OriginalTimespan);
                tooltipCaption = string.Format("{0} - {1}: {2}", tooltipCaption, Loca.Get("inop_" + us.Caption, new string[0]), Loca.GetTimespan(dt, true, true));
            }
            else
            {
                pbProgress.value = 0f;
                tooltipCaption = string.Format("{0} - {1}", tooltipCaption, Loca.Get("inop_" + us.Caption, new string[0]));
            }

            if (stateBG != null)
            {
                stateBG.alpha = 1f;
                bool found = false;
                UnitStateDisplay defaultDisplay = new UnitStateDisplay();
                // The loop does not break, so the last matching entry wins, and a "default" entry
                // is picked up wherever it sits; without one both sprite names become null.
                foreach (UnitStateDisplay usd in BubbleStates)
                {
                    if (usd.name == us.Name || usd.name == us.Action)
                    {
                        found = true;
                        stateBG.spriteName = usd.bg;
                        stateFG.spriteName = usd.fg;
                    }
                    if (usd.name == "default")
                        defaultDisplay = usd;
                }
                if (!found)
                {
                    stateBG.spriteName = defaultDisplay.bg;
                    stateFG.spriteName = defaultDisplay.fg;
                }
            }

            // Once hidden here, the status bar is switched back on only by FinalizePlacement.
            if (us.Action == "removal")
                status.gameObject.SetActive(false);
		}
		caption.text = tooltipCaption;
		status.Value = data.state;
	}

	public void UpdatePlacement(CompanySite cs)
	{
		basepanel.alpha = 1f;
		// UpdateUnitData must run before the flag is set, because it returns early once
		// placementActive is true.
		if (!placementActive)
		{
			UpdateUnitData();
			placementActive = true;
		}
        if (stateBG != null)
            stateBG.alpha = 0f;
        status.gameObject.SetActive(false);
		spMainResource.alpha = 0f;
		if (hasEfficiency)
		{
			lblProgress.alpha = 1f;
			pbProgress.alpha = 1f;
			float eff = cs.GetKnownEfficiencyAtPosition(data.position.x, data.position.z);
			// -1 marks an efficiency not yet known at this position.
			if (eff != -1f)
			{
				pbProgress.value = GlobalTools.Lerp(eff * 2f - 1f, 0.1f, 1f);
				lblProgress.text = Loca.Get("building_efficiencytt", new string[]
				{
					GlobalTools.nf(eff, "P0")
				});
			}
			else
			{
				pbProgress.value = 0f;
				lblProgress.text = Loca.Get("building_efficiencytt", new string[]
				{
					Loca.Get("building_efficiencyunknown", new string[0])
				});
			}
		}
		else
		{
			lblProgress.alpha = 0f;
			pbProgress.alpha = 0f;
		}
	}

	public void FinalizePlacement()
	{
		// Cleared first so the following UpdateUnitData is not skipped.
		placementActive = false;

		UpdateUnitData();
		basepanel.alpha = 0f;
		spMainResource.alpha = 1f;
		status.gameObject.SetActive(true);
		lblProgress.alpha = 0f;
		pbProgress.alpha = 0f;
	}
}
