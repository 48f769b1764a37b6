/*
 * Shows one unit offered for sale with its price, upkeep, condition and delivery time, and tints
 * the row by whether the unit is new. The delivery bar is the delay divided by MaxDurationDays,
 * and setting that property rescales the bar of a row that is already filled.
 */
using UnityEngine;
using IndustryModel;
using IndustryModel.Tool;

public class UnitTraderListEntry : UnitListEntry {

    public Translate lblStateCaption;
    public UILabel lblUpkeep;

    private float maxdur;

    public float MaxDurationDays
    {
        get { return maxdur; }
        set { SetMaxDuration(value); }
    }

    public override void UpdateBG(bool force = false)
    {
        // State 1 counts as new; any other state shows the used caption and the inoperational
        // tint. Rows pick their tint by altpos modulo the tint count, so with two tints the rows
        // alternate.
        if (su.state == 1)
        {
            if (lblStateCaption != null)
                lblStateCaption.LangKey = "statecap_new";
            if (bg != null && bg.Length > 0)
            {
                foreach (UISprite b in bg)
                b.color = normalBgTint[altpos % normalBgTint.Length];
            }
        }
        else
        {
            if (lblStateCaption != null)
                lblStateCaption.LangKey = "statecap_used";
            if (bg != null && bg.Length > 0)
            {
                foreach (UISprite b in bg)
                    b.color = inopBgTint[altpos  % inopBgTint.Length];
            }
        }
        
    }

    public override void SetUnit(IndustryModel.Unit.SingleUnit which, IndustryModel.Data.Company comp)
    {
		su = which;
        cc = comp;

        //Caption
        ShowBaseData();

        //Upkeep
        Upkeep = su.TotalCost(cc.AverageEffectiveSalary);

        //Update Cost
		Cost = su.EffectivePrice(cc);
        lblCost.text = Cost.nf("N0");

        //Bg tint
        UpdateBG();

        //Life
        State = su.state;
        if (lblState != null)
        {
            // Condition is shown as a percentage, so 0.8 displays as 80.
            lblState.text = (State * 100).nf("N0");
            pbState.Value = State;
        }

        //Delivery
        Delay = su.EffectiveDeliveryTime(cc);
        lblDuration.text = Loca.GetTimespan((double)Delay);
        if (MaxDurationDays > 0)
        {
            // For example, a delay of 5 with a maximum of 20 fills the bar to 0.25. Without a
            // positive maximum the bar stays empty.
            pbDuration.value = Delay / MaxDurationDays;
        }
        else
            pbDuration.value = 0;

		lblUpkeep.text = Upkeep.nf("N0");
    }

    void SetMaxDuration(float val)
    {
        //Set value
        maxdur = val;
        if (maxdur > 0)
            pbDuration.value = Delay / maxdur;
        else
            pbDuration.value = 0;
    }

    /// <summary>
    /// Empty override, so calls to ShowVolatileData on this row do nothing.
    /// </summary>
    protected override void ShowVolatileData()
    {        
    }
}
