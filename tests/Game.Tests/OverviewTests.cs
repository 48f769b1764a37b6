/*
 * Builds a drill rig in a new career field, then reads the production chain overview and the
 * other-costs overview that the HUD's safety button opens. Each step's row is matched by its
 * capacity, load and analysis.
 */
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The field's overviews: the production chain and the other costs.
	/// </summary>
	public class OverviewTests
	{
		[Fact]
		public void OverviewsShowTheChainAndTheCostsOfTheFieldsUnits()
		{
			Play.Career();
			Play.Build("drill_rig");
			string chain = Play.Run("click menu_productionoverview", "show");
			Assert.Contains("yieldInfo \"Yield 60.00%: 0 bbl a day\"", chain);
			// With only the rig, detonation has 3,000 capacity and no load. Collection and storage
			// have none, so storage reports full.
			Assert.Matches("pdDetonation\\s+lblCapacity \"3,000\"\\s+lblLoad \"0\"\\s+lblAnalysis \"Part of this capacity is unused.\"", chain);
			Assert.Matches("pdCollection\\s+lblCapacity \"0\"", chain);
			Assert.Matches("pdStorage\\s+lblCapacity \"0\"\\s+lblLoad \"0\"\\s+lblAnalysis \"Storage is full.\"", chain);

			// The HUD's safety bar opens the other costs.
			string costs = Play.Run("click btSafety", "show");
			Assert.DoesNotContain("pdDetonation", costs);
			// The costs view holds no production rows. Safety, with a capacity of 0 against a load
			// of 3, is named as the limit.
			Assert.Matches("pdcPeople\\s+lblCost \"18,000\"\\s+lblCapacity \"0\"\\s+lblLoad \"6\"", costs);
			Assert.Matches("pdcSafety\\s+lblCost \"0\"\\s+lblCapacity \"0\"\\s+lblLoad \"3\"\\s+lblAnalysis \"This step limits your production.\"", costs);
			Assert.Matches("pdcPR\\s+lblCost \"0\"\\s+lblCapacity \"0\"\\s+lblLoad \"180\"", costs);
		}
	}
}
