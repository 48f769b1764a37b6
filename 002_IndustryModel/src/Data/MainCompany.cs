using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IndustryModel.Event;
using IndustryModel.Report;
using IndustryModel.Scenario;
using IndustryModel.Tool;
using IndustryModel.Unit;

namespace IndustryModel.Data
{
	/// <summary>
	/// Headquarters company: it owns no field itself but aggregates production, maintenance,
	/// contracts and storage over its registered children, and it is its own parent.
	/// </summary>
	public class MainCompany : Company
	{
		/// <summary>
		/// Children of this company
		/// </summary>
		[XmlIgnore]
		public List<Company> children;

		/// <summary>
        /// The Global effects set by service buildings
		/// </summary>
		private EffectList globalEffects;

		/// <summary>
		/// Local reference to the game scenario
		/// Set by OnLoaded()
		/// </summary>
		GameScenario gs;

		/// <summary>
		/// The informations this company has access to
		/// </summary>
		public SerializableStringDictionary<RegionCompanyData> regionData;

		/// <summary>
		/// The evaluation of the company
		/// One of the key values for gameover determination,
		/// Will be updated by game AdvanceTime()
		/// </summary>
		[XmlIgnore]
		public MainCompanyValue evaluation;

		/// <summary>
		/// Register a child company
		/// </summary>
		/// <param name="c"></param>
		public void RegisterChild(Company c)
		{
			// Duplicate registration is logged and ignored, so a child appears at most once and
			// its parent is not reassigned a second time.
			if (!children.Contains(c))
			{
				c.parent = this;
				children.Add(c);
			}
			else GlobalTools.LogWarning("HQ: Multiple Registering of Company " + c.ToString());
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public MainCompany() : base()
		{
			// Children are not serialized, so this list starts empty and must be refilled through
			// RegisterChild after loading.
			children = new List<Company>();
			regionData = new SerializableStringDictionary<RegionCompanyData>();
			// The HQ is its own parent, so any walk up the parent chain ends here.
			parent = this;
            globalEffects = new EffectList();
		}

		/// <summary>
		/// Called after deserialized from scratch or savegame, sets up the HQ site and runs the sanity check
		/// </summary>
		/// <param name="g"></param>
		public override void OnLoaded(Game g)
		{
			base.OnLoaded(g);
			gs = g.scenario;
			// A fresh start has no site yet; the HQ gets a placeholder site with commodity "hq",
			// which is the only commodity UnitAllowed accepts.
			if (site == null)
			{
				//HQ is started, choose country
				site = new CompanySite();
				site.CommodityID = "hq";
			}
			// The sanity check runs after gs is set and the site exists, because it reads child
			// sites and rebuilds the global effects.
			SanityCheck();
		}

        /// <summary>
        /// Lazily creates the evaluation on first call (its constructor already computes a value),
        /// and afterwards only refreshes it with the current market price.
        /// </summary>
        public double UpdateCompanyValue(bool dolog = false)
        {
            float MarketPrice = GameControl.inst.game.CurrentMainCommPrice;
            if (evaluation == null) evaluation = new MainCompanyValue(this, gs, MarketPrice);
            else evaluation.UpdateCompanyValue(MarketPrice, dolog);
            GlobalTools.LogInfo("MC.CompanyVal: Current Company Value: " + evaluation.TotalValue);
            return evaluation.TotalValue;
        }

		/// <summary>
		/// Iterates all children and checks if the company is supposed to have their region access
		/// Then adds the region access
		/// </summary>
		public void SanityCheck()
		{
			string chcklog = "";
			foreach (Company ch in children)
			{
				chcklog += "Checking Child company of region " + ch.site.Region + "\n";
				// A child sitting in a region without access gets access granted, either by adding
				// a new licence entry or by turning on the existing one.
				if (!hasRegionAccess(ch.site.Region))
				{
					RegionCompanyData RegDat;
					if (!regionData.TryGetValue(ch.site.Region, out RegDat))
					{
						chcklog += "Nothing there yet, adding\n";
						regionData.Add(ch.site.Region, new RegionCompanyData(true, ch.site.Region));
					}
					else
					{
						chcklog += "Licence is there, verifying access\n";
						RegDat.hasAccess = true;
					}
				}
			}
			GlobalTools.LogInfo("MAINCOMP Sanitycheck:\n" + chcklog);
			RecheckGlobalEffects();
		}

		/// <summary>
		/// Sums up global reports
		/// </summary>
		public void SumUpReporting()
		{
			// Each HQ report is filled from the first child report with the same date; if a child
			// has more reports on that date, the later ones are ignored.
			foreach (FinancialReport fr in reports)
			{
				//Go thru all reports, find FinancialReports where date == fd.date and regionReport is null
				//Sum them all up for all ReportGroups, save them as sum for this Report
				List<FinancialReport> fl = new List<FinancialReport>();
				foreach (Company childcom in children)
				{//Get Accounts for all report to add up
					FinancialReport[] fa = childcom.reports.Where(x => x.date == fr.date).ToArray();
					if (fa.Length > 0) fl.Add(fa[0]);
				}
				foreach (ReportGroup rg in Enum.GetValues(typeof(ReportGroup)))
				{
					// Groups whose name starts with "overall" are skipped here, so only the basic
					// groups are copied up from the children.
					if (!rg.ToString().StartsWith("overall"))
					{
						double Sum = 0;
						double lsum;
						foreach (FinancialReport subFR in fl)
						{
							if (subFR.sum.TryGetValue(rg.ToString(), out lsum)) Sum += lsum;
						}
						// Zero sums are not written, so a group with nothing to report is left out
						// of the HQ report rather than stored as zero.
						if (Sum != 0) fr.AddSum(rg, Sum);
					}
				}
			}
		}

        /// <summary>
        /// Checks global effects again
        /// </summary>
        public void RecheckGlobalEffects()
        {
            // The effects are rebuilt from scratch, so a building that was sold or stopped loses
            // its effect without any explicit removal.
            globalEffects.Reset();
            foreach (Building su in units)
            {
                if (!(su == null) && su.IsOperational)
                {
                    globalEffects.AddBuildingEffect(su);
                }
            }
            GlobalTools.LogInfo("MAINCOMP: Checking global Effects reveals " + globalEffects.effect.Count + " active effects");
        }

		/// <summary>
		/// Checks if region access is granted by player
		/// </summary>
		/// <param name="region">The region to check</param>
		/// <returns>Bool if region access is there</returns>
		public bool hasRegionAccess(string region)
		{
			// An unknown region counts as no access; a stored entry can also exist with access
			// turned off.
			RegionCompanyData ret;
			if (regionData.TryGetValue(region, out ret)) return ret.hasAccess;
			else return false;
		}

		/// <summary>
		/// Check region has company in it
		/// </summary>
		/// <param name="region">Name of region</param>
		/// <returns>Is company in it?</returns>
		public bool hasRegionCompany(string region)
		{
			foreach (Company c in children)
			{
				if (c.site.Region == region) return true;
			}
			return false;
		}

		/// <summary>
		/// Check how many companies there are in a region
		/// </summary>
		/// <param name="region">Name of region</param>
		/// <returns>Number of operational Companies</returns>
		public int regionCompanyCount(string region)
		{
			// All children in the region are counted, whether active or not.
			return (from c in children where c.site.Region == region select c).Count();
		}

		/// <summary>
		/// Shouldn't be needed anywhere but kept native for possible future usage
		/// </summary>
		/// <returns>Number of regions with access</returns>
		public int regionAccessCount()
		{
			int i = 0;
			foreach (RegionCompanyData r in regionData.Values)
			{
				if (r.hasAccess) i++;
			}
			return i;
		}

		/// <summary>
		/// Calculate and add a friendlyness modifier to all public entities depending on which operational oil fields there are in a region
		/// </summary>
		/// <returns>The political change</returns>
		public override float OpinionGovReq
		{
			get
			{
				float f = 0f;
				foreach (Company ccc in children)
				{
					// Only active children count: each unit of their people usage takes 10 off the
					// opinion. For example, usage of 3 gives -30.
					if (ccc.active) f += ccc.GetSum(Resource.people, false, true, true, true) * -10f;
				}
				return f;
			}
		}

        /// <summary>
        /// Market and public requirements reuse the government value, so all three are the same
        /// number.
        /// </summary>
        public override float OpinionMarketReq
        {
            get { return this.OpinionGovReq; }
        }

        public override float OpinionPublicReq
        {
            get { return this.OpinionGovReq; }
        }

		/// <summary>
		/// Needs override as parent is get only
		/// Set all invalid
		/// </summary>
		/// <param name="deltaPub"></param>
		/// <param name="deltaMarket"></param>
		/// <param name="deltaGov"></param>
		protected override void OpinionMod(float deltaPub, float deltaMarket, float deltaGov)
		{
			// Every opinion delta is ignored and all three opinions are reset to zero.
			OpinionGov = 0f;
			OpinionMarket = 0f;
			OpinionPublic = 0f;
		}

		/// <summary>
		/// Needs a different version as parent is get only
		/// </summary>
		/// <param name="delta"></param>
		/// <param name="which"></param>
		public override void OpinionMod(float delta, Resource which)
		{
			OpinionMod(0, 0, 0);
		}

		/// <summary>
		/// Buys a survey report for a singe site in a region
		/// </summary>
		/// <param name="level">Level of survey buying, can be 1, 2 or 3</param>
		/// <param name="site">the mapsite</param>
		public void BuySurvey(int level, MapSite site)
		{
            // Level 0 is a no-op. Level N charges SurveyCost[N-1], so any level above 3 would
            // index past the array.
            if (gameover || level == 0) return;
			site.SetSurveyLevel(ownername, level);
			// The cost is charged after the survey level is set, with no check on the balance, so
			// the account may go negative.
			this.ModifyAccountBalance(ReportGroup.specialcost, -site.SurveyCost[level - 1]);
			RaiseDataUpdate();
		}

		/// <summary>
		/// Creates a new Company in the main company
		/// </summary>
		/// <param name="site"></param>
		/// <returns></returns>
		public Company AddCompany(Game g, MapSite site, string initialName)
		{
			// The new company is linked to this HQ through parent but not added to children here,
			// so it only counts in the sums once RegisterChild is called.
			Company c = new Company();
			c.AssignMapSite(site);
			c.name = initialName;
			c.parent = this;
			c.PlayerName = this.PlayerName;
			c.AverageSalary = this.AverageSalary;
			// OnLoaded runs before the company joins the game list and before the site records its
			// owner.
			c.OnLoaded(g);
			g.companies.Add(c);
			site.OwnedBy = this.PlayerName;
			site.Owner = c;
			return c;
		}

		/// <summary>
		/// Buys the site and creates a new Company in the main company
		/// </summary>
		/// <param name="site"></param>
		/// <returns></returns>
		public Company BuySite(Game g, MapSite site, string initialName)
		{
			// The price is charged before the site is claimed, and no check on the balance is
			// made.
			if (gameover) return null;
			this.ModifyAccountBalance(ReportGroup.specialcost, -site.BuyPrice);
			return ClaimSite(g, site, initialName);
		}

		/// <summary>
		/// Claims the site and creates a new Company in the main company
		/// </summary>
		/// <param name="site"></param>
		/// <returns></returns>
		public Company ClaimSite(Game g, MapSite site, string initialName)
		{
			if (gameover) return null;
			Company c = AddCompany(g, site, initialName);
			CheckTargets();
			CheckGameover();
			RaiseDataUpdate();
			return c;
		}

		/// <summary>
		/// Chooses start site as starting out and unlocks the region that start site belongs to
		/// </summary>
		/// <param name="regionid">ID of starting region (us, content)</param>
		/// <param name="siteid">ID of site in region (0, 1, 2)</param>
		/// <returns></returns>
		public Company SetStartSite(Game g, string regionid, int siteid)
		{
			// A start site can only be chosen while the HQ has no children and the game is not
			// over.
			if (gameover || children.Count > 0) return null;
			MapSite site = null;
			// A bad region or site index is logged and gives null instead of throwing.
			try
			{
				site = g.scenario.worldmap[regionid].sites[siteid];
			}
			catch (Exception e)
			{
				GlobalTools.LogError("HQ: Error choosing Start Site " + regionid + "." + siteid + ": " + e.Message);
				return null;
			}
			// Site index 0 maps to "field1", so the name key counts from 1.
			string name = Loca.Get("region_" + regionid + "_field" + (siteid + 1));
			SetRegionAccess(regionid);
			return AddCompany(g, site, name);
		}

		private void SetRegionAccess(string regid)
		{
			RegionCompanyData r;
			if (regionData.TryGetValue(regid, out r)) r.hasAccess = true;
			else regionData.Add(regid, new RegionCompanyData(true, regid));
			CheckTargets();
			CheckGameover();
			RaiseDataUpdate();
		}

		/// <summary>
		/// Buys the license for a region
		/// </summary>
		/// <param name="reg">Regionid to buy</param>
		public void BuyRegionAccess(Region reg)
		{
            // Buying again, or after game over, does nothing and charges nothing.
            if (hasRegionAccess(reg.id) || gameover) return;
            this.ModifyAccountBalance(ReportGroup.specialcost, -reg.AccessCost);
			SetRegionAccess(reg.id);
		}

		/// <summary>
		/// Calculation of the raw amount of a resource generated in all companies of the Region
		/// </summary>
		/// <param name="region">The name of the regio</param>
		/// <param name="which">The resource to check</param>
		/// <param name="addPositive">Add positive (generating) buildings (default true)</param>
		/// <param name="addNegative">Add negative (using) buildings (default true)</param>
		/// <param name="includeInoperational">Add inoperational buildings (default false)</param>
		/// <returns>Sum of the resource</returns>
		public override float GetSum(Resource which, bool addPositive = true, bool addNegative = true, bool includeInoperational = false, bool regionSum = true)
		{
			float sum = 0;
			// The false in the last argument asks each child for its own figure and not a region
			// total, so a region is not counted once per child in it.
			foreach (Company ccc in children) sum += ccc.GetSum(which, addPositive, addNegative, includeInoperational, false);
			return sum;
		}

		/// <summary>
		/// Calculation of the amount of material used in maintenance in all companies of the Region
		/// </summary>
		/// <param name="region">The name of the regio</param>
		/// <param name="which">The resource to check</param>
		/// <param name="addPositive">Add positive (generating) buildings (default true)</param>
		/// <param name="addNegative">Add negative (using) buildings (default true)</param>
		/// <param name="includeInoperational">Add inoperational buildings (default false)</param>
		/// <returns>Sum of the resource</returns>
		public override float GetMaintSum(Resource which, bool addPositive = true, bool addNegative = true, bool includeInoperational = false)
		{
			float sum = 0;
			foreach (Company ccc in children) sum += ccc.GetMaintSum(which, addPositive, addNegative, includeInoperational);
			return sum;
		}

		/// <summary>
		/// Shorthand for Company.RawProduction
		/// </summary>
		/// <returns>Total of local production in world</returns>
		public override float RawProduction
		{
			get
			{
				float sum = 0;
				foreach (Company ccc in children) sum += ccc.RawProduction;
				return sum;
			}
		}

		/// <summary>
		/// Shorthand for Company.Production
		/// </summary>
		/// <returns>Total of production</returns>
		public override float Production
		{
			get
			{
				float sum = 0;
				foreach (Company ccc in children) sum += ccc.Production;
				return sum;
			}
		}

		/// <summary>
		/// Different version as parent is get only for underlying
		/// </summary>
		/// <param name="r"></param>
		/// <param name="delta"></param>
		public void ModifyAccountBalanceDirect(ReportGroup r, float delta)
		{
			ModifyAccountBalance(r, delta);
		}
		

		/// <summary>
		/// Shorthand for Company.EffectiveProduction
		/// </summary>
		/// <returns>Total of production</returns>
		public override float EffectiveProduction
		{
			get
			{
				float sum = 0;
				foreach (Company ccc in children) sum += ccc.EffectiveProduction;
				return sum;
			}
		}

        /// <summary>
        /// The total only counts main-commodity storage in regions that have access. Writing to it
        /// is refused, and the refusal is logged unless the game is loading.
        /// </summary>
        public override double CommodityStorage
        {
            get
            {
                double tmp = 0;
                if (regionData != null)
                {
                    foreach (RegionCompanyData rcd in regionData.Values)
                    {
                        if (rcd.hasAccess && rcd.commodityStorage.ContainsKey(GameControl.inst.game.MainCommID)) tmp += rcd.commodityStorage[GameControl.inst.game.MainCommID];
                    }
                }
                return tmp;
            }
            set
            {
                if (!loading) GlobalTools.LogError("Trying to set global commodity storage; not allowed!");
            }
        }

        /// <summary>
        /// This getter creates an entry with access off for an unknown region, so reading has the
        /// side effect of adding to regionData.
        /// </summary>
        public double GetRegionStorage(string region, string commid)
        {
            RegionCompanyData rcd;
            if (!regionData.TryGetValue(region, out rcd))
            {
                rcd = new RegionCompanyData(false, region);
                regionData.Add(region, rcd);
            }
            return rcd.GetStorage(commid);
        }

        public void SetRegionStorage(string region, string commid, double val)
        {
            RegionCompanyData rcd;
            if (!regionData.TryGetValue(region, out rcd))
            {
                rcd = new RegionCompanyData(false, region);
                regionData.Add(region, rcd);
            }
            rcd.SetStorage(commid, val);
        }

        /// <summary>
        /// As with storage, reading an unknown region adds an entry with access off.
        /// </summary>
        public double GetRegionSold(string region)
        {
            RegionCompanyData rcd;
            if (!regionData.TryGetValue(region, out rcd))
            {
                rcd = new RegionCompanyData(false, region);
                regionData.Add(region, rcd);
            }
            return rcd.logCommSold;
        }

        internal void SetRegionSold(string region, double val)
        {
            RegionCompanyData rcd;
            if (!regionData.TryGetValue(region, out rcd))
            {
                rcd = new RegionCompanyData(false, region);
                regionData.Add(region, rcd);
            }
            rcd.logCommSold = val;
        }

        /// <summary>
        /// As with storage, reading an unknown region adds an entry with access off.
        /// </summary>
        public double GetRegionContract(string region)
        {
            RegionCompanyData rcd;
            if (!regionData.TryGetValue(region, out rcd))
            {
                rcd = new RegionCompanyData(false, region);
                regionData.Add(region, rcd);
            }
            return rcd.logCommContracts;
        }

        internal void SetRegionContract(string region, double val)
        {
            RegionCompanyData rcd;
            if (!regionData.TryGetValue(region, out rcd))
            {
                rcd = new RegionCompanyData(false, region);
                regionData.Add(region, rcd);
            }
            rcd.logCommContracts = val;
        }

		/// <summary>
		/// Advance one timestep, this does reporting, unit updates and the global company PR
		/// </summary>
		/// <param name="delta">Totaltimedelta in seconds in the gametime passed since last AdvanceTime() call</param>
		internal override void AdvanceTime(float delta, Game game)
		{
			if (gameover) return;
			//timeFact is used as a quickfix for making the PR work less fluctuating
			float timeFact = delta / 86400f;
            ctime = game.tc.CurrentTime;
            // The current time is stored first, because the report period check and the daily
            // reset below both depend on it.
            CheckReportPeriod();
            //Step due days: Reset commodity sold since last count 
            if (ctime.Day != lastCommoditySoldReset.Day ||
                ctime.Month != lastCommoditySoldReset.Month ||
                ctime.Year != lastCommoditySoldReset.Year)
            {
                // The sold and contract counters of every region are reset once each calendar day,
                // on the first step after the date changes.
                lastCommoditySoldReset = ctime;
                foreach (RegionCompanyData rcd in regionData.Values)
                {
                    rcd.logCommContracts = 0;
                    rcd.logCommSold = 0;
                }
            }
			
			// Units are updated before PR, and the targets and game-over checks run last so they
			// see this step's state.
			UnitUpdate(delta, MaintenanceCoverage);
			HandlePR(timeFact);

			CheckTargets();
			CheckGameover();
			RaiseDataUpdate();
		}

        public override float ContractSum
        {
            get
            {
                float sum = 0;
                foreach (Company ccc in children) sum += ccc.ContractSum;
                return sum;
            }
        }

        public int ContractCount
        {
            get
            {
                int tmp = 0;
                foreach (Company ccc in children) tmp += ccc.contracts.Count;
                return tmp;
            }
        }

		/// <summary>
		/// Calculates the effect of company public relations for this company
		/// </summary>
		/// <param name="timeFact">The factor to multiply the PR change for the timestep</param>
		protected override void HandlePR(float timeFact)
		{
			// PR rates are per week. For example, one day gives 1/7.
			timeFact /= 7f;	//Divide by seven, so the effect is weeks
			// With no contracts the market opinion drops by 0.2 per week.
			if (ContractCount == 0) OpinionMarket -= timeFact * .2f;
			float mult = GetMultiplier(Resource.opinionMarket, true);
			if (mult > 1f)
			{
				//At max mult, grow full
				float groff = (mult - 1f) * (20f);
				OpinionMarket += timeFact * groff;
			}
		}

		public override bool UnitAllowed(SingleUnit checker)
		{
			// Only "hq" units are allowed, and each UnitID at most once.
			if (checker.CommodityID != "hq") return false;
			foreach (SingleUnit established in units)
			{
				if (established.UnitID == checker.UnitID) return false;
			}
			return true;
		}

		public override void RaiseDataUpdate()
		{
			base.RaiseDataUpdate();
			// The update also goes down to every child.
			foreach (Company c in children)
			{
				c.RaiseDataUpdate();
			}
		}

		#region Events

		/// <summary>
		/// Gets the total multiplier/bonus of a global company bonus for a region
		/// Considers all aspects that make up a multiplier value:
		/// - Company units
		/// - Region and risk
		/// - Local company Multipliers
		/// </summary>
		/// <param name="cc">The company the caller wants to know the multiplier for (null, this or the HQ itself is considered global)</param>
		/// <returns>The total (float) multiplier value</returns>
		public float GetMultiplier(Resource which, bool production, Company cc = null)
		{
			if (production)
			{
				// Multipliers add up as offsets from 1, not as a product. For example, effects of
				// 1.2 and 1.1 give 1.3.
				float mult = 0;
				//Check single effect settings
				foreach (BuildingEffect be in globalEffects.effect)
				{
					if (be != null && be.res == which) mult += be.Multiplier - 1f;
				}
				// Building effects always apply. Region, event and local multipliers are only
				// added for a child company, not for null or the HQ itself.
				if (cc != null && cc != this)
				{ //HQ Effect don't propagate to other companies
					// Uses the loaded scenario when there is one, and otherwise falls back to the
					// base values of the current scenario.
					mult += (gs != null ? gs.GetRegionMultiplier(which, cc.site.Region, true) : GameControl.CurrentScenario.GetBaseRegionMultiplier(which, cc.site.Region, true)) - 1f;
					//Event squencer Region effects
					mult += GameControl.inst.game.effect.GetMultiplier(cc.site.Region, which) - 1f;
                    mult += cc.GetLocalMultiplier(which);
				}
				return mult + 1;	//+1 neutral
			}
			else
			{
				// For non-production queries the global building effects are left out entirely.
				float mult = 0;
				if (cc != null && cc != this)
				{	//HQ Modifiers don't propagate to other companies
					mult += (gs != null ? gs.GetRegionMultiplier(which, cc.site.Region, false) : GameControl.CurrentScenario.GetBaseRegionMultiplier(which, cc.site.Region, false)) - 1f;
					mult += cc.GetLocalMultiplier(which);
				}
				return mult + 1;	//+1 neutral
			}
		}

		/// <summary>
		/// Getter for global effects lists
		/// </summary>
		/// <param name="which">Resource to check</param>
		/// <returns>An array of all buildingeffects matching which</returns>
		public BuildingEffect[] GetBuildingEffects(Resource which)
		{
			List<BuildingEffect> lbe = new List<BuildingEffect>();
			foreach (BuildingEffect be in globalEffects.effect)
			{
				if (be != null && be.res == which) lbe.Add(be);
			}
			return lbe.ToArray();
		}

        /// <summary>
        /// Flat bonus for production per second, maintenance per second and opinions (gov, market, public); always 0
        /// </summary>
        /// <param name="which">The resource</param>
        /// <param name="positive">If there are multiple bonus values gathered, sum all? or negative (true) or positive (false) ones?</param>
        /// <returns>A flat bonus value</returns>
        public float GetFlatBonus(Resource which, bool positive)
        {
            return 0f;
        }
		#endregion

		#region Overrides

		/// <summary>
		/// Overriden Function for disposal also collection company expenses on the HQ
		/// </summary>
		/// <param name="whichone">The unit to sell</param>
		public override void SellUnit(SingleUnit whichone)
		{
			if (gameover)
			{
				return;
			}
			base.SellUnit(whichone);
            // Selling can change which buildings give global effects, so the effects are rebuilt
            // afterwards.
            RecheckGlobalEffects();
            RaiseDataUpdate();
		}

		/// <summary>
		/// Overriden Function to recheck global effects 
		/// </summary>
		/// <param name="sender">The unit the caller works on</param>
        protected override void HandleUnitAction(string act, SingleUnit sender, DateTime ctime, UnitState us)
        {
            base.HandleUnitAction(act, sender, ctime, us);
            RecheckGlobalEffects();
        }

		/// <summary>
		/// Overriden helper function for reporting
		/// </summary>
		/// <param name="r">the Reportgroup</param>
		/// <param name="sum"></param>
		protected override void CurrentReportAdd(ReportGroup r, double sum)
			=> crep.AddSum(r, sum);

		/// <summary>
		/// Overriden helper function for reporting
		/// </summary>
		/// <param name="r">the Reportgroup</param>
		/// <param name="sum"></param>
		protected override void CurrentReportAdd(Resource r, double sum)
			=> crep.AddSum(r, sum);

        #endregion
	}
}
