/*
 * Tests the model without any UI: each test builds a game with Play.Start, puts units on
 * Play.Field with Play.Build and moves time on with Play.Days. They cover a contract's whole life
 * and its cancellation, the split of PR points, how events are made and run, and a black market
 * offer. Fire makes a named event, finds its message in the global queue and runs it, as answering
 * the message would.
 */
using System.Linq;
using IndustryModel.Data;
using IndustryModel.Event;
using IndustryModel.Setup;
using IndustryModel.Tool;
using Xunit;

namespace IndustryModel.Tests
{
	public class DealTests
	{
		[Fact]
		public void ContractIsSignedDeliveredCompletedOrCanceled()
		{
			var g = Play.Start();
			var f = Play.Field;
			var cm = g.contractmarket;
			Assert.All(cm.contracts, c => Assert.True(c.PricePerUnit > 0));
			Play.Build(f, "drill_rig", "pumpe_gas", "tank_truck", "verb_sepa", "lager_klein", "pipe_nat");

			// OpenContracts.HandleOnAction
			var deal = cm.contracts.Where(c => c.DailyAmount <= 1000).OrderBy(c => c.End).First();
			// AddContract moves the deal from the market's list to the field's own list.
			f.AddContract(deal, cm);
			Assert.DoesNotContain(deal, cm.contracts);
			Assert.Same(deal, f.contracts.Single());

			// Going one day at a time stops on the deal's start day; that day's report then holds
			// one day of Revenue.
			while (g.tc.CurrentTime < deal.Start)
				Play.Days(1);
			Assert.Equal(deal.DailyAmount, f.dailyContractsServed);
			Assert.Equal(deal.Revenue, g.HQ.reports.Last().sum["contractincome"], 1);
			Assert.Equal(deal.DailyAmount, f.ContractSum);

			// Running past End and then one more day removes the contract. Yearly income equal to
			// DurationDays times Revenue shows each day was paid exactly once.
			while (g.tc.CurrentTime <= deal.End)
				Play.Days(1);
			Play.Days(1);
			Assert.Empty(f.contracts);
			var done = Play.Last(f.messages, "msg_contractcompleted");
			Assert.Equal("completed", done.detail);
			Assert.Equal(deal.DurationDays * deal.Revenue, g.HQ.GetYearlySum(ReportGroup.contractincome, 2014), 0);

			// ActiveContracts: cancelling before the start costs a quarter of the penalty
			var later = cm.contracts.OrderBy(c => c.Start).Last();
			// The deal with the latest start is taken so that its start is still ahead when it is
			// cancelled.
			f.AddContract(later, cm);
			double balance = g.HQ.AccountBalance;
			f.CancelContract(later);
			Assert.Empty(f.contracts);
			Assert.Equal(balance - later.Penalty / 4, g.HQ.AccountBalance, 1);
			// Element 3 of the cancel message's data holds the charged quarter, formatted with nf.
			Assert.Equal(GlobalTools.nf(later.Penalty / 4), Play.Last(f.messages, "msg_contractcanceled").data[3]);
		}

		[Fact]
		public void PrPointsAreSplit()
		{
			var g = Play.Start();
			var hq = g.HQ;
			Play.Build(Play.Field, "pr_team");

			// Budgets that don't add up to the 10 points are rescaled in their ratio, or split evenly.
			hq.SetPR(2, 1, 1);
			// 2, 1, 1 scaled to 10 gives 5, 2.5, 2.5, and the halves come out as 3 and 2 so the
			// total stays 10.
			Assert.Equal(new[] { 5f, 3f, 2f }, new[] { hq.PRPublic, hq.PRMarket, hq.PRGov });
			hq.SetPR(0, 0, 0);
			Assert.Equal(new[] { 3f, 4f, 3f }, new[] { hq.PRPublic, hq.PRMarket, hq.PRGov });
			// The negative share ends at zero, and market takes all 10 points.
			hq.SetPR(-4, 20, 0);
			Assert.Equal(new[] { 0f, 10f, 0f }, new[] { hq.PRPublic, hq.PRMarket, hq.PRGov });
		}

		/// <summary>
		/// Returns the fired event so a test can read the values it rolled and where it struck.
		/// </summary>
		static GameEvent Fire(Game g, string id)
		{
			g.econt.CreateEvent(g.tc.CurrentTime, id);
			// The newest "event" message in the global queue carries the event as its first data
			// item.
			var ge = (GameEvent)Play.Last(g.globalmsg, "event").data[0];
			Assert.Equal(id, ge.bid);
			// MessageControl.HandleMsgBigCallback
			ge.ExecuteEvent(g);
			return ge;
		}

		[Fact]
		public void EventsAreCreatedAndExecuted()
		{
			var g = Play.Start();
			var f = Play.Field;
			Play.Build(f, "drill_rig", "pumpe_pferd", "tank_truck", "verb_sepa");

			// the rolled value stays with the event, not in the base data, and is what the HQ gets
			double balance = g.HQ.AccountBalance;
			// The base data's effect value stays 0; the amount the HQ receives is the one rolled
			// on the event.
			var subsidy = Fire(g, "ev_subsidy");
			Assert.Equal(0f, BaseGameData.inst.eventlist["ev_subsidy"].effects[0].value);
			Assert.Equal(balance + subsidy.actualEffect[0].value, g.HQ.AccountBalance, 1);

			var reserve = f.site.CurrentReserve;
			// The gusher strikes this field and adds its rolled amount to the reserve.
			var gusher = Fire(g, "ev_gusher");
			Assert.Same(f, gusher.actualCompany);
			Assert.Equal(reserve + gusher.actualEffect[0].value, f.site.CurrentReserve, 1);

			// The storm hits one of the world's regions; on this seed the field's.
			GlobalTools.RandGen.Seed = 1;
			var storm = Fire(g, "ev_storm");
			Assert.Equal(new[] { "am_texas" }, storm.actualArea);
			// The storm's effect is a percentage applied to the 1500 raw production.
			Assert.Equal(1500f * (1 + storm.actualEffect[0].value / 100), f.RawProduction, 1);
			// One day past syncend the production is back at 1500.
			Play.Days((int)(storm.syncend - g.tc.CurrentTime).TotalDays + 1);
			Assert.Equal(1500f, f.RawProduction);

			// unique events never come again
			Assert.Equal(new[] { "ev_subsidy", "ev_gusher" }, g.econt.uniqueEventsDone);
			for (int i = 0; i < 10; i++)
				g.econt.CreateRandomEvent(g.tc.CurrentTime);
			Assert.All(g.globalmsg.queue.Take(10), m => Assert.Equal("ev_storm", ((GameEvent)m.data[0]).bid));
		}

		[Fact]
		public void BlackMarketOfferIsAccepted()
		{
			var g = Play.Start();
			var f = Play.Field;
			g.HQ.AccountBalance = 50000000;
			Play.Build(f, "drill_rig", "pumpe_gas", "tank_truck", "verb_sepa", "lager_klein", "sic_prev", "wart_roust");
			Message offer = null;
			// Runs for up to 1000 days until the first offer from the black market reaches the
			// field.
			for (int day = 0; day < 1000 && offer == null; day++)
			{
				Play.Days(1);
				offer = f.messages.queue.FirstOrDefault(m => m.area == Message.Area.blackmarket);
			}
			Assert.Matches("^sms_black[1-7]$", offer.langkey);

			double balance = g.HQ.AccountBalance, stored = f.CommodityStorage;
			// The offer's detail data holds the amount at 0 and the price at 1.
			float gov = g.HQ.OpinionGov, amount = (float)offer.detaildata[0], price = (float)offer.detaildata[1];
			var answer = f.GiveBlackMarketResponse(true);
			Assert.Equal(stored - amount, f.CommodityStorage, 1);
			if (answer.langkey.EndsWith("_ok"))
				Assert.Equal(balance + price, g.HQ.AccountBalance, 1);
			else
				Assert.Equal(balance + price - price * 1.25f, g.HQ.AccountBalance, 1);
			Assert.Equal(gov - 1.5f, g.HQ.OpinionGov, 3);
			Assert.Throws<System.NotImplementedException>(() => f.GiveBlackMarketResponse(false));

			// The field keeps 4999, and from that storage a new offer throws.
			f.forceCommodityStorage(4999);
			Assert.Throws<System.NotSupportedException>(() => f.CreateBlackMarketEvent(true));
		}
	}
}
