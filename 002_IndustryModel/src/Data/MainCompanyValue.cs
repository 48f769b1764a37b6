using System;
using System.Linq;
using System.Text;
using IndustryModel.Scenario;

namespace IndustryModel.Data
{
	/// <summary>
	/// Evaluates a MainCompany into a predictable monetary value
	/// </summary>
	public class MainCompanyValue
	{
		/// <summary>
		/// Positive cash counts at 20%, while debt counts in full.
		/// </summary>
		private const float CashEvaluationFactor = .2f;
		private const float BuildingEvaluationFactor = .75f;
		private const float ReserveEvaluationFactorOwned = .35f;
		private const float ReserveEvaluationFactorExplored = .05f;
		/// <summary>
		/// Each unowned field counts this flat amount when it has not been surveyed far enough.
		/// </summary>
		private const float UnexploredFieldValue = 1000000f;

		//Values to display, hence public with private set
		public float Cash { get; private set; }
		public float OilFields { get { return OilFieldsBuildings + OilFieldsReserve; } }
		public float OilFieldsBuildings { get; private set; }
		public float OilFieldsReserve { get; private set; }
		public float Licences { get; private set; }
		public float MarketOpinionMult { get; private set; }
		public float DifficultyMult { get; private set; }
		/// <summary>
		/// The value is the sum of the parts, multiplied by the opinion and difficulty factors. For
		/// example, (1,000,000 + 500,000 + 0) × 1.25 × 1 = 1,875,000.
		/// </summary>
		public float TotalValue { get { return (Cash + OilFields + Licences) * MarketOpinionMult * DifficultyMult; } }

		//Helpers
		MainCompany mc;
		GameScenario gs;
		StringBuilder log;

		/// <summary>
		/// Constructor with initial update
		/// </summary>
		/// <param name="maincom">Target maincompany</param>
		/// <param name="scen">Scenario (for win condition values)</param>
		/// <param name="MarketPrice">current price of commodity</param>
		public MainCompanyValue(MainCompany maincom, GameScenario scen, float MarketPrice)
		{
			mc = maincom; gs = scen;
			UpdateCompanyValue(MarketPrice);
		}

		/// <summary>
		/// Update CompanyValue to current player situation
		/// </summary>
		/// <param name="MarketPrice">current price of commodity</param>
		public void UpdateCompanyValue(float MarketPrice, bool dolog=false)
		{
			// A new log is started on every update, so only the latest calculation is kept.
			log = new StringBuilder();
			log.AppendFormat("Updating CompanyValue of {0}, Market Price {1}\n", mc.name, MarketPrice.ToString());
			UpdateCash();
			UpdateOilFields(MarketPrice);
			UpdateLicences(MarketPrice); //Currently, only count further licences as value (no value for currently owned sites)
			// Market opinion 20 gives ×1.25, and -80 gives ×0. Below -80 the value turns negative.
			MarketOpinionMult = 1 + mc.OpinionMarket / 80;
			DifficultyMult = 1;
			log.AppendFormat("Gross Company Value: {0}\n", Tool.GlobalTools.nf(TotalValue, "N0"));
			log.AppendFormat("\tCash:{0}\n\tFields:{1}\n\tLicences:{2}\n",
				Tool.GlobalTools.nf(Cash, "N0").PadLeft(15),
				Tool.GlobalTools.nf(OilFields, "N0").PadLeft(15),
				Tool.GlobalTools.nf(Licences, "N0").PadLeft(15));
			log.AppendFormat("\tMarket Multiplier:{0}\n\tDiff Multiplier:{1}\n",
				Tool.GlobalTools.nf(MarketOpinionMult, "0%").PadLeft(15),
				Tool.GlobalTools.nf(DifficultyMult, "0%").PadLeft(15));
			if (dolog) Tool.GlobalTools.LogInfo(log.ToString());
		}

		/// <summary>
		/// Update cash value (calc of all cash evaluation factors etc)
		/// </summary>
		public void UpdateCash()
		{
			if (mc.AccountBalance > 0) Cash = (float)mc.AccountBalance * CashEvaluationFactor;
			else Cash = (float)mc.AccountBalance;
			log.AppendFormat("Evaluating Cash {0}, Base {1}\n", Tool.GlobalTools.nf(Cash, "N0"), Tool.GlobalTools.nf(mc.AccountBalance, "N0"));
		}

		/// <summary>
		/// Count oilfield values for all existing oilfields, including building value and reserve evaluation factor
		/// </summary>
		/// <param name="MarketPrice">Current oil price for reserve value calculations</param>
		public void UpdateOilFields(float MarketPrice)
		{
			OilFieldsBuildings = 0;
			OilFieldsReserve = 0;
			float tmpval;
			MapSite owned;
			// Survey data is read under the owner's name, so it must match the key the surveys
			// were stored under.
			string playername = mc.owner.name;
			foreach (Company cc in mc.children)
			{
				log.AppendFormat("Evaluating OilField {0}\n", cc.name);
				tmpval = 0;
                foreach (Unit.SingleUnit s in cc.units)
                {
                    tmpval += s.BasePrice;
				}
				// Buildings count at 75% of their base price. The logged figure is the running
				// total over all fields, not this field alone.
				OilFieldsBuildings += tmpval * BuildingEvaluationFactor;
				log.AppendFormat("\tBuilding value {0}, from BaseValue {2} in {1} Buildings\n", Tool.GlobalTools.nf(OilFieldsBuildings, "N0"), cc.units.Count, Tool.GlobalTools.nf(tmpval, "N0"));
				//Count reserve if reserve is finite
				owned = gs.MapsiteForCompany(cc);
				if (owned != null)
				{
					if (gs.DepletingReserve)
					{
						float Surv = owned.GetSurveyData(playername).SurveyMin;
						tmpval = Surv - (float)cc.site.ResourceExtracted;
						if (tmpval > 0)
						{
							OilFieldsReserve += tmpval * MarketPrice * ReserveEvaluationFactorOwned;
							log.AppendFormat("\tReserve Value {0} at Reserve {1}\n", Tool.GlobalTools.nf(tmpval * MarketPrice * ReserveEvaluationFactorOwned, "N0"), Tool.GlobalTools.nf(tmpval, "N0"));
						}
						else log.AppendFormat("\tField is depleted Surv {0}, extracted {1}, CRes {2}\n", Tool.GlobalTools.nf(Surv, "N0"), Tool.GlobalTools.nf(cc.site.ResourceExtracted, "N0"), Tool.GlobalTools.nf(cc.site.CurrentReserve, "N0"));
					}
					else log.AppendLine("\tUnlimited reserve, not evaluating");
				}
				else log.AppendLine("\tMapsite not found");
			}
		}

		/// <summary>
		/// Count licence value: unexplored fields in licences: UnexploredFieldValue each, explored fields: minimum survey estimate * market price * evaluation factor
		/// </summary>
		public void UpdateLicences(float MarketPrice)
		{
			Licences = 0;
			log.AppendLine("Evaluating Licences");
			float tmpval;
			string me = mc.owner.name;
			foreach (string regid in gs.worldmap.Keys)
			{
				if (mc.hasRegionAccess(regid))
				{
					log.AppendFormat("\tEvaluating Region Licence {0}\n", Loca.Get("region_" + regid));
					tmpval = 0f;
					Region r = gs.worldmap[regid];
					for (int i = 0; i < r.sites.Length; i++)
					{
						MapSite ms = r.sites[i];
						if (ms.Owner == null)
						{
							if (gs.DepletingReserve)
							{ //Reserve is a thing
								// With depleting reserves a field needs survey level 2 to be
								// valued by its estimate, and counts at 5% of estimate times
								// price.
								if (ms.GetSurveyLevel(me) < 2)
								{
									tmpval += UnexploredFieldValue;
									log.AppendFormat("\t\tField {0} is unexplored, adding {1} for Value\n", ms.GetCaption(i), Tool.GlobalTools.nf(UnexploredFieldValue, "N0"));
								}
								else
								{
									float surv = ms.GetSurveyData(me).SurveyMin;
									tmpval += surv * MarketPrice * ReserveEvaluationFactorExplored;
									log.AppendFormat("\t\tField {0} is explored, adding {1} for SurveyMin {2} Bbl\n", ms.GetCaption(i), Tool.GlobalTools.nf(surv * MarketPrice * ReserveEvaluationFactorExplored, "N0"), Tool.GlobalTools.nf(surv, "N0"));
								}
							}
							else
							{ //Arcade, no Reserve and Surveys limitation
								// Without depletion only level 3 counts as explored. The value
								// then depends on how far the field's yield is above the commodity
								// minimum, plus 1, so a field at the minimum yield still counts
								// once.
								if (ms.GetSurveyLevel(me) < 3)
								{
									tmpval += UnexploredFieldValue;
									log.AppendFormat("\t\tField {0} is unexplored, adding {1}\n", ms.GetCaption(i), Tool.GlobalTools.nf(UnexploredFieldValue, "N0"));
								}
								else
								{
									//No matter what price, count only difference in yield (add 1 to get at least value any yield > none)
									float yieldBonus = UnexploredFieldValue * ((ms.InitialYield - ms.commodity.yield.min) + 1);
									tmpval += yieldBonus;
									log.AppendFormat("\t\tField {0} is explored and reserve unlimited, adding {1} for Value of Yield {2}\n", ms.GetCaption(i), Tool.GlobalTools.nf(yieldBonus, "N0"), ms.InitialYield);
								}
							}
						}
						else log.AppendFormat("\t\tField {0} is occupied, no value\n", ms.GetCaption(i));
					}
					log.AppendFormat("\tTotal Value: {0}\n\t----\n", Tool.GlobalTools.nf(tmpval, "N0"));
					Licences += tmpval;
				}
			}
			log.AppendFormat("Total Licences Value: {0}\n", Tool.GlobalTools.nf(Licences, "N0"));
		}

	}
}
