using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IndustryModel.Data;
using IndustryModel.Tool;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Contracts: the offers, signing one, the planner's storage forecast, canceling with a penalty.
	/// </summary>
	public class ContractTests
	{
		[Fact]
		public void OfferIsBrowsedSignedForecastAndCanceledWithPenalty()
		{
			Play.Producing();
			Company field = Play.Game.CurrentCompany;
			var offers = Play.Game.contractmarket.contracts;
			string list = Play.Run("click menu_contracts", "show");
			Assert.Contains("lblMinMarket \"Market opinion is high enough\"", list);
			Assert.Contains("lblMinMarket \"Needs market opinion ", list);
			// sorted by the clicked header, highest first, then the other way
			Assert.Equal(offers.Select(c => c.PricePerUnit).OrderByDescending(p => p), Prices(Play.Run("click btLabelPrice", "show")));
			Assert.Equal(offers.Select(c => c.PricePerUnit).OrderBy(p => p), Prices(Play.Run("click btLabelPrice", "show")));
			// The offers the market opinion does not reach take no clicks.
			int locked = offers.FindIndex(c => c.opthres > field.OpinionMarket);
			Assert.StartsWith("no active object", OilPlayer.Host.Run("click oCLE " + (locked + 1)));

			int open = offers.FindIndex(c => c.opthres <= field.OpinionMarket);
			Contract offer = offers[open];
			string view = Play.Run("click oCLE " + (open + 1), "show");
			Assert.Contains("partner \"" + offer.PartnerName + "\"", view);
			Assert.Contains("btMainAction [button] \"Sign\"", view);
			Contract next = offers.Skip(open + 1).First(c => c.opthres <= field.OpinionMarket);
			Assert.Contains("partner \"" + next.PartnerName + "\"", Play.Run("click btNext", "show"));

			string signed = Play.Run("click btPrevious", "click btMainAction", "show");
			Assert.Contains("lblText \"Contract signed\\n\"", signed);
			Assert.Same(offer, field.contracts.Single());
			Assert.DoesNotContain(offer, offers);

			string active = Play.Run("click bt0", "click btSwitchView", "show");
			Assert.Contains("lblDailyAmount \"" + GlobalTools.nf(offer.DailyAmount) + " bbl a day\"", active);
			Assert.Contains("description \"" + GlobalTools.nf(offer.DailyAmount) + " bbl a day for " + offer.DurationDays + " days\"", active);
			// Production outgrows the contract: the weekly storage forecast rises until storage is full.
			float[] weeks = Regex.Matches(active, @"storage \[bar ([0-9.]+)\]").Cast<Match>().Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			Assert.True(weeks.Length > 2);
			Assert.Equal(weeks.OrderBy(w => w), weeks);
			Assert.Equal(1f, weeks.Last());

			double balance = Play.Game.HQ.AccountBalance;
			string confirm = Play.Run("click aCLE 1", "click btMainAction", "show");
			Assert.Contains("Penalty: " + GlobalTools.nf(offer.PenaltyCancelBefore) + " credits.", confirm);
			Play.Run("click bt1");
			Assert.Empty(field.contracts);
			Assert.Equal(balance - offer.PenaltyCancelBefore, Play.Game.HQ.AccountBalance, 1);

			// The planner lays the contracts by price, highest first: six long running ones and a short
			// one take the seven lanes, and the two that follow the short one keep to its lane.
			DateTime today = Play.Game.tc.CurrentTime.Date;
			// start in days, days, price
			var planned = new List<int[]> { new[] { 0, 10, 90 }, new[] { 41, 10, 50 }, new[] { 81, 10, 10 } };
			for (int i = 0; i < 6; i++) planned.Add(new[] { 0, 200, 100 });
			foreach (int[] d in planned)
				field.contracts.Add(new Contract { start = today.AddDays(d[0]), durationDays = d[1], endDate = today.AddDays(d[0] + d[1]), pricePerUnit = d[2] });
			Play.Run("click btLabelPrice");
			ContractPlannerEntry[] bars = WindowMCP.inst.activecontracts.planner.GetComponentsInChildren<ContractPlannerEntry>();
			Assert.Equal(9, bars.Length);
			Assert.Equal(7, bars.Select(b => b.transform.localPosition.y).Distinct().Count());
		}

		// The offers' prices in the order the list shows its rows (oCLE N is the Nth offer).
		static float[] Prices(string show)
		{
			return Regex.Matches(show, @"^ *oCLE (\d+)$", RegexOptions.Multiline).Select(m => Play.Game.contractmarket.contracts[int.Parse(m.Groups[1].Value) - 1].PricePerUnit).ToArray();
		}
	}
}
