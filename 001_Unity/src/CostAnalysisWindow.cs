/*
 * Shows a company's total cost, total production and cost per unit for a year or for one month.
 * msType picks the mode, where 0 is yearly, and msDate picks the period. A mode change refills
 * msDate with the years or months that have reports. A date change sets ctime. Both then reload
 * the report, the captions and the data. Show resets ctime to the current time and listens for day
 * changes while visible. Every entry gets this window as a back reference and refreshes its
 * account on each UpdateData.
 */
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Report;
using IndustryModel.Tool;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CostAnalysisWindow : CompanyWindow
{
    public Translate lblHeadline;

    public UIMultiSwitch msDate;

    public UIMultiSwitch msType;

    public UILabel lblCost;

    public Translate lblProduction;

    public UILabel lblCostPerUnit;

    public CostAnalysisEntry[] entries;

    public UIScrollView scrollView;

    private UICenterOn centeron;

    public Translate[] paramCommodityUnit;

    private DateTime ctime;

    public int Year => ctime.Year;

    public int Month => ctime.Month;

    public bool ModeYearly { get; private set; }

    public float TotalCost { get; private set; }

    public float TotalProduction { get; private set; }

    public FinancialReport Report { get; private set; }

    protected override void Start()
    {
        // Each entry gets this window as a back reference. Its collider hover is wired so that a
        // controller can centre the hovered entry.
        base.Start();
        CostAnalysisEntry[] array = entries;
        foreach (CostAnalysisEntry costAnalysisEntry in array)
        {
            costAnalysisEntry.Window = this;
            BoxCollider componentInChildren = costAnalysisEntry.GetComponentInChildren<BoxCollider>();
            if (componentInChildren != null)
            {
                UIEventListener.Get(componentInChildren.gameObject).onHover = HandleEntryHover;
            }
        }
        centeron = scrollView.GetComponent<UICenterOn>();
        EventDelegate.Add(msType.onChange, switchMode);
        EventDelegate.Add(msDate.onChange, switchDate);
    }

    private void HandleEntryHover(GameObject go, bool state)
    {
        if (state && InputControl.ControllerActive && centeron != null)
        {
            centeron.CenterOnAdv(go.transform);
        }
    }

    /// <summary>
    /// Monthly mode needs a report for the selected month and otherwise falls back to the current
    /// month. If that month has no report either, the mode goes back to yearly and returns without
    /// refreshing anything. Yearly mode also falls back to the current year, but only logs when
    /// that year has no report and still fills the list.
    /// </summary>
    private void switchMode()
    {
        ModeYearly = msType.Value == 0;
        if (!ModeYearly)
        {
            if (!cc.HasReportForYearMonth(ctime.Year, ctime.Month))
            {
                ctime = TimeController.inst.TimeCont.CurrentTime;
                if (!cc.HasReportForYearMonth(ctime.Year, ctime.Month))
                {
                    ModeYearly = true;
                    return;
                }
            }
            FillDateSelectionMonth(reselectcurrent: true);
        }
        else
        {
            if (!cc.HasReportForYear(ctime.Year))
            {
                ctime = TimeController.inst.TimeCont.CurrentTime;
                if (!cc.HasReportForYear(ctime.Year))
                {
                    Debug.LogError("CostAnalysis switchMode: No current Report for Year " + ctime.Year + " found!!");
                }
            }
            FillDateSelectionYear(reselectcurrent: true);
        }
        UpdateReport();
        UpdateCaptions();
        UpdateData();
    }

    /// <summary>
    /// Report is loaded only in monthly mode; yearly totals come straight from GetYearlySum, so
    /// Report may still hold an older month while in yearly mode.
    /// </summary>
    private void UpdateReport()
    {
        if (!ModeYearly)
        {
            Report = cc.GetMonthlyReport(ctime.Year, ctime.Month);
        }
    }

    private void switchDate()
    {
        // Yearly mode parses the year from the selected label, and ctime stays as it is if parsing
        // fails. Monthly mode indexes the DateTime list that FillDateSelectionMonth stores next to
        // the labels.
        if (ModeYearly)
        {
            int result = -1;
            if (int.TryParse(msDate.ValueString, out result))
            {
                ctime = new DateTime(result, 1, 1);
            }
        }
        else if (msDate.elementsData is List<DateTime>)
        {
            ctime = (msDate.elementsData as List<DateTime>)[msDate.Value];
        }
        UpdateReport();
        UpdateCaptions();
        UpdateData();
    }

    public override void SetCompany(Company newcomp)
    {
        // A new company always starts in yearly mode, with the year of ctime selected.
        ModeYearly = true;
        CostAnalysisEntry[] array = entries;
        foreach (CostAnalysisEntry costAnalysisEntry in array)
        {
            costAnalysisEntry.SetCompany(newcomp);
        }
        base.SetCompany(newcomp);
        FillDateSelectionYear(reselectcurrent: true);
    }

    protected override void UpdateData()
    {
        base.UpdateData();
        // Nothing is computed while the window is hidden.
        if (!IsVisible)
        {
            return;
        }
        if (ModeYearly)
        {
            TotalCost = cc.GetYearlySum(ReportGroup.overallUsual, Year);
            TotalProduction = cc.GetYearlySum(ReportGroup.commodityProduction, Year);
        }
        else
        {
            TotalCost = Report.GetGroupSum(FinancialReport.GetSummaryReportGroup(ReportGroup.overallUsual));
            TotalProduction = Report.GetGroupSum(FinancialReport.GetSummaryReportGroup(ReportGroup.commodityProduction));
        }
        // Zero production shows "-" and skips the division; for example, a cost of 5000 over a
        // production of 2000 gives 2.5.
        if (TotalProduction > 0f)
        {
            float num = TotalCost / TotalProduction;
            lblCostPerUnit.text = GlobalTools.nf(num, "N4");
        }
        else
        {
            lblCostPerUnit.text = "-";
        }
        lblProduction.UpdateSingleParam(0, GlobalTools.nf(TotalProduction, "N0"));
        lblCost.text = GlobalTools.nf(TotalCost, "N0");
        CostAnalysisEntry[] array = entries;
        foreach (CostAnalysisEntry costAnalysisEntry in array)
        {
            costAnalysisEntry.UpdateAccount();
        }
    }

    /// <summary>
    /// A day change only refreshes the captions; the totals are not recomputed here.
    /// </summary>
    private void DayChanged()
    {
        UpdateCaptions();
    }

    public override void Show()
    {
        base.Show();
        // The view always opens on the current date, whatever period was chosen before.
        ctime = TimeController.inst.TimeCont.CurrentTime;
        // Any exception from subscribing is swallowed, so Show still finishes.
        try
        {
            TimeController.inst.TimeCont.OnDayChange += DayChanged;
        }
        catch
        {
        }
        // The report is loaded before UpdateData because monthly totals read Report.
        UpdateReport();
        UpdateCaptions();
        UpdateData();
        scrollView.ResetPosition();
    }

    public override void Hide()
    {
        base.Hide();
        try
        {
            // Any exception from unsubscribing is also swallowed.
            TimeController.inst.TimeCont.OnDayChange -= DayChanged;
        }
        catch
        {
        }
    }

    /// <summary>
    /// The current year always comes first, even without a report. Earlier years follow while each
    /// one has a report, up to 50 entries; for example, reports for the two prior years but not the
    /// third give three entries.
    /// </summary>
    private void FillDateSelectionYear(bool reselectcurrent)
    {
        DateTime currentTime = TimeController.inst.CurrentTime;
        List<string> list = new List<string>();
        list.Add(currentTime.Year.ToString());
        for (int num = currentTime.Year - 1; cc.HasReportForYear(num) && list.Count < 50; num--)
        {
            list.Add(num.ToString());
        }
        msDate.elements = list.ToArray();
        if (reselectcurrent)
        {
            msDate.ValueString = Year.ToString();
        }
    }

    /// <summary>
    /// Goes back from the first day of the current month while each month has a report, up to 50
    /// entries. Unlike the years, the current month is listed only if it has a report. Labels and
    /// dates stay in step, so msDate.Value indexes both.
    /// </summary>
    private void FillDateSelectionMonth(bool reselectcurrent)
    {
        DateTime currentTime = TimeController.inst.CurrentTime;
        DateTime dateTime = new DateTime(currentTime.Year, currentTime.Month, 1);
        List<string> list = new List<string>();
        List<DateTime> list2 = new List<DateTime>();
        while (cc.HasReportForYearMonth(dateTime.Year, dateTime.Month) && list.Count < 50)
        {
            list.Add(GlobalTools.dtf(dateTime, "MMMM yyyy"));
            list2.Add(dateTime);
            dateTime = dateTime.AddMonths(-1);
        }
        msDate.elements = list.ToArray();
        msDate.elementsData = list2;
        if (reselectcurrent)
        {
            // The chosen month stays selected while the list holds it, else the current month.
            msDate.ValueString = GlobalTools.dtf(list2.Contains(new DateTime(ctime.Year, ctime.Month, 1)) ? ctime : currentTime, "MMMM yyyy");
        }
    }

    /// <summary>
    /// The headline shows the month and year in monthly mode, and only the year otherwise. The unit
    /// parameters take the company's commodity unit.
    /// </summary>
    private void UpdateCaptions()
    {
        if (!ModeYearly)
        {
            lblHeadline.UpdateSingleParam(0, GlobalTools.dtf(ctime, "MMMM yyyy"));
        }
        else
        {
            lblHeadline.UpdateSingleParam(0, Year.ToString());
        }
        Translate[] array = paramCommodityUnit;
        foreach (Translate translate in array)
        {
            translate.UpdateSingleParam(0, cc.Comm.Unit);
        }
    }

    /// <summary>
    /// Bounds are recalculated first. Content that fits without scrolling is reset to the top, and
    /// a controller then centres t only when scrolling is possible.
    /// </summary>
    public void UpdateScroll(Transform t)
    {
        scrollView.UpdateScrollbars(recalculateBounds: true);
        if (!scrollView.shouldMoveVertically)
        {
            scrollView.ResetPosition();
        }
        if (t != null && InputControl.ControllerActive && scrollView.shouldMoveVertically && centeron != null)
        {
            centeron.CenterOnAdv(t);
        }
    }
}
