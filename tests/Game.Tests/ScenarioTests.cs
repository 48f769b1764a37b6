using IndustryModel.Tool;
using OilPlayer;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The scenario's goals and score windows, and the HUD: the mission time, the company bar with its
	/// links, the opinions' effects.
	/// </summary>
	public class ScenarioTests
	{
		[Fact]
		public void GoalsAndScoreFollowTheGameAndAMetGoalCounts()
		{
			string hud = Play.Career();
			Assert.Contains("missionTimeLeft \"Time left: 36 months\"", hud);
			Assert.Matches("lblName \"Dry Creek\"(.|\n)*lblCredits \"5,000,000\"(.|\n)*lblRegion \"Texas\"", hud);
			Assert.Matches("effect \"Public: average wage (.|\n)*effect \"Market: contract level (.|\n)*effect \"Government: delivery time ", hud);
			foreach (string link in new[] { "btName CompanyData", "btProduction ProductionOverview", "btStorage MarketWindow", "btCredits TradeAccounts" })
			{
				Play.Run("click " + link.Split(' ')[0]);
				Assert.NotNull(Host.Find(link.Split(' ')[1] + "/win"));
				Play.Run("key Escape");
			}
			string goals = Play.Run("click menu_scenario", "show");
			Assert.Contains("lblDetailState \"Balance now: 5,000,000\"", goals);
			Assert.DoesNotContain("DONE", goals);
			string score = Play.Run("click menu_sscore", "show");
			Assert.DoesNotContain("headline \"Texas Tea\"", score);
			Assert.Contains("caption \"100 points for goal 2\"", score);
			Assert.Contains("caption \"1 points for every 100,000 above 5,000,000\"", score);
			Assert.Contains("lblTotal \"183\"", score);

			// A balance above the goal: the goal is done, the balance rule scores.
			Play.Game.HQ.ModifyAccountBalance(ReportGroup.specialincome, 4000000f);
			Play.Run("key Alpha1", "wait 1");
			Assert.Contains("score \"40\"", Play.Show());
			goals = Play.Run("click menu_scenario", "show");
			Assert.Contains("lblState \"DONE\"", goals);
			Assert.Contains("lblState \"OPEN\"", goals);
		}
	}
}
