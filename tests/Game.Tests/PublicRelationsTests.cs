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
			Play.Build("pr_team");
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
