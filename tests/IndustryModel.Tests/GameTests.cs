/*
 * Whole-game tests: the scenario's targets, score and game over, saving, listing and loading, and
 * the help data. The first two tests get a fresh game from Play.Start and move it on with
 * Play.Days. OnGameover is subscribed before the actions that may end the game, so that the info
 * it hands over can be checked afterwards. The help test reads only BaseGameData.inst.help.
 */
using System;
using System.IO;
using System.Linq;
using IndustryModel.Data;
using IndustryModel.Event;
using IndustryModel.Scenario;
using IndustryModel.Setup;
using IndustryModel.Tool;
using Xunit;

namespace IndustryModel.Tests
{
	public class GameTests
	{
		[Fact]
		public void TargetsScoreAndGameOver()
		{
			var g = Play.Start();
			var hq = g.HQ;
			GameOverInfo over = null;
			hq.OnGameover += i => over = i;

			// With the balance at 20,000,000, one day is enough to mark the first target done; the
			// other two stay open.
			hq.AccountBalance = 20000000;
			Play.Days(1);
			Assert.Equal(new[] { TargetState.Done, TargetState.Open, TargetState.Open }, hq.targets.Select(t => t.State));
			Assert.Null(over);
			var site = g.scenario.worldmap["am_texas"].sites[1];
			// Owning a second Texas site meets target 1 at once. Building two small storages then
			// meets the last target, but game over waits for the next day.
			hq.BuySite(g, site, site.GetCaption(1));
			Assert.Equal(TargetState.Done, hq.targets[1].State);
			Play.Build(Play.Field, "lager_klein", "lager_klein");
			Assert.Null(over);
			Play.Days(1);
			Assert.True(over.won);
			Assert.Equal(GameOverInfo.Type.AllTargetsMet, over.why);

			var now = g.tc.CurrentTime;
			// Expected score: 100 for the goal, 1 per 100,000 above 5,000,000, and 5 per 30 days
			// left until 2017.
			int expect = 100 + (int)Math.Round((hq.AccountBalance - 5000000) / 100000)
				+ (int)Math.Round((new DateTime(2017, 1, 1) - now).Days / 30f * 5);
			Assert.Equal(expect, g.scenario.CalculateScore(hq, now, ScoreCalcType.gameoverwon));
			// a score per step above a threshold counts the steps of the surplus only
			var per = new ResourceValueGTPer(1, Resource.opinionMarket, hq.OpinionMarket - 0.1f, 0.05f);
			g.scenario.CurrentScenario.score.Add(per);
			Assert.Equal(expect + 2, g.scenario.CalculateScore(hq, now, ScoreCalcType.gameoverwon));
			// The rule is removed again so that it stays out of later score calculations.
			g.scenario.CurrentScenario.score.Remove(per);

			// bank shutdown: a purchase that takes the balance past the shutdown line
			g = Play.Start();
			over = null;
			g.HQ.OnGameover += i => over = i;
			// From -900,000, the 4,000,000 licence goes past the shutdown line and the game ends
			// as lost.
			g.HQ.AccountBalance = -900000;
			g.HQ.BuyRegionAccess(g.scenario.worldmap["eur_north"]);
			Assert.Equal(GameOverInfo.Type.BankShutdown, over.why);
			Assert.False(over.won);
			Assert.NotNull(Play.Last(g.HQ.messages, "msg_bankwatchshutdown"));
			Assert.Equal(0, g.scenario.CalculateScore(g.HQ, g.tc.CurrentTime, ScoreCalcType.gameoverlost));
			// After the shutdown, the score is 0 and buying a site returns null.
			Assert.Null(g.HQ.BuySite(g, g.scenario.worldmap["eur_north"].sites[0], "x"));
		}

		[Fact]
		public void GameIsSavedListedAndLoaded()
		{
			var g = Play.Start();
			var f = Play.Field;
			Play.Build(f, "drill_rig", "pumpe_pferd", "tank_truck", "verb_sepa", "lager_klein", "pr_team");
			g.HQ.SetPR(2, 3, 5);
			Play.Days(30);
			// messages that carry a contract offer and an event not yet shown
			g.econt.CreateEvent(g.tc.CurrentTime, "ev_subsidy");
			Assert.Contains(g.globalmsg.queue, m => m.data != null && m.data[0] is Contract);

			var dir = GlobalTools.PersonalPath("save");
			GameControl.inst.Save(dir + "slot1.igame", "First save");
			// The broken save is left out of the list and gives one error that names the file.
			File.WriteAllText(dir + "broken.igame", "<Game><caption>broken</caption></Game>");
			Play.Errors.Clear();
			var save = GameControl.inst.ReadSavegameFolder(dir, "igame").Single();
			Assert.Contains("broken.igame", Play.Errors.Single());
			Assert.Equal("First save", save.GameCaption);
			Assert.Equal(g.HQ.name, save.CompanyName);
			Assert.Equal(g.tc.CurrentTime, save.IngameDate);
			Assert.Equal((float)g.HQ.AccountBalance, save.CompanyWealth, 0);

			// Loading makes a new game object; the checks that follow compare it with the old one.
			GameControl.inst.Load(save.FilePath);
			var g2 = GameControl.inst.game;
			Assert.NotSame(g, g2);
			Assert.Equal(g.tc.CurrentTime, g2.tc.CurrentTime);
			Assert.Equal(g.HQ.name, g2.HQ.name);
			Assert.Equal(g.HQ.AccountBalance, g2.HQ.AccountBalance, 1);
			Assert.Same(g2.CurrentCompany, g2.HQ.children.Single());
			Assert.Equal(f.name, g2.CurrentCompany.name);
			Assert.Equal(f.CommodityStorage, g2.CurrentCompany.CommodityStorage, 1);
			Assert.Equal(f.units.Select(u => u.UnitID), g2.CurrentCompany.units.Select(u => u.UnitID));
			Assert.Equal(new[] { 2f, 3f, 5f }, new[] { g2.HQ.PRPublic, g2.HQ.PRMarket, g2.HQ.PRGov });
			Assert.Equal(g.scenario.worldmap["am_texas"].sites[0].OwnedBy, g2.scenario.worldmap["am_texas"].sites[0].OwnedBy);
			// After loading, the site's Owner is the loaded field itself.
			Assert.Same(g2.CurrentCompany, g2.scenario.worldmap["am_texas"].sites[0].Owner);
			Assert.Contains(g2.globalmsg.queue, m => m.data != null && m.data[0] is Contract);
			var ge = (GameEvent)Play.Last(g2.globalmsg, "event").data[0];
			Assert.Equal("ev_subsidy", ge.be.id);

			// the storage goal, read back from the file, still watches storage
			Assert.Equal(TargetState.Open, g2.HQ.targets[2].State);
			Play.Build(g2.CurrentCompany, "lager_klein");
			Play.Days(1);
			Assert.Equal(TargetState.Done, g2.HQ.targets[2].State);
		}

		[Fact]
		public void HelpDirectoryAndSearch()
		{
			var help = BaseGameData.inst.help;
			// Entries with an empty parent are the roots of the help directory.
			Assert.Equal(new[] { "basics", "money" }, help.GetByParent("").Select(h => h.ID).OrderBy(i => i));
			Assert.Equal(new[] { "buyunits", "productionoverview", "regionwin" }, help.GetByParent("basics").Select(h => h.ID).OrderBy(i => i));
			var market = help.repo["market"];
			Assert.Equal("Selling oil", market.Headline);
			Assert.StartsWith("Sell oil", market.Text);
			// The upper-case query still finds the two entries, and an unknown word finds none.
			Assert.Equal(new[] { "money", "opencontracts" }, help.FullTextSearch("CONTRACT").Select(h => h.ID).OrderBy(i => i));
			Assert.Equal(new[] { "market" }, help.FullTextSearch("logistics").Select(h => h.ID));
			Assert.Empty(help.FullTextSearch("xyzzy"));
		}
	}
}
