/*
 * Model tests for a single field and the HQ over time: daily production, costs and reports,
 * licences and surveys, buying, delivering, selling and repairing units, removing obstacles, and
 * the cap on sales. Each test starts with Play.Start, changes the game through its model methods
 * and Play.Days, and checks the balances and report sums that result.
 */
using System.Linq;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Tool;
using IndustryModel.Unit;
using Xunit;

namespace IndustryModel.Tests
{
	public class FieldTests
	{
		[Fact]
		public void TimeRunsProductionCostsWagesAndReports()
		{
			var g = Play.Start();
			var f = Play.Field;
			Play.Build(f, "drill_rig", "pumpe_pferd", "tank_truck", "verb_sepa", "lager_klein");
			// The horse pump gives a raw 1500 a day, and after separation 900 of it is stored.
			Assert.Equal(1500f, f.RawProduction);
			Assert.Equal(900f, f.Production);

			double stored = f.CommodityStorage, reserve = f.site.CurrentReserve, balance = g.HQ.AccountBalance;
			var people = g.HQ.reports.Last().sum[ReportGroup.overallPeople.ToString()];
			Play.Days(5);
			// Five days add 5 × 900 = 4,500 to storage and take the same amount from the reserve.
			Assert.Equal(stored + 5 * 900, f.CommodityStorage, 1);
			Assert.Equal(reserve - 5 * 900, f.site.CurrentReserve, 1);
			// running costs 850 and 15 workers at 3,000 a month: 2,350 a day
			Assert.Equal(balance - 5 * 2350, g.HQ.AccountBalance, 1);
			// The overallPeople sum grows by 1,500 a day, just as raw production does.
			Assert.Equal(people + 5 * 1500, g.HQ.reports.Last().sum[ReportGroup.overallPeople.ToString()], 1);

			Play.Days(14);
			var jan = f.GetMonthlyReport(2014, 1);
			Assert.NotNull(jan);
			Assert.True(f.HasReportForYearMonth(2014, 2));
			Assert.Equal(g.HQ.GetYearlySum(ReportGroup.commodityProduction, 2014), f.GetYearlySum(ReportGroup.commodityProduction, 2014), 1);
			// January's report counts more than ten days of the 900 production.
			Assert.True(jan.sum["commodityProduction"] > 10 * 900);
			Assert.True(f.GetYearlySum(ReportGroup.overallExpense, 2014) > 0);
			// Every unit has worn below a full state of 1 by now.
			Assert.All(f.units, u => Assert.True(u.state < 1f));
		}

		[Fact]
		public void SecondLicenceIsNotChargedSurveysSpreadAndNewFieldsTakeTheWage()
		{
			var g = Play.Start();
			var hq = g.HQ;
			hq.AccountBalance = 20000000;
			var reg = g.scenario.worldmap["eur_north"];
			var site = reg.sites[0];

			// The second purchase costs nothing: 20,000,000 less a single 4,000,000 leaves
			// 16,000,000.
			hq.BuyRegionAccess(reg);
			hq.BuyRegionAccess(reg);
			Assert.Equal(16000000, hq.AccountBalance);
			Assert.Equal(2, hq.regionAccessCount());

			// Buys the three survey levels of the site in order, 1 to 3.
			for (int level = 1; level <= 3; level++)
				hq.BuySurvey(level, site);
			var survey = site.GetSurveyData(hq.PlayerName);
			// After the deep survey, the lower and upper bounds each lie 10,000 to 20,000 from the
			// true reserve.
			Assert.InRange(site.InitialReserve - survey.SurveyMin, 10000, 20000);
			Assert.InRange(survey.SurveyMax - site.InitialReserve, 10000, 20000);

			// The new field pays a wage of 3000 and has a maintenance multiplier of 1.25.
			var field = hq.BuySite(g, site, site.GetCaption(0));
			Assert.Equal(3000, field.AverageSalary);
			Assert.Equal(1.25f, hq.GetMultiplier(Resource.maint, false, field));
		}

		[Fact]
		public void UnitsAreBoughtSoldRepairedAndObstaclesRemoved()
		{
			var g = Play.Start();
			var f = Play.Field;
			var hq = g.HQ;
			var now = g.tc.CurrentTime;
			double balance = hq.AccountBalance;

			// placing a building: UnitTrader.PlaceUnit, then BuildingPlacement.FinalizePlacement
			SingleUnit pump;
			// PrepareBuyUnit only makes the unit; ConfirmBuyUnit adds it to the field and takes
			// the 400,000.
			f.PrepareBuyUnit(Play.Offer("pumpe_pferd"), now, out pump);
			Assert.Empty(f.units);
			Assert.Equal(balance, hq.AccountBalance);
			f.ConfirmBuyUnit(Play.Offer("pumpe_pferd"), pump);
			Assert.Same(pump, f.units.Single());
			Assert.True(pump.IsBeingDelivered);
			Assert.Equal(balance -= 400000, hq.AccountBalance);

			// A used unit leaves the used market when bought and has a delivery time of 20.
			var used = g.unitmarket.UsedUnitMarket.First(u => f.UnitAllowed(u));
			f.BuyUnit(used, now);
			Assert.DoesNotContain(used, g.unitmarket.UsedUnitMarket);
			Assert.Equal(20f, f.units.Last().deliveryTime);
			Assert.Equal(balance -= used.price, hq.AccountBalance, 1);

			// The HQ can't take a drill rig, and it can take the construction planner only once.
			Assert.False(hq.UnitAllowed(Play.Offer("drill_rig")));
			Assert.True(hq.UnitAllowed(Play.Offer("const_plan")));
			hq.BuyUnit(Play.Offer("const_plan"), now);
			Assert.False(hq.UnitAllowed(Play.Offer("const_plan")));
			Assert.Equal(balance -= 1500000, hq.AccountBalance);

			// After 21 days every delivery has arrived, the planner's 0.9 multiplier applies to
			// construction time, and the drill rig's effective delivery time is 9.
			Play.Days(21);
			Assert.DoesNotContain(f.units, u => u.IsBeingDelivered);
			Assert.NotNull(Play.Last(f.messages, "msg_buildingarrived"));
			Assert.NotNull(Play.Last(f.messages, "msg_machinearrived"));
			Assert.Equal(0.9f, hq.GetMultiplier(Resource.constructionTime, true, f), 3);
			Assert.Equal(9f, Play.Offer("drill_rig").EffectiveDeliveryTime(f), 3);

			var machine = f.units.Last();
			balance = hq.AccountBalance;
			var sellprice = machine.SellPrice(f);
			// A sold machine goes into the used market and pays its SellPrice.
			f.SellUnit(machine);
			Assert.Contains(machine, g.unitmarket.UsedUnitMarket);
			Assert.Equal(balance + sellprice, hq.AccountBalance, 1);

			balance = hq.AccountBalance;
			float cost = pump.RepairCost, state = pump.state;
			// The repair is paid at once and puts the pump out of operation; after 8 days it runs
			// again in a better state.
			pump.RepairUnit(g.tc.CurrentTime);
			Assert.False(pump.IsOperational);
			Assert.Equal(balance - cost, hq.AccountBalance, 1);
			Play.Days(8);
			Assert.True(pump.IsOperational);
			Assert.True(pump.state > state);
			Assert.NotNull(Play.Last(f.messages, "msg_unitrepaircomplete"));

			// BuildingPlacement.HandleObstacleClick
			f.site.obstacles = new[] { new CompanySite.Obstacle { IsBig = true }, new CompanySite.Obstacle() };
			var rock = f.site.obstacles[0].UniqueID;
			balance = hq.AccountBalance;
			// The big crane costs 250,000, and its inoperational Name holds the ID of the
			// obstacle.
			var crane = f.RemoveObstacle(rock, SingleUnit.Factory(BaseGameData.inst.baseunit["removeobstacle_big"]));
			Assert.Equal(balance - 250000, hq.AccountBalance, 1);
			Assert.Equal(rock, crane.InoperationalState.Name);
			// After 4 days the crane unit and the obstacle are both gone, and a message names the
			// obstacle.
			Play.Days(4);
			Assert.DoesNotContain(crane, f.units);
			Assert.DoesNotContain(f.site.obstacles, o => o.UniqueID == rock);
			Assert.Single(f.site.obstacles);
			Assert.Equal(rock, Play.Last(f.messages, "msg_obstacleremoved").detaildata[0]);
		}

		[Fact]
		public void SaleStopsAtTheLogisticsLeftToday()
		{
			var g = Play.Start();
			var f = Play.Field;
			Play.Build(f, "drill_rig", "pumpe_gas", "tank_truck", "verb_sepa", "lager_klein", "pipe_nat");
			Play.Days(3);
			var market = g.mc["oil"];
			double stored = f.CommodityStorage;
			float price = market.CurrentPrice;

			// Asking to sell 1e9 sells only 3000, the logistics left today, leaving 0 on
			// MaximumMarketSale.
			f.SellCommodity(1e9f, market);
			Assert.Equal(stored - 3000, f.CommodityStorage, 1);
			Assert.Equal(0f, f.MaximumMarketSale);
			Assert.Equal(3000, g.HQ.reports.Last().commoditySold);
			// The market income equals the 3000 sold times the price read before the sale.
			Assert.Equal(3000 * price, g.HQ.reports.Last().sum["marketincome"], 1);
		}
	}
}
