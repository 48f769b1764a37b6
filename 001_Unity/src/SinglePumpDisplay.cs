/*
 * Shows one pump slot in one of three states: an active pump, a free slot that can take one, or an
 * unavailable slot, by toggling three child objects and tinting the caption. Setting cpump selects
 * the active state; setting pumpAvailable clears the pump and selects one of the other two.
 * SetLoad and OnTooltip read the current pump and do nothing without one. Both buttons open the
 * unit trader window with the same filters.
 */
using IndustryModel;
using IndustryModel.Tool;
using IndustryModel.Unit;
using UnityEngine;
using Unit = IndustryModel.Unit;

public class SinglePumpDisplay : MonoBehaviour {
    public GameObject goActive;
    public GameObject goUnavail;
    public GameObject goAvail;

    public UILabel lblInactive;
    public UIButton btBuyPump;

    public Translate lblCaption;
    public UILabel lblPumpName;
    public UILabel lblStates;

    public UIButton btReplace;
    public UILabel lblCapacity;
    public UIColorProgressBar spLoad;

    public Color unavail;
    public Color avail;

    private int pnum; // Pump number
    private Unit.SingleUnit pump;
    public Unit.SingleUnit cpump {
        get { return pump; } set { SetPump(value); }
    }

    public bool pumpAvailable { set { SetPumpAvailable(value); } }

    /// <summary>
    /// The caption shows pnum + 1, so pump 0 is displayed as 1.
    /// </summary>
    public int pumpNumber { set { pnum = value; lblCaption.UpdateSingleParam(0, (pnum+1).ToString()); } }
    
    private void SetPumpAvailable(bool val) {
        pump = null;
        goActive.SetActive(false);
        if (val == false) {
            ((lblCaption.target as UILabel) as UIWidget).color = unavail;
            goUnavail.SetActive(true);
            goAvail.SetActive(false);
        } else {
            ((lblCaption.target as UILabel) as UIWidget).color = avail;
            goUnavail.SetActive(false);
            goAvail.SetActive(true);
        }
    }
    /// <summary>
    /// su must be non-null, since its Caption is read at once.
    /// </summary>
    private void SetPump(Unit.SingleUnit su) {
        pump = su;
        goActive.SetActive(true);
        ((lblCaption.target as UILabel) as UIWidget).color = avail;
        goUnavail.SetActive(false);
        goAvail.SetActive(false);
        lblPumpName.text = pump.Caption;
        lblStates.text = string.Empty;
    }

    public void OnTooltip() {
        if(TooltipForward.over == false) {
            UICraftyTooltip.HideTooltip();
        } else if (pump != null) {
            if (pump.IsOperational == false) {
                UICraftyTooltip.ShowSimpleText(Loca.Get("inop_" + pump.InoperationalState.Caption + "_remark"));
            }
        }
    }

    public void SetLoad(float perc) {
        if (pump == null) return;
        // An inoperative pump shows an empty bar and zero used capacity. Example: a capacity of
        // 500 with perc 0.4 shows 200 of 500.
        if (pump.IsOperational == false) perc = 0;
        spLoad.Value = perc;
        // The first production value is taken as the pump's capacity.
        float capval = pump.ProductionValues[0].val;
        lblCapacity.text = Loca.Get("window_prod_pumpcapacity",
            GlobalTools.nf((double)(capval*perc), "N0"), GlobalTools.nf((double)capval, "N0") );
    }

    void Start() {
        EventDelegate.Add(btBuyPump.onClick, new EventDelegate.Callback(HandleBuyPump));
        EventDelegate.Add(btReplace.onClick, new EventDelegate.Callback(HandleBuyPump));
    }
    void HandleBuyPump() {
        var ubuy = WindowMCP.inst.ShowWindow("buyunits") as UnitTrader;
        ubuy.SetFilters(0, 2);
    }
}
