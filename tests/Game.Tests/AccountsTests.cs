/*
 * A single test plays a producing game and checks the trade accounts and the cost analysis against
 * the companies' report sums. It runs a market trade, lets 20 days pass, then reads the yearly
 * ledger, opens the income group, switches to the monthly graph and compares its points with the
 * monthly reports. The cost analysis is checked for the year and then for January. Expected texts
 * format the same sums with GlobalTools.nf, so they match the window's numbers exactly.
 */
using System;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Report;
using IndustryModel.Tool;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The trade accounts (yearly ledger, monthly graph) and the cost analysis (by year, by month).
	/// </summary>
	public class AccountsTests
	{
		[Fact]
		public void LedgerGraphAndCostsByYearAndMonth()
		{
			Play.Producing();
			// The trade adds market income, whose Market sales row shows only once overallIncome
			// is clicked.
			Play.Run("click menu_market", "click btMax", "click btExecute", "click MarketWindow/win/btClose");
			Play.Days(20);
			MainCompany hq = Play.Game.HQ;
			// The ledger is checked against hq's sums, the cost analysis against the current
			// field's.
			Company field = Play.Game.CurrentCompany;

			string ledger = Play.Run("click menu_tradeaccounts", "show");
			Assert.Contains("lblCaption \"Trade accounts 2014\"", ledger);
			Assert.Contains("lblCaption \"Income\"\n          posValue \"" + GlobalTools.nf(hq.GetYearlySum(ReportGroup.overallIncome, 2014)) + "\"", ledger);
			Assert.Contains("lblCaption \"Expenses\"\n          negValue \"" + GlobalTools.nf(hq.GetYearlySum(ReportGroup.overallExpense, 2014)) + "\"", ledger);
			Assert.DoesNotContain("Market sales", ledger);
			string parts = Play.Run("click overallIncome/btBg", "show");
			Assert.Contains("lblCaption \"Market sales\"\n              posValue \"" + GlobalTools.nf(hq.GetYearlySum(ReportGroup.marketincome, 2014)) + "\"", parts);

			Play.Run("click msView/btNext");
			TradeAccountCurves curve = WindowMCP.inst.tc.curve;
			Assert.True(curve.gameObject.activeSelf && !WindowMCP.inst.tc.detail.activeSelf);
			// One point for each month of 2014.
			Assert.Equal(12, curve.incomeData.pointValues.Count);
			Assert.Equal(hq.GetMonthlyReport(2014, 1).GetGroupSum(FinancialReport.ALLINCOME), curve.incomeData.pointValues[0].y);
			Assert.Equal(hq.GetMonthlyReport(2014, 2).GetGroupSum(FinancialReport.ALLEXPENSE), curve.expenseData.pointValues[1].y);
			// January sits on the axis' first month, December on its last.
			Assert.Equal(curve.graph.xAxisMinValue, curve.incomeData.pointValues[0].x);
			Assert.Equal(curve.graph.xAxisMaxValue, curve.incomeData.pointValues[11].x);
			Assert.StartsWith("Income January:", curve.graph.theTooltip.getTooltipText("Income", curve.incomeData.pointValues[0]));

			string year = Play.Run("click menu_costanalysis", "show");
			Assert.Contains("lblHeadline \"Cost analysis 2014\"", year);
			Assert.Contains("lblCost \"" + GlobalTools.nf(field.GetYearlySum(ReportGroup.overallUsual, 2014)) + "\"", year);
			Assert.Contains("lblProduction \"Produced: " + GlobalTools.nf(field.GetYearlySum(ReportGroup.commodityProduction, 2014)) + "\"", year);
			// Changing the type and stepping the date gives the January view that the headline
			// assertion expects.
			string month = Play.Run("click msType/btNext", "click msDate/btNext", "show");
			FinancialReport jan = field.GetMonthlyReport(2014, 1);
			Assert.Contains("lblHeadline \"Cost analysis January 2014\"", month);
			Assert.Contains("lblCost \"" + GlobalTools.nf(jan.GetGroupSum(FinancialReport.EXPENSEUSUAL)) + "\"", month);
			Assert.Contains("posValue \"" + GlobalTools.nf(jan.GetGroupSum(new[] { ReportGroup.transport })) + "\"", month);

			// The graph is still chosen, but a year with one report is too few for it: the ledger shows.
			Play.Game.tc.CurrentTime = new DateTime(2014, 12, 31, 22, 0, 0);
			// From 22:00 on 31 December, two days take the clock into 2015.
			Play.Days(2);
			string next = Play.Run("click menu_tradeaccounts", "show");
			Assert.Contains("lblCaption \"Trade accounts 2015\"", next);
			// The curve is hidden and the detail ledger is active.
			Assert.True(!curve.gameObject.activeSelf && WindowMCP.inst.tc.detail.activeSelf);
		}
	}
}
