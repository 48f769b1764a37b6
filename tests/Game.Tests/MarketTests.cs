using IndustryModel.Data;
using IndustryModel.Tool;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The world market window: the price, its curve and trend, and selling oil from storage.
	/// </summary>
	public class MarketTests
	{
		[Fact]
		public void OilIsSoldFromStorage()
		{
			Play.Producing();
			Company field = Play.Game.CurrentCompany;
			double stored = field.CommodityStorage, balance = Play.Game.HQ.AccountBalance;
			float price = Play.Game.mc["oil"].CurrentPrice;
			string win = Play.Run("click menu_market", "show");
			Assert.Contains("headline \"Oil world market\"", win);
			Assert.Contains("lblPrice \"" + GlobalTools.nf(price, "N2") + "\"", win);
			Assert.Contains("month0 \"JAN\"", win);
			Assert.Contains("lblTrend \"The Oil price ", win);
			Assert.Contains("lblStorage \"IN STORAGE: " + GlobalTools.nf(stored) + " BBL\"", win);
			// The amount starts at half the storage, within what can be sold today.
			int amount = System.Math.Min((int)(stored / 2), WindowMCP.inst.market.sellAmount.MaxValue);
			Assert.InRange(amount, 1, stored);
			Assert.Contains("inpMain [input \"" + amount + "\"]", win);
			Assert.Contains("btExecute [button]", win);

			string sold = Play.Run("click btExecute", "show");
			Assert.Equal(stored - amount, field.CommodityStorage, 1);
			Assert.Equal(balance + amount * price, Play.Game.HQ.AccountBalance, 1);
			Assert.Contains("lblStorage \"IN STORAGE: " + GlobalTools.nf(stored - amount) + " BBL\"", sold);
			Assert.Contains("inpMain [input \"0\"]", sold);
		}

		[Fact]
		public void TheFreeGamesCurveShowsAPriceForEachDay()
		{
			Play.Start();
			Play.Run("click btStart", "click btCreate", "wait 1", "click am_texas", "click btStartPos", "wait 5", "click menu_market");
			// The curve's year of prices made before the start: one a day, none kept twice.
			var history = Play.Game.mc["oil"].history;
			Assert.Equal(365, history.Count);
			for (int i = 1; i < history.Count; i++)
				Assert.NotEqual(history[i - 1], history[i]);
		}
	}
}
