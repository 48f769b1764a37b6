using IndustryModel.Data;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The region window: a region's licence, the three surveys of a site, the bank's limit on buying.
	/// </summary>
	public class RegionWindowTests
	{
		[Fact]
		public void LicenceThenThreeSurveysThenTheBankRefusesTheField()
		{
			Play.Career();
			MainCompany hq = Play.Game.HQ;
			string win = Play.Run("click menu_viewmap", "click eur_north", "show");
			Assert.Contains("accessRegionCost \"Licence: 4,000,000 credits\"", win);
			Assert.Contains("btSurvey [button disabled]", win);
			Assert.Contains("lblText \"Buy the licence for North Sea for 4,000,000 credits?\"", Play.Run("click btAccessRegion", "show"));
			win = Play.Run("click bt1", "show");
			Assert.True(hq.hasRegionAccess("eur_north"));
			Assert.Equal(1000000, hq.AccountBalance);
			Assert.DoesNotContain("btAccessRegion", win);
			Assert.Contains("capField \"Fjord Bay\"", win);

			Assert.Contains("Quick survey: 175,000", Play.Run("click btSurvey", "show"));
			win = Play.Run("click bt0", "click bt1", "show");
			Assert.Contains("stateField \"quick survey done\"", win);
			Assert.Contains("descriptionFieldData \"3,500,000 credits\\n1\\nsmall\\nhuge\\nexcellent\\n\"", win);
			// The quick survey is done: its button is off, the full survey is next.
			Assert.Contains("bt0 [button disabled] \"Quick survey\"", Play.Run("click btSurvey", "show"));
			win = Play.Run("click bt1", "click bt1", "show");
			Assert.Contains("stateField \"full survey done\"", win);
			Assert.Contains("\\n~ 1,", win);
			// The deep survey is asked for at once; it takes the balance below the bank's warning line.
			Assert.Contains("lblText \"Buy Deep survey for 875,000 credits?\\nCareful: your balance will fall below 0.\"", Play.Run("click btSurvey", "show"));
			win = Play.Run("click bt1", "show");
			Assert.Contains("stateField \"deep survey done\"", win);
			Assert.Contains("55 %", win);
			Assert.Contains("btSurvey [button disabled]", win);
			Assert.Equal(3, Play.Game.scenario.worldmap["eur_north"].sites[0].GetSurveyLevel("Player"));
			Assert.Equal(-575000, hq.AccountBalance);

			Assert.Contains("The bank will not let your balance fall to -1,000,000. This costs 3,500,000.", Play.Run("click btBuy", "show"));
			Play.Run("click bt0");
			Assert.Single(hq.children);
			Assert.Equal(-575000, hq.AccountBalance);
		}
	}
}
