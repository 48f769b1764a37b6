using System.Linq;
using IndustryModel.Data;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Public relations: the company's PR points split between public, market and government.
	/// </summary>
	public class PublicRelationsTests
	{
		[Fact]
		public void PointsAreSplitOnTheCompany()
		{
			Play.Career();
			// The team is bought as the player buys it: in the trader, under market opinion.
			Play.Run("click menu_buyunits");
			string trader = Play.Run(Enumerable.Repeat("click msProductionType/btNext", 8).Concat(new[] { "show" }).ToArray());
			Assert.Matches("label \"Market opinion\"(.|\n)*value \"PR team\"(.|\n)*value \"10 PR points\"", trader);
			Play.Run("click unit0/btBuy", "wait 0.1", "click pr_team/eventTrigger", "click bt0");
			Play.Days(7);
			MainCompany hq = Play.Game.HQ;
			Assert.Contains("lblTotalPoints \"10\"", Play.Run("click menu_pr", "show"));

			// The rest goes to the others: evenly while they have none, else in their ratio.
			Play.Run("click actPub/niValue/inpMain", "type 6", "key Return");
			Assert.Equal(new[] { 6f, 2f, 2f }, new[] { hq.PRPublic, hq.PRMarket, hq.PRGov });
			Play.Run("click actMarket/niValue/inpMain", "type \b5", "key Return");
			Assert.Equal(new[] { 3f, 5f, 2f }, new[] { hq.PRPublic, hq.PRMarket, hq.PRGov });

			string win = Play.Run("click PublicRelations/win/btClose", "click menu_pr", "show");
			Assert.Matches("actPub(.|\n)*input \"3\"(.|\n)*actMarket(.|\n)*input \"5\"(.|\n)*actGov(.|\n)*input \"2\"", win);
			Assert.Contains("minValue \"Needed: ", win);
			Assert.Contains("effectData \"Market: contract level ", win);
		}
	}
}
