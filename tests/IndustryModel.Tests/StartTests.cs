using System;
using System.IO;
using System.Linq;
using IndustryModel.Data;
using IndustryModel.Scenario;
using IndustryModel.Setup;
using IndustryModel.Tool;
using Xunit;

namespace IndustryModel.Tests
{
	public class StartTests
	{
		[Fact]
		public void BaseDataAndLanguageLoad()
		{
			var bgd = Play.LoadBase();
			Assert.Same(bgd, BaseGameData.inst);
			Assert.Equal(new[] { "career01", "tutorial" }, bgd.scenario.Keys.OrderBy(k => k));
			Assert.All(bgd.scenario.Values, s => Assert.True(File.Exists(Play.GameFile(s.id)), s.GameFile));
			Assert.True(File.Exists(Play.DataDir + "custom_oil0.igame"));
			var oil = bgd.commodity["oil"];
			foreach (var r in oil.productionChain)
				Assert.Contains(bgd.baseunit.Values, u => u.commodity == oil && u.property.Any(p => p.type == r && p.val > 0)
					&& !(u.type == UnitType.building && r == Resource.detonation));
			Assert.All(bgd.baseunit.Values.Where(u => u.CommodityID == "hq"), u => Assert.Equal(UnitType.building, u.type));
			Assert.Contains("removeobstacle_big", bgd.baseunit.Keys);
			Assert.Contains("removeobstacle_small", bgd.baseunit.Keys);

			Assert.Equal("Texas Tea", bgd.scenario["career01"].Caption);
			Assert.Equal("Separator", bgd.baseunit["verb_sepa"].Caption);
			Assert.Equal("Petro Works", bgd.baseunit["verb_sepa"].Brand);
			Assert.All(bgd.baseunit.Values, u => Assert.True(Loca.Contains(u.CaptionKey), u.id));
			Assert.All(bgd.eventlist.Values, e => Assert.True(Loca.Contains(e.caption) && Loca.Contains(e.description), e.id));
			Assert.All(bgd.achievement.Values, a => Assert.True(Loca.Contains(a.LangKey + "_name"), a.ID));
			Assert.Equal("1,234.5", GlobalTools.nf(1234.5, "N1"));
			Assert.Equal("3 weeks", Loca.GetTimespan(20));
			Assert.Equal("no_such_key", Loca.Get("no_such_key"));
		}

		[Fact]
		public void ScenarioStartsAndStartSiteIsChosen()
		{
			var g = Play.Start("career01", null);
			Assert.Equal("career01", g.scenario.CurrentScenario.id);
			Assert.Same(g.scenario, GameScenario.active);
			Assert.Empty(g.HQ.children);
			Assert.Null(g.CurrentCompany);
			Assert.Equal(3, g.HQ.targets.Count);
			Assert.NotSame(g.scenario.Targets[0], g.HQ.targets[0]);
			Assert.NotEqual("hq", g.HQ.name);
			Assert.Equal(5000000, g.HQ.AccountBalance);
			Assert.Equal(new[] { "am_texas", "eur_north" }, g.scenario.worldmap.Keys.OrderBy(k => k));
			Assert.True(g.contractmarket.contracts.Count >= 8);
			Assert.Contains(g.unitmarket.NewUnitMarket, u => u.UnitID == "coll_office");
			Assert.True(g.unitmarket.UsedUnitMarket.Count >= 10);

			var site = g.scenario.worldmap["eur_north"].sites[1];
			var field = GameControl.inst.SetStartingPosition("eur_north", 1);
			Assert.Same(field, g.HQ.children.Single());
			Assert.Same(field, site.Owner);
			Assert.Equal("Ice Point", field.name);
			Assert.Equal(site.InitialReserve, field.site.CurrentReserve);
			Assert.True(g.HQ.hasRegionAccess("eur_north"));
			Assert.False(g.HQ.hasRegionAccess("am_texas"));
			Assert.Equal(5000000, g.HQ.AccountBalance);
			Assert.Null(GameControl.inst.SetStartingPosition("am_texas", 0));

			g = Play.Start("career01", null);
			Assert.Null(GameControl.inst.SetStartingPosition("am_texas", 7));
			Assert.Null(GameControl.inst.SetStartingPosition("atlantis", 0));
			Assert.Equal(2, Play.Errors.Count);
			Assert.Empty(g.HQ.children);

			g = Play.Start("tutorial", null);
			Assert.True(g.IsTutorial);
			Assert.Same(g.HQ.children.Single(), g.CurrentCompany);
			Assert.Equal("Dry Creek", g.CurrentCompany.name);
			Assert.Equal(4, g.CurrentCompany.units.Count);
			Assert.Same(g.CurrentCompany, g.scenario.worldmap["am_texas"].sites[0].Owner);
			// the tutorial's field lacks only a pump (TutorialControl: storage 300 after the pump)
			Assert.Equal(0f, g.CurrentCompany.RawProduction);
			Play.Build(g.CurrentCompany, "pumpe_pferd");
			Play.Days(1);
			Assert.True(g.CurrentCompany.CommodityStorage >= 300);
		}

		/// <summary>FreeGameControl.CreateGameFromSettings and ApplyGameGoals, for the given switch positions.</summary>
		static Game CreateGameFromSettings(int resources, int yield, int deposit, int bank)
		{
			var scfile = string.Format("{1}{2}custom_{0}.igame", "oil0", GlobalTools.DataDir, Path.DirectorySeparatorChar);
			GameControl.inst.Load(scfile, false, "custom");
			var sc = new BaseScenario();
			sc.CommodityID = "oil";
			var g = GameControl.inst.game;
			sc.DepletingReserve = deposit > 0;
			g.IsFreeGame = true;
			g.scenario.CurrentScenario = sc;
			g.tc.CurrentTime = DateTime.Now;
			var comm = sc.Commodity;
			float third = comm.pricePerUnit.Bandwidth / 3, priceMin = comm.pricePerUnit.min + third * (2 - resources);
			var cs = new[] { comm, BaseGameData.inst.commodity["hq"] };
			do
				g.mc.InitMarket(cs, g.tc.CurrentTime, 365, new Tool.Range(50f, 110f));
			while (g.mc[comm.id].CurrentPrice > priceMin + third || g.mc[comm.id].CurrentPrice < priceMin);
			sc.RandomizeWorldMap(BaseGameData.inst, new[] { 1f, 1.25f, 1f, 0.75f }[deposit], new[] { 2f, 0f, -2f }[yield]);
			sc.AccountBankWarning = new[] { -100000f, 0f, 0f }[bank];
			sc.AccountBankShutdown = new[] { -1000000f, -500000f, -100000f }[bank];
			sc.AccountBankTimeout = new[] { 365, 180, 90 }[bank];
			g.HQ.AccountBalance = new[] { 5000000, 3000000, 1500000 }[resources];
			g.HQ.children.Clear();
			sc.target.Add(new Balance(30000000f, "freegame_sctarget_balance") { langdata = new[] { GlobalTools.nf(30000000f) } });
			sc.target.Add(new FieldCount(5, "freegame_sctarget_fields") { langdata = new[] { "5" } });
			return g;
		}

		[Fact]
		public void FreeGameStartsFromTheTemplate()
		{
			GlobalTools.RandGen.Seed = 11;
			var g = CreateGameFromSettings(1, 1, 1, 1);
			GameControl.inst.Load(g);
			g.IsScenarioStart = false;

			Assert.Equal("custom", g.scenario.ScenarioID);
			Assert.Equal("custom", g.caption);
			Assert.True(g.IsFreeGame);
			Assert.InRange(g.mc["oil"].CurrentPrice, 70f, 90f);
			Assert.Equal(365, g.mc["oil"].history.Count);
			Assert.Equal(new[] { 3, 2 }, new[] { "am_texas", "eur_north" }.Select(r => g.scenario.worldmap[r].sites.Length));
			Assert.All(g.scenario.worldmap["am_texas"].sites, s => Assert.InRange(s.InitialReserve, 625000, 3000000));
			Assert.Equal(3000000, g.HQ.AccountBalance);
			Assert.Equal(-500000, GameScenario.active.AccountBankShutdown);
			Assert.Equal(new[] { typeof(Balance), typeof(FieldCount) }, g.HQ.targets.Select(t => t.GetType()));
			Assert.Null(g.CurrentCompany);

			var field = GameControl.inst.SetStartingPosition("am_texas", 2);
			Assert.Equal("Long Plain", field.name);
			Assert.Same(field, g.scenario.worldmap["am_texas"].sites[2].Owner);
			Play.Days(1);
			Assert.Equal(0, g.HQ.bankWatchLevel);
		}
	}
}
