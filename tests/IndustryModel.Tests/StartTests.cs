/*
 * Checks that base data and the English texts load, then walks the start flow. It covers a
 * scenario loaded without a site, claiming one with SetStartingPosition, the calls that are
 * refused, and the tutorial, which begins with its field already claimed.
 */
using System.Linq;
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
			// LoadBase makes the new instance BaseGameData.inst.
			Assert.Same(bgd, BaseGameData.inst);
			Assert.Equal("Texas Tea", bgd.scenario["career01"].Caption);
			// An unknown key comes back unchanged.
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
			// The HQ gets its own copies of the scenario targets.
			Assert.NotSame(g.scenario.Targets[0], g.HQ.targets[0]);
			Assert.NotEqual("hq", g.HQ.name);
			Assert.Equal(5000000, g.HQ.AccountBalance);
			Assert.Equal(GlobalTools.worldregions.OrderBy(k => k), g.scenario.worldmap.Keys.OrderBy(k => k));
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
			// Claiming a site leaves the 5000000 balance as it was, and once a field exists
			// another claim returns null.
			Assert.Equal(5000000, g.HQ.AccountBalance);
			Assert.Null(GameControl.inst.SetStartingPosition("am_texas", 0));

			g = Play.Start("career01", null);
			// Index 7 and an unknown region each return null and log one error; Start cleared the
			// list beforehand.
			Assert.Null(GameControl.inst.SetStartingPosition("am_texas", 7));
			Assert.Null(GameControl.inst.SetStartingPosition("atlantis", 0));
			Assert.Equal(2, Play.Errors.Count);
			Assert.Empty(g.HQ.children);

			g = Play.Start("tutorial", null);
			Assert.True(g.IsTutorial);
			Assert.Equal(GlobalTools.worldregions.Length, g.scenario.worldmap.Count);
			Assert.Same(g.HQ.children.Single(), g.CurrentCompany);
			Assert.Equal("Dry Creek", g.CurrentCompany.name);
			Assert.Equal(4, g.CurrentCompany.units.Count);
			Assert.Same(g.CurrentCompany, g.scenario.worldmap["am_texas"].sites[0].Owner);
			// the tutorial's field lacks only a pump (TutorialControl: storage 300 after the pump)
			Assert.Equal(0f, g.CurrentCompany.RawProduction);
			// Buying the pump and one day of pumping fill storage to at least 300.
			Play.Build(g.CurrentCompany, "pumpe_pferd");
			Play.Days(1);
			Assert.True(g.CurrentCompany.CommodityStorage >= 300);
		}
	}
}
