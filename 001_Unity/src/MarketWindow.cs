/*
 * Market panel for a company's commodity. It shows the current price, a price-history curve with
 * month labels, a trend text chosen by volatility, the stored amount and the sale limit, and it
 * sells the entered amount to the market. A mini panel slides in and out and can stay open after
 * the main window hides, and the market handler then stays attached so the mini price keeps
 * updating. The company and, through SetMarket, the market must be set before Show, because the
 * update methods use both.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Tool;

public class MarketWindow : CompanyWindow {
    private Market m;

    public WMG_Axis_Graph LineDraw;
    public WMG_Series PriceData;
    public Vector2 CurveSize;
    [Header("MainWindow")]
    public UILabel lblPrice;
    public UILabel[] priceCurvePos;
    public UILabel lblStorage;
    public Translate logCapacity;
    public Translate headline;
    public NumberInput sellAmount;
    public UIButton btExecute;
    public UIButton btMax;
    public UIButton btMinimarket;
    /// <summary>
    /// Target state of the mini panel, set when its slide starts rather than when it ends.
    /// </summary>
    private bool IsMiniVisible;
    public UILabel lblTrend;
    public TrendSetting[] trends;

    [System.Serializable]
    public struct TrendSetting {
        public string LangKey;
        public float TrendAtOrBelow;
    }

    [Header("Mini Window")]
    public GameObject miniBackground;
    public UILabel miniPrice;
    public NumberInput miniSellamount;
    public UIButton miniMax;
    public UIButton miniExecute;
    public UIButton miniClose;

    public int drawEvery = 1;

    protected override void Start() {
        base.Start();
        EventDelegate.Add(btExecute.onClick, ExecuteSell);
        EventDelegate.Add(miniExecute.onClick, ExecuteMiniSell);
        EventDelegate.Add(sellAmount.inpMain.onSubmit, ExecuteSell);
        EventDelegate.Add(miniSellamount.inpMain.onSubmit, ExecuteMiniSell);        
        EventDelegate.Add(btMax.onClick, ModifyMax);
        EventDelegate.Add(miniMax.onClick, ModifyMiniMax);
        EventDelegate.Set(miniClose.onClick, ToggleMinimarket);
        EventDelegate.Set(btMinimarket.onClick, ToggleMinimarket);

        sellAmount.OnValueChange += HandleOnValueChange;
        miniSellamount.OnValueChange += HandleOnValueChange;

        LineDraw.theTooltip.getTooltipText = new WMG_Graph_Tooltip.GetTooltipText(tooltipText);
        CurveSize = new Vector2(LineDraw.xAxisLength, LineDraw.yAxisLength);
    }

    private void HandleOnValueChange()
    {
        btExecute.isEnabled = sellAmount.value > 0;
        miniExecute.isEnabled = miniSellamount.value > 0;
    }

    private void ToggleMinimarket()
    {
        // The panel's y position sets the direction. At -170 the panel is activated and slid up to
        // -45; otherwise it slides back to -170. OnMiniFinished then sets the final active state.
        if (miniBackground.transform.localPosition.y == -170) {
            miniBackground.SetActive(true);
            TweenPosition tp = TweenPosition.Begin(miniBackground, 0.25f, new Vector3(10, -45));
            tp.SetOnFinished(OnMiniFinished);
            IsMiniVisible = true;
        } else {
            TweenPosition tp = TweenPosition.Begin(miniBackground, 0.25f, new Vector3(10, -170));
            tp.SetOnFinished(OnMiniFinished);
            IsMiniVisible = false;
            // Closing the mini panel while the main window is hidden completes the Hide that was
            // put off.
            if (!IsVisible) Hide();
        }
    }

    private void OnMiniFinished()
    {
        miniBackground.SetActive(IsMiniVisible);
    }

    private void ModifyMax() {
        sellAmount.value = sellAmount.MaxValue;
    }

    private void ModifyMiniMax()
    {
        miniSellamount.value = miniSellamount.MaxValue;
    }

    private void OnLocalize()
    {
        if (cc != null)
        {
            UpdateTrendText();
            headline.UpdateSingleParam(0, cc.Comm.Caption);
        }
    }

    public void SetMarket(Market which) {
        m = which;

        UpdateMarketInfo();
    }
        
    public override void Show() {
        // A Hide with the mini panel open kept both handlers; they are dropped here so each is
        // added once.
        if (!IsVisible && cc != null) cc.OnDataUpdate -= UpdateData;
        base.Show();
        this.UpdateData();

        if (m != null) {
            // Removing before adding keeps the market handler attached once, even if it is still
            // attached from before.
            m.OnMarketUpdate -= UpdateMarketInfo;
            m.OnMarketUpdate += UpdateMarketInfo;
            // The sell amount starts at half the stored amount, rounded down, so 7 units give 3.
            sellAmount.value = Mathf.FloorToInt((float)cc.CommodityStorage / 2f);
            UpdateMarketInfo();
        }
    }

    public override void Hide() {
        // With the mini panel open, the window only reports itself hidden and deactivates,
        // skipping base Hide. That keeps the handlers feeding the mini panel.
        if (!IsMiniVisible) base.Hide();
        else {
            ReportWindowHidden();
            win.SetActive(false);
        }
        if (m != null && !IsMiniVisible) m.OnMarketUpdate -= UpdateMarketInfo;
    }

    /// <summary>
    /// Maps a point's x index back to a date: the newest point is LastUpdate, and each step back is
    /// one day earlier. With 30 history entries, x = 27 gives LastUpdate minus 2 days.
    /// </summary>
    private string tooltipText(string sname, Vector2 data) {
        DateTime d = m.LastUpdate;
        TimeSpan ts = new TimeSpan(Mathf.RoundToInt(m.history.Count - 1 - data.x), 0, 0, 0);
        d = d.Subtract(ts);
        string pstr = string.Format("{0}: {1:F2}", d.ToShortDateString(), data.y);
        return pstr;
    }

    private void DrawCurve() {
        float min = m.history[0];
        float max = m.history[0];

        for (int i = 1; i < m.history.Count; i++) {
            if (m.history[i] < min)
                min = m.history[i];
            if (m.history[i] > max)
                max = m.history[i];
        }

        // Width of one history entry on the curve: a 300-wide curve with 30 entries gives 10.
        float ampx = CurveSize.x / m.history.Count;
        int pcCount = 0;

        DateTime d = m.LastUpdate;
        List<Vector2> points = new List<Vector2>(m.history.Count);

        if (drawEvery <= 0) drawEvery = 1;

        // Walks from the newest entry backwards, taking every drawEvery-th one, while d goes back
        // the same number of days, so d stays the date of entry i.
        for (int i = m.history.Count - 1; i >= 0; i -= drawEvery) {	
			points.Add(new Vector2(i, m.history[i]));	
			
            if (pcCount < priceCurvePos.Length) {
                // A month label is placed when d is within three days after the start of a month.
                // Its x moves back by Day - 1 entries to the 1st: with ampx 10, i = 20 on the 2nd
                // gives 10 * 19 = 190.
                if (d.Month != d.AddDays(-3).Month) {
                    priceCurvePos[pcCount].text =
                        d.ToString("MMM", Loca.GetCulture(string.Empty)).ToUpper();
                    Vector3 p = priceCurvePos[pcCount].transform.localPosition;
                    p.x = ampx * (i - (d.Day - 1)); //hack..      
                    priceCurvePos[pcCount].transform.localPosition = p;
                    priceCurvePos[pcCount].gameObject.SetActive(true);
                    pcCount++;
                }
            }

            d = d.AddDays(-drawEvery);
        }

        // Points were collected newest first and are reversed into ascending x order for the
        // graph.
        points.Reverse();

        PriceData.pointValues = points;

        while (pcCount < priceCurvePos.Length) priceCurvePos[pcCount++].gameObject.SetActive(false);
    }

    private void UpdateTrendText() {
        for (int i = 0; i < trends.Length; i++) {
            // The first trend whose threshold is at or above the volatility wins. With thresholds
            // 0.1, 0.5 and 1, a volatility of 0.3 picks the second.
            if (m.Volatility <= trends[i].TrendAtOrBelow)
            {
                lblTrend.text = Loca.Get(trends[i].LangKey, m.Commodity.Caption);
                break;
            }
        }
    }

    private void UpdateMarketInfo() {
        if (IsVisible) {
            this.DrawCurve();
            UpdateTrendText();
            // A zero market-sale limit switches to a separate text key. Both keys get the log
            // capacity as parameter 0 and, from UpdateData, the unit as parameter 1.
            if (cc.MaximumMarketSale == 0) {
                logCapacity.LangKey = "market_logavail_0";
            }
            else
            {
                logCapacity.LangKey = "market_logavail";
            }
        }

        // Price and log capacity refresh even while the window is hidden, which keeps the mini
        // panel's price current.
        string price =m.CurrentPrice.nf("N2");
        lblPrice.text = price;
        miniPrice.text = price;

        logCapacity.UpdateSingleParam(0, cc.MaximumLogCapacity.nf("N0"));
    }

    private void UpdateStorageDisplay() {
        lblStorage.text = Loca.Get("caption_marketstorage", cc.CommodityStorage.nf("N0"), cc.Comm.UnitShort).ToUpper();
        
        // The sellable maximum is the company's sale limit capped by current demand, both rounded
        // down. A limit of 120.7 and demand of 85.2 give 85, and the fourth step size becomes 8
        // through integer division.
        int max = Mathf.FloorToInt(cc.MaximumMarketSale);
        if (m != null) {
            max = Mathf.Min(max, Mathf.FloorToInt(m.CurrentDemand));
        }
        sellAmount.SetMaxValue(max);
        miniSellamount.SetMaxValue(max);
        btMax.isEnabled = max > 0;
        miniMax.isEnabled = max > 0;
        sellAmount.StepSizes[3] = max / 10;
        miniSellamount.StepSizes[3] = max / 10;
    }        

    protected override void UpdateData() {
        base.UpdateData();
        UpdateStorageDisplay();
        logCapacity.UpdateSingleParam(1, cc.Comm.Unit);
    }

    public override void SetCompany(IndustryModel.Data.Company newcomp) {
        base.SetCompany(newcomp);
        headline.UpdateSingleParam(0, newcomp.Comm.Caption);
    }

    private void ExecuteSell() {
        sellAmount.InputDeselect();
        cc.SellCommodity(sellAmount.value, m);
        sellAmount.value = 0;
    }

    private void ExecuteMiniSell()
    {
        miniSellamount.InputDeselect();
        cc.SellCommodity(miniSellamount.value, m);
        miniSellamount.value = 0;
    }

    public override void OnControllerUpdate()
    {
        base.OnControllerUpdate();
        // The mini panel toggle is hidden while a controller is active.
        btMinimarket.gameObject.SetActive(!InputControl.ControllerActive);
    }
}
