/*
 * Each test starts from a fresh game through Play.Start: the generator is reseeded, career01 is
 * loaded and the first am_texas site is claimed, so state in the shared GameControl does not carry
 * over. Units are bought into that field with Play.Build, time moves in one-day steps, and results
 * are read from company fields and message langkeys. To reach an edge case quickly, a test may set
 * a reserve or balance directly.
 */
using System;
using System.Linq;
using IndustryModel.Data;
using IndustryModel.Scenario;
using IndustryModel.Tool;
using Xunit;

namespace IndustryModel.Tests
{
	/// <summary>
	/// The rules under the jobs: storage and reserve limits, failing contracts, wear, the bank and the
	/// clock.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void StorageCapsProductionAndTheReserveRunsDry()
		{
			var g = Play.Start();
			var f = Play.Field;
			Play.Build(f, "drill_rig", "pumpe_pferd", "tank_truck", "verb_sepa", "lager_klein", "pipe_nat");
			Play.Days(25);
			// Full storage stops pumping: the reserve has lost exactly the 20000 units held, no
			// more.
			Assert.Equal(20000, f.CommodityStorage);
			Assert.Equal(f.site.InitialReserve - 20000, f.site.CurrentReserve, 1);
			Assert.Single(f.messages.queue, m => m.langkey == "msg_storagefull");
			Play.Days(2);
			// Staying full for two more days does not repeat the storage-full message.
			Assert.Single(f.messages.queue, m => m.langkey == "msg_storagefull");

			// Selling 3000 frees space, so pumping resumes, refills it and posts a second
			// storage-full message.
			f.SellCommodity(3000, g.mc["oil"]);
			Assert.NotNull(Play.Last(f.messages, "msg_storageavail"));
			Play.Days(4);
			Assert.Equal(2, f.messages.queue.Count(m => m.langkey == "msg_storagefull"));

			// depletion: warnings as the reserve shrinks, then nothing more comes out
			f.site.CurrentReserve = 2000;
			// Selling again makes room, so below it is the reserve, not storage, that stops
			// production.
			f.SellCommodity(3000, g.mc["oil"]);
			Play.Days(1);
			Assert.Equal(3, f.DepletionWarningLevel);
			Assert.NotNull(Play.Last(f.messages, "msg_warndepleted"));
			Play.Days(3);
			// The reserve ends at zero rather than below it, and raw production drops to zero.
			Assert.Equal(0, f.site.CurrentReserve);
			Assert.True(f.IsDepleted);
			Assert.Equal(0f, f.RawProduction);
			Assert.NotNull(Play.Last(f.messages, "msg_oilfielddepleted"));
		}

		[Fact]
		public void ContractFailsWhenOilIsShortAndCancellingAnActiveOneCostsHalf()
		{
			var g = Play.Start();
			var f = Play.Field;
			var cm = g.contractmarket;
			// The earliest contract is taken before any unit is built, so no oil can be delivered
			// and the loop waits for it to fail.
			var deal = cm.contracts.OrderBy(c => c.Start).First();
			f.AddContract(deal, cm);
			Assert.Equal(0.2f, g.HQ.OpinionMarket, 3);
			double balance = g.HQ.AccountBalance;
			while (f.contracts.Count > 0)
				Play.Days(1);
			Assert.Equal(balance - deal.Penalty, g.HQ.AccountBalance, 1);
			Assert.Equal("failed", Play.Last(f.messages, "msg_contractfailed").detail);
			Assert.True(g.HQ.OpinionMarket < 0);

			Play.Build(f, "drill_rig", "pumpe_gas", "tank_truck", "verb_sepa", "lager_klein", "pipe_nat");
			// Only contracts of at most 1000 a day that start more than three days after the build
			// qualify.
			var next = cm.contracts.Where(c => c.DailyAmount <= 1000 && c.Start > g.tc.CurrentTime.AddDays(3)).OrderBy(c => c.Start).First();
			f.AddContract(next, cm);
			while (!next.IsActive(g.tc.CurrentTime))
				Play.Days(1);
			balance = g.HQ.AccountBalance;
			f.CancelContract(next);
			Assert.Equal(balance - next.Penalty / 2, g.HQ.AccountBalance, 1);
		}

		[Fact]
		public void UnitsWearBreakDownAndGetDestroyed()
		{
			var g = Play.Start();
			var f = Play.Field;
			Play.Build(f, "pumpe_pferd", "tank_truck");
			var pump = f.units[0];
			Assert.Equal(0f, f.MaintenanceCoverage);
			float state = pump.state;
			Play.Days(72);
			// Without maintenance, 72 days cost 72/720 = 0.1 of state, one 720th a day.
			Assert.Equal(state - 72f / 720, pump.state, 3);

			Play.Build(f, "wart_roust");
			Assert.Equal(5f, f.MaintenanceCoverage);
			state = pump.state;
			Play.Days(10);
			Assert.True(pump.state > state);

			pump.Breakdown(g.tc.CurrentTime);
			Assert.False(pump.IsOperational);
			Assert.Equal("breakdown", Play.Last(f.messages, "msg_unitbreakdown").detail);
			Play.Days(8);
			Assert.True(pump.IsOperational);
			Assert.NotNull(Play.Last(f.messages, "msg_unitrepaired"));

			// A damage of -2 destroys the pump and removes it from the units list, so selling it
			// afterwards throws.
			pump.DamageUnit(-2, g.tc.CurrentTime);
			Assert.DoesNotContain(pump, f.units);
			Assert.NotNull(Play.Last(f.messages, "msg_unitdestroyed"));
			Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => f.SellUnit(pump));
		}

		[Fact]
		public void BankWatchEndsTheGame()
		{
			var g = Play.Start();
			var hq = g.HQ;
			GameOverInfo over = null;
			hq.OnGameover += i => over = i;
			hq.AccountBalance = -100;
			Play.Days(1);
			Assert.Equal(1, hq.bankWatchLevel);
			Play.Days(8);
			Assert.Equal(2, hq.bankWatchLevel);
			Assert.NotNull(Play.Last(hq.messages, "msg_bankwatchstarted"));
			hq.AccountBalance = 100;
			Play.Days(1);
			Assert.Equal(0, hq.bankWatchLevel);
			Assert.NotNull(Play.Last(hq.messages, "msg_bankwatchended"));

			hq.AccountBalance = -100;
			var dropped = g.tc.CurrentTime;
			for (int day = 0; day < 200 && over == null; day++)
				Play.Days(1);
			Assert.Equal(GameOverInfo.Type.BankTimeout, over.why);
			// noticed the next day, then a week's grace, the 180-day timeout less 30, 16 and 14 days, each passed by a day
			Assert.Equal(1 + 8 + 151 + 17 + 15, (g.tc.CurrentTime - dropped).TotalDays);
			// The assertion expects the newest message first, so the three distinct keys come in
			// the reverse of their posting order.
			Assert.Equal(new[] { "msg_bankwatchtimeout", "msg_bankwatchfinalwarning", "msg_bankwatchwarning" },
				hq.messages.queue.Select(m => m.langkey).Distinct().Take(3));
		}
	}
}
