using System;
using IndustryModel;
using IndustryModel.Unit;
using IndustryModel.Tool;
using IndustryModel.Data;
using UnityEngine;



/// <summary>
/// A general class to show unit progress as progressbar inside a container
/// </summary>
public class UnitProgressItem : MonoBehaviour
{
    #region Public Members

    /// <summary>
    /// Our unique ID, reference this to call UpdateProgress.
    /// </summary>
    /// <value>The unique identifier.</value>
    public int UniqueId { get { if (data != null) return data.UniqueID; else return -1; } }

    /// <summary>
    /// Contains our Resource Sprite, so we know which to display
    /// </summary>
    public UISprite spMainResource;

    /// <summary>
    /// Contains our Progress Bar. This is what we fill!
    /// </summary>
    public UIProgressBar pbProgress;

    /// <summary>
    /// Our own Tooltip Overwrite. This is handy to show detailed information what is actually going on with us.
    /// </summary>
    public UILabel lbTooltip;

	/// <summary>
    /// Shows a window with detailed information on this Unit.
    /// </summary>
	public UIButton btClick;

    #endregion

    #region Events
    /// <summary>
    /// Handler for when the object is done. Hook up to this to do whatever you need!
    /// </summary>
    public event DoneEvent OnDone;
    /// <summary>
    /// Handler for when the object is done. Hook up to this to do whatever you need!
    /// </summary>
    public delegate void DoneEvent(UnitProgressItem sender);
    #endregion

    /// <summary>
    /// The data belonging to this Progress bar.
    /// </summary>
    SingleUnit data;

    /// <summary>
    /// The Tooltip of this object - Contains the information that is always there. This is used for localization.
    /// </summary>
    string baseTooltip;

	/// <summary>
	/// NGUI sends OnLocalize when the language changes, so the cached tooltip text is rebuilt in
	/// the new language.
	/// </summary>
	void OnLocalize()
	{
		UpdateBaseTooltip();
	}

    /// <summary>
    /// Sets up this instance with the specified Unit data element.
    /// </summary>
    /// <param name="su">The single unit data element to bind this object to.</param>
    public void SetUnit(SingleUnit su)
    {
        //Assign data
        data = su;

        //Update Sprites
        ResourceValue rv = data.MainProductionValue;
        // A unit with no main production value shows the generic cogwheel instead of a resource
        // icon.
        if (rv == null)
            spMainResource.spriteName = "bigcogwheel";
        else
            spMainResource.spriteName = "res_" + rv.type;

        //Build Tooltip
        UpdateBaseTooltip();

        //Update Values and display
        UpdateProgress();
        
		// Set rather than Add replaces any earlier handler, so calling SetUnit again does not
		// stack click handlers.
		if (btClick != null)
			EventDelegate.Set(btClick.onClick, HandleClick);
    }

	/// <summary>
	/// Handles a click, usually showing unit details
	/// </summary>
	void HandleClick()
	{
		// Units that are being removed open no detail window.
		if(data.InoperationalState.Action != "removal")
			WindowMCP.inst.unitOverview.ShowUnit(data);
	}

    /// <summary>
    /// Updates the Tooltip with what was produced.
    /// </summary>
    void UpdateBaseTooltip()
    {
        // The base tooltip holds only the static part; UpdateProgress appends the changing time
        // line to it on every call.
        baseTooltip = "[b]" + data.Caption + "[/b]";
        foreach (ResourceValue rv in data.ProductionValues)
        {
            baseTooltip += "\n" + Loca.Get("res_" + rv.type) + ": " + rv.val.nf("N0");
        }
    }

    /// <summary>
    /// Updates the progress keeping track of the time left for all modules. The caller is responsible for listening to
    /// the OnDone Event and cleaning up. Alternatively the second parameter allows to forcibly destroy the object
    /// when one wishes so.
    /// </summary>
    /// <returns><c>true</c>, if progress was updated (and we are now no longer operational), <c>false</c> if we are still busy.</returns>
    /// <param name="destroy">If set to <c>true</c> we should immediately destroy our object and hence stop monitoring it,
    /// even if we are not yet done.</param>
    public bool UpdateProgress(bool destroy = false)
    {
        // Once the unit is operational, or destruction is forced, OnDone is raised before the
        // object is destroyed, so listeners still get a live sender.
        if (data.IsOperational || destroy)
        {
            //Raise Event
            if (OnDone != null)
                OnDone(this);

            //Cleanup and exit
            Destroy(gameObject, 0.01f); //Allow for enough time to terminate. 
            // Returning true tells the caller the item is finished and should be dropped from its
            // own tracking.
            return true;
        }
        else
        {
            //Progress
            UnitState sm = data.InoperationalState;

            //Look for duration

            if (sm.OriginalTimespan > 0)
            {
                // Remaining time is measured against game time, not wall-clock time, so pausing
                // the game also stops the bar.
                TimeSpan times = sm.Timeout.Subtract(TimeController.inst.CurrentTime); //Find the remaining timespan
                // Example: a 10-day job with 2.5 days left gives 1 - 2.5/10 = 0.75. If the timeout
                // has passed, daysleft goes negative and the value goes above 1.
                float daysleft = (float)times.TotalDays; //Convert to float

                //Update Progress
                pbProgress.value = (1 - (daysleft / sm.OriginalTimespan));

                //Update Tooltip
                lbTooltip.text = string.Format("{0}\n{1}: {2}", baseTooltip, Loca.Get("inop_" + sm.Caption), Loca.GetTimespan(times));
            }
            else
            {
                // With no known original duration there is nothing to divide by, so the bar stays
                // empty and the raw state caption is shown.
                pbProgress.value = 0f;
                lbTooltip.text = string.Format("{0}\n{1}", baseTooltip, sm.Caption);
            }
        }
        return false;
    }
}
