/// <summary>
/// Shows one cost account row: UpdateAccount takes the account's sum from the company's yearly
/// totals when the window is in yearly mode, else from the window report's summary group, and
/// prints it with a per-unit cost and its share of the window's total cost, or dashes when those
/// totals are zero or below. When its animation ends the row asks the window to update scrolling to
/// it.
/// </summary>
public class CostAnalysisEntry : AccountsEntryBase
{

	public CostAnalysisWindow Window { get; set; }

	public UILabel percentValue;

	public override void UpdateAccount()
	{
		if (comp == null) return;
		float v;
		if (Window.ModeYearly)
		{
			v = comp.GetYearlySum(account, Window.Year);
		}
		else
		{
			v = Window.Report.GetGroupSum(IndustryModel.Report.FinancialReport.GetSummaryReportGroup(account));
		}

		posValue.text = IndustryModel.Tool.GlobalTools.nf(v);

		if (Window.TotalProduction > 0)
		{
			// E.g. v 50000 with 20000 units produced shows 2.500, and a total cost of 200000 gives
			// 25.00%.
			var unitcost = v / Window.TotalProduction;
			negValue.text = IndustryModel.Tool.GlobalTools.nf(unitcost, "N3");
		}
		else
		{
			negValue.text = "-";
		}

		if (Window.TotalCost > 0)
		{
			var percent = v / Window.TotalCost;
			percentValue.text = IndustryModel.Tool.GlobalTools.nf(percent, "0.00%");
		}
		else
		{
			percentValue.text = "-";
		}
	}

	protected override void AnimationDone()
	{
		base.AnimationDone();
		Window.UpdateScroll(base.transform);
	}
}
