/*
 * Shows one company's trade accounts for a selected year, either as ledger rows or as a graph.
 * TradeAccountCurves groups the company's reports by month, adds up income, expense and result for
 * each month, and plots them on two graphs that share the same axis range. TradeAccounts fills the
 * year selector, accepts only years that have reports, and passes the year to the curve through
 * its Year property, whose setter rebuilds the graph data. The graph view is offered only when a
 * year has at least two monthly reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Report;
using IndustryModel.Tool;

/// <summary>
/// Trade accounts curves.
/// </summary>
public class TradeAccountCurves: MonoBehaviour {
    public int Year {
        get { return year; }
        // The setter does not just store the value: it regroups the reports and redraws the graph.
        set { SetYear(value); }
    }
    
    protected IndustryModel.Data.Company cc;
    
    public int width;
    public int height;
    
    public WMG_Axis_Graph graph;
    public WMG_Axis_Graph graph2;
    
    public GameObject display;
    public GameObject nodata;
    
    public PriceCurvePos[] datapoints;
    
    Dictionary<int, FinancialReport> data;
    
    List<float[]> values;
    
    public WMG_Series incomeData;
    public WMG_Series expenseData;
    public WMG_Series resultData;
    
    public Color incomeColor = Color.blue;
    public Color expenseColor = Color.red;
    public Color resultColor = Color.green;
    
    int year;
    
    List<string> monthNames;

    public virtual void SetCompany(Company newcomp) {
        // Reports are read only when Year is set, so the company must be assigned first.
        cc = newcomp;
    }
    
    void SetYear(int which) {
        year = which;
        // Collect the reports of that year by month
        data = new Dictionary<int,FinancialReport>(12);
        // Keys the reports by month, 1 to 12; a later report for the same month replaces an
        // earlier one.
        foreach(var r in cc.reports) {
            if(r.date.Year != year)
                continue;
            
            data[r.date.Month] = r;
        }
        // if we don't have enough data, bail
        if(data.Count<2)
            data = null;
        UpdateData();
    }
    
    private void OnLocalize() {
        incomeData.seriesName = Loca.Get("rg_overallIncome");
        expenseData.seriesName = Loca.Get("rg_overallExpense");
        resultData.seriesName = Loca.Get("rg_result");
        
        monthNames = new List<string>();
        // The month names come from the localisation culture, so the labels follow the game
        // language.
        monthNames.AddRange(Loca.GetCulture().DateTimeFormat.AbbreviatedMonthNames);
        // copy a new list, such that it will update
        graph.xAxisLabels = monthNames;
    }
    
    /// <summary>
    /// Handler function for tooltip texts
    /// </summary>
    /// <param name="seriesName">name of the data series</param>
    /// <param name="ndata">current point value</param>
    /// <returns>tooltip string</returns>
    private string GetTooltipText(string seriesName, Vector2 ndata) {
        // ndata.x is month - 1
        string month = Loca.GetCulture().DateTimeFormat.GetMonthName(Mathf.RoundToInt(ndata.x)+1);
        return string.Format("{0} {1}: {2}",seriesName,month, GlobalTools.nf(ndata.y));
    }
    
    /// <summary>
    /// Updates the chart data.
    /// </summary>
    public void UpdateData() {
        try {
        if(data==null) {
            display.SetActive(false);
            nodata.SetActive(true);
            return;
        }
        display.SetActive(true);
        nodata.SetActive(false);
        
        values = new List<float[]>();
        
        // minval starts at 0 and maxval at float.MinValue. The y-range therefore always includes
        // zero, even when every value is positive.
        float minval = 0;
        float maxval = float.MinValue;
        int lastentry = 0;
        // calc timeframe
        for(int i=1; i<=12; i++) {
            if(data.ContainsKey(i)) {
                // For each present month, stores income, expense and income minus expense, in that
                // order, and widens the min/max range with all three.
                float monthIncome = data[i].GetGroupSum(FinancialReport.ALLINCOME);
                float monthExpense = data[i].GetGroupSum(FinancialReport.ALLEXPENSE);
                values.Add(new float[]{monthIncome, monthExpense, monthIncome - monthExpense});
                foreach(var f in values[i-1]) {
                    if(f>maxval) {
                        maxval = f;
                    }
                    if(f<minval) {
                        minval = f;
                    }
                }
                lastentry = i;
            } else {
                values.Add(new float[3]);
            }
        }
        
        // max val for both is max of all enclusively
        var spacey = (maxval - minval) / height;
        
        // Both graphs get the same x range, 0 to 11, and the same y range, so their series line
        // up.
        graph.xAxisMinValue = 0;
        graph.xAxisMaxValue = 11;
        graph.yAxisMinValue = minval;
        graph.yAxisMaxValue = maxval;
        
        graph2.xAxisMinValue = 0;
        graph2.xAxisMaxValue = 11;
        graph2.yAxisMinValue = minval;
        graph2.yAxisMaxValue = maxval;
        
        // visualize the income
        var income = new List<Vector2>(lastentry);
        var expense = new List<Vector2>(lastentry);
        var result = new List<Vector2>(lastentry);
        // Plots all twelve months, including months with no data as zero points.
        for(int i=0; i<values.Count; i++) {
            var v = values[i];
            // Points use x = month - 1, 0..11, as the axes do.
            income.Add(new Vector2(i, v[0]));
            expense.Add(new Vector2(i, v[1]));
            result.Add(new Vector2(i, v[2]));
        }

        // assign data
        incomeData.pointValues = income;
        expenseData.pointValues = expense;
        resultData.pointValues = result;

        // update the axis
        if(gameObject.activeSelf) {
            // Hack, positioning is fixed with a frame lag.
            StartCoroutine(SetDelayed(graph.xAxis.transform, new Vector3(0, Mathf.Abs(minval/spacey), 0)));
            StartCoroutine(SetDelayed(graph.xAxisTicks.transform, new Vector3(0, Mathf.Abs(minval/spacey), 0)));
        } else {
            // set delayed
            SaveDelayed(new Vector3(0, Mathf.Abs(minval/spacey), 0));
        }
        } catch(Exception e) {
            // Any exception while building the data is logged and the graph is left as it was.
            Debug.LogError("TradeAccountCurves: Failed to UpdateData");
            Debug.LogException(e);
        }
    }
    
    IEnumerator SetDelayed(Transform t, Vector3 v) {
        // Waits two end-of-frame points before moving the transform.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        t.localPosition = v;
    }
    
    Vector3 savedpos;
    
    /// <summary>
    /// A zero vector means nothing is pending, so a zero offset is never deferred.
    /// </summary>
    void SaveDelayed(Vector3 p) {
        savedpos = p;
    }
    
    void Start()
    {
        OnLocalize();
    }

    void OnEnable()
    {
        // Applies an offset that was computed while the object was inactive, then clears it so it
        // is applied only once.
        if(savedpos != Vector3.zero) {
            StartCoroutine(SetDelayed(graph.xAxis.transform, savedpos));
            StartCoroutine(SetDelayed(graph.xAxisTicks.transform, savedpos));
            savedpos = Vector3.zero;
        }
        // The tooltip handlers are reassigned every time the object is enabled.
        graph.theTooltip.getTooltipText = GetTooltipText;
        graph2.theTooltip.getTooltipText = GetTooltipText;
    }
}

/// <summary>
/// Handles accounting in the trade window (ledger)
/// </summary>
public class TradeAccounts: CompanyWindow {
    public UIScrollView scrollView;
    public Translate lblCaption;
    public UIMultiSwitch msDate;
    
    public UIMultiSwitch msView;
    
    public TradeAccountCurves curve;
    public GameObject detail;
    
    public GameObject tabNavi;
    
    bool showGraph;
    
    UICenterOn centeron;
    
    /// <summary>
    /// Gets or sets the show year.
    /// </summary>
    /// <value>The year.</value>
    public int Year {
        get { return showyear; }
        // Setting Year with a year that has no report changes nothing but the view switch's
        // enabled state.
        private set { UpdateAccountingYear(value); }
    }
    int showyear;
    
    AccountsEntry[] ae;
    
    DateTime lastShow;
    
    protected override void Start () {
        base.Start();

        centeron = scrollView.GetComponent<UICenterOn>();

        // event handling
        EventDelegate.Add(msDate.onChange, ModifyAccountingYear);
        EventDelegate.Add(msView.onChange, SwitchView);
    }
    
    private void SwitchView() {
        // View value 1 shows the graph; any other value shows the ledger rows.
        showGraph = msView.Value==1;
        DisplayView();
    }
    
    private void DisplayView() {
        curve.gameObject.SetActive(showGraph);
        detail.gameObject.SetActive(!showGraph);
    }
    
    private void ModifyAccountingYear() {
        int v;
        // Year strings that fail to parse are ignored.
        if(Int32.TryParse(msDate.ValueString, out v)) {
            Year = v;
        }
    }
    
    /// <summary>
    /// Updates the accounting year.
    /// </summary>
    private void UpdateAccountingYear(int val) {
        try {
            // A year is accepted only when the company has a report for it. The caption, the
            // curve, the ledger and the selector then follow it.
            if(cc.HasReportForYear(val)) {
                showyear = val;
                lblCaption.UpdateParams(new string[]{showyear.ToString()});
                curve.Year = showyear;
                // Can't see graph? Display accounts instead.
                if(showGraph && cc.HasReportsForYear(val)<2) {
                    msView.Value = 0;
                }
                UpdateScreen();
                // Fix invalid entries
                msDate.ValueString = showyear.ToString();
            }
            // Evaluated even for a rejected year, using the year still shown.
            msView.IsEnabled = cc.HasReportsForYear(Year)>=2;
        } catch(Exception e) {
            Debug.LogError("UpdateAccountingYear: Error Setting year to "+val);
            Debug.LogException(e);
        }
    }
    
    public override void SetCompany(Company newcomp) {
        base.SetCompany(newcomp);
        
        // find all rows
        ae = win.GetComponentsInChildren<AccountsEntry>(true);
        foreach(AccountsEntry a in ae) {
            a.Window = this;
            a.SetCompany(cc);
        }
        
        curve.SetCompany(cc);
    }
    
    private void UpdateScreen() {
        // The game time of this refresh; UpdateData compares it with the current day.
        lastShow = TimeController.inst.CurrentTime;
        
        // update regular items
        foreach(AccountsEntry a in ae) {
            a.UpdateAccount();
        }
        // If neighbouring years with reports are missing from the selection, refill it
        if((cc.HasReportForYear(Year-1) && !KGFUtility.ContainsItem(msDate.elements, (Year-1).ToString())) || 
            (cc.HasReportForYear(Year+1) && !KGFUtility.ContainsItem(msDate.elements, (Year+1).ToString()))){
            // update date quick selection
            FillDateSelection(true);
        }
        
        msView.IsEnabled = cc.HasReportsForYear(Year)>=2;
        curve.UpdateData();
    }
    
    /// <summary>
    /// Fills the date selection with the current year and the preceding years with reports, up to 50 elements.
    /// </summary>
    private void FillDateSelection(bool reselectyear) {
        var ct = TimeController.inst.CurrentTime;
        var years = new List<string>();
        years.Add(ct.Year.ToString());
        // Counts back from the year before the current one and stops at the first year without a
        // report or at 50 entries. With reports for the two previous years but not the third, the
        // list becomes two years ago, last year, this year after the Reverse.
        for(int y=ct.Year-1; cc.HasReportForYear(y) && years.Count<50; y--) {
            years.Add(y.ToString());
        }
        years.Reverse();
        msDate.elements = years.ToArray();
        // Passing false leaves the selected year alone, as Show does before it sets Year.
        if(reselectyear) {
            msDate.ValueString = Year.ToString();
        }
    }

    public override void Show()
    {
        base.Show();
        var ct = TimeController.inst.CurrentTime;
        
        FillDateSelection(false);
        
        // if it's the 1st and we have a last year report, do that directly
        if(ct.Month==1 && ct.Day==1 && cc.HasReportForYear(ct.Year-1)) {
            Year = ct.Year-1;
        } else {
            Year = ct.Year;
        }
        
        // Applies the graph or ledger choice after Year may have reset the view switch.
        DisplayView();
        
        // The tab navigation is hidden once the game is over.
        tabNavi.SetActive(!GameOverControl.inst.gameover);
    }
    
    public void UpdateScroll(Transform t)
    {
        scrollView.UpdatePosition();
        // Centers on the given row only while a controller is active, the list can scroll and a
        // UICenterOn was found in Start.
        if (InputControl.ControllerActive && scrollView.shouldMoveVertically && centeron != null) {
            centeron.CenterOnAdv(t);
        }
        
        // When all the content fits, the scroll view is reset so it does not stay offset.
        if (!scrollView.shouldMoveVertically) {
            scrollView.ResetPosition();
        }
    }
    
    protected override void UpdateData()
    {
        base.UpdateData();
        
        if(IsVisible) {
            // only update accounts if we see a change (day at least)
            if(TimeController.inst.CurrentTime.DayOfWeek!=lastShow.DayOfWeek) {
                UpdateScreen();
            }
        }
    }
}
