using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

using IndustryModel.Tool;
using IndustryModel.Setup;
using IndustryModel.Data;




namespace IndustryModel {
	/// <summary>
	/// Market contains the functions to calculate the commoity prices.
	/// </summary>
	[System.Serializable]
	public class Market {
		public List<float> history;

		[XmlIgnore]
		public MessageQueue globmsg;

		[XmlIgnore]
		private Commodity comm;

		[XmlIgnore]
		private float demand;
		[XmlIgnore]
		private float price;
		[XmlIgnore]
		private int nextTrendUpdate;

		[XmlIgnore]
		public bool createReport;
		[XmlIgnore]
		public List<Report> marketReport;

		private static double DELTAT = 1.0 / 365;
		private static double SQRTDELTAT = Math.Sqrt (DELTAT);
		private static double BASERISKFREE = 0.01;
		private static int TRENDINTERVAL = 45;
		/// <summary>
		/// history keeps at most the last 365 prices, so the oldest entry is dropped first.
		/// </summary>
		private const int maxHistorySize = 365;

		public Tool.Range riskfreeBandwidth;
		private int consecutiveDaysLimit;

		public float Volatility { get; set; }

		/// <summary>
		/// The value is clamped to pricePerUnit only once a commodity is set. Before that it is
		/// stored as given.
		/// </summary>
		public float CurrentPrice {
			get {
				return price;
			}
			set {
				if (comm != null) {
					price = comm.pricePerUnit.Clamp (value);
				} else
					price = value;

			}
		}

		public float CurrentDemand {
			get {
				return demand;
			}
			set {
				if (comm != null) {
					demand = comm.demand.Clamp (value);
				} else
					demand = value;

			}
		}

		public string CommodityID {
			get { return (comm != null) ? comm.id : ""; }
			set {
				// BaseGameData.inst must already hold the commodities when this is set, including
				// during XML loading. An unknown ID is logged and the current commodity is kept.
				if (BaseGameData.inst.commodity.ContainsKey (value)) {
					comm = BaseGameData.inst.commodity[value];
				} else
					GlobalTools.LogError ("Market: Unknown CommodityID " + value);
			}
		}

		public Commodity Commodity {
			get { return comm; }
		}

		[XmlIgnore]
		public DateTime LastUpdate { get; set; }

		public delegate void simplecall();

		/// <summary>
		/// delegate to call when market is updated (for UI elements that display market information)
		/// </summary>
		public event simplecall OnMarketUpdate;

		/// <summary>
		/// comm is still null here, so both zeros are stored unclamped.
		/// </summary>
		public Market() {
			Volatility = 0.1f;
			CurrentPrice = 0.0f;
			CurrentDemand = 0.0f;
			nextTrendUpdate = TRENDINTERVAL;
			createReport = false;
			history = new List<float>();
		}


		/// <summary>
		/// set all values (demand, price) to their starting values
		/// </summary>
		/// <param name="setbandwidth">if set, recalculate risk free for given price bandwidth setup</param>
		public void InitMarket(bool setbandwidth = true) {

			// This needs comm to be set. With min 10, max 30 and a Bandwidth of 20, the price
			// starts at 20 and the risk-free band is 13 to 27.
			Volatility = 0.1f;
			consecutiveDaysLimit = 0;
			CurrentDemand = comm.demand.min;

			// set price to the middle of the price range
			CurrentPrice = comm.pricePerUnit.min + comm.pricePerUnit.Bandwidth * 0.5f;
			// set risk free bandwidth to the price range without its outer 15 % on each side
			if (setbandwidth)
				riskfreeBandwidth = new Range (comm.pricePerUnit.min + comm.pricePerUnit.Bandwidth * 0.15f, comm.pricePerUnit.max - comm.pricePerUnit.Bandwidth * 0.15f);

		}

		/// <summary>
		/// The loop runs prefill + 1 times. Only one update event is raised, at the end.
		/// </summary>
		public void PrefillMarket(int prefill) {
			history = new List<float>(maxHistorySize);

			// fast forward simulation by [prefill] days
			for (int i = prefill; i >= 0; i--) {
				UpdateMarket (DateTime.Now, false, true);
			}
			RaiseMarketUpdate ();

		}

		/// <summary>
		/// This maps a uniform p in [0, 1] to a standard normal value, with separate approximations
		/// below 0.02425 and above 0.97575. For p = 0.5, q is 0, so the result is 0. A p outside
		/// [0, 1] throws.
		/// </summary>
		public static double NormSInv(double p) {
			// Coefficients in rational approximations
			double q, r, val = 0;

			if (p < 0 || p > 1) {
				throw new ArgumentOutOfRangeException ("NormSInv: Argument out of range. (" + p + " not within 0 and 1)");
			} else if (p < 0.02425) {
				/* Rational approximation for lower region */
				q = Math.Sqrt (-2 * Math.Log (p));
				val = (((((-7.784894000243029E-03 * q - 0.3223964580411365) * q - 2.400758277161838) * q - 2.549732539343734) * q + 4.374664141464968) * q + 2.938163982698778) / ((((7.784695709041462E-03 * q + 0.3224671290700398) * q + 2.445134137142996) * q + 3.754408661907416) * q + 1);
			} else if (p <= 0.97575) {
				/* Rational approximation for central region */
				q = p - 0.5;
				r = q * q;
				val = (((((-39.6968302866538 * r + 220.9460984245205) * r - 275.9285104469687) * r + 138.357751867269) * r - 30.66479806614716) * r + 2.506628277459239) * q / (((((-54.47609879822406 * r + 161.5858368580409) * r - 155.6989798598866) * r + 66.80131188771972) * r - 13.28068155288572) * r + 1);
			} else {
				/* Rational approximation for upper region */
				q = Math.Sqrt (-2 * Math.Log (1 - p));
				val = -(((((-7.784894000243029E-03 * q - 0.3223964580411365) * q - 2.400758277161838) * q - 2.549732539343734) * q + 4.374664141464968) * q + 2.938163982698778) / ((((7.784695709041462E-03 * q + 0.3224671290700398) * q + 2.445134137142996) * q + 3.754408661907416) * q + 1);
			}
			return val;
		}
		/// <summary>
		/// Call before using market (when loading a game)
		/// </summary>
		public void InitReport() {
			// marketReport only exists after this call, so createReport must not be set true
			// without it.
			createReport = true;
			marketReport = new List<Report>();
			AddReport();
		}

		/// <summary>
		/// adds a line to the market report which can be used to create a statistic table of market values
		/// </summary>
		private void AddReport() {
			// Volatility goes into the Trend field.
			marketReport.Add (new Report (price, demand, Volatility));
		}

		/// <summary>
		/// set demand value
		/// </summary>
		/// <param name="val">target demand</param>
		/// <param name="raiseevent">raise the market update event</param>
		public void SetDemand(float val, bool raiseevent = false) {
			CurrentDemand = val;
			if (raiseevent)
				RaiseMarketUpdate ();
		}

		/// <summary>
		/// move demand by mod
		/// </summary>
		/// <param name="mod">amount to move demand by</param>
		/// <param name="raiseevent">raise the market update event</param>
		public void ModifyDemand(float mod, bool raiseevent = false) {
			SetDemand (CurrentDemand + mod, raiseevent);
		}

		private void UpdateVolatility(DateTime tm) {
			// some folling, er, formula that changes the volatility

			Volatility = GlobalTools.RandGen.Next (1, 11) / 10f;
		}

		private float Clamp01(float val) {
			return Math.Min (1.0f, Math.Max (0.0f, val));
		}

		//replicate server call to use a specified market price
		public void UpdateMarketExternal(DateTime ts, float newprice, float newdemand, bool suppressupdate = false) {
			// The price is taken as given, without the clamp, while demand is clamped through
			// SetDemand. Volatility and the trend countdown are left unchanged.
			price = newprice;
			SetDemand (newdemand);

			if (createReport)
				AddReport ();
			LastUpdate = ts;
			AddSimpleReport ();
			if (!suppressupdate)
				RaiseMarketUpdate ();
		}

		/// <summary>
		/// Update market with values for timestamp
		/// </summary>
		/// <param name="ts">current or target timestamp</param>
		/// <param name="fixedtrend">don't update trend this cycle</param>
		public void UpdateMarket(DateTime ts, bool fixedtrend = false, bool suppressupdate = false) {
			if (comm == null) throw new MissingMemberException ("Cannot update Market without Commodity, comm is NULL!");
			// The hq commodity returns before LastUpdate or history change.
			if (CommodityID == "hq") // don't update the price for hq commodity
				return;

			LastUpdate = ts;
			// modify demand and move towards 
			float imr = (float)GlobalTools.RandGen.NextDouble ();
			// Clamp01 keeps the random factor in [0, 1] whatever the generator returns.
			float final_dmod = comm.demandMod.min + Clamp01 (imr) * comm.demandMod.Bandwidth;
			imr = (float)GlobalTools.RandGen.NextDouble ();
			float final_smod = comm.supplyMod.min + Clamp01 (imr) * comm.supplyMod.Bandwidth;

			this.ModifyDemand (final_dmod - final_smod);

			
			if (riskfreeBandwidth == null)
				riskfreeBandwidth = new Range (comm.pricePerUnit.min + comm.pricePerUnit.Bandwidth * 0.15f, comm.pricePerUnit.max - comm.pricePerUnit.Bandwidth * 0.15f);

			// base value for price move is gauss distribution
			double Z = NormSInv (GlobalTools.RandGen.NextDouble ());
			// check riskless rate bandwidth and move price towards bandwidth center
			double riskrate = BASERISKFREE;
			// At or above the band, consecutiveDaysLimit counts down and riskrate pulls back. With
			// max 27 and price 29, riskrate is -0.2. Below the band it counts up the same way.
			if (price >= riskfreeBandwidth.max) {
				consecutiveDaysLimit--;
				if (consecutiveDaysLimit % 10 == 0)
					GlobalTools.LogInfo ("Market: Have " + consecutiveDaysLimit + " days above max " + riskfreeBandwidth.max);
				riskrate = (riskfreeBandwidth.max - price) / 10.0;
			} else if (price <= riskfreeBandwidth.min) {
				consecutiveDaysLimit++;
				if (consecutiveDaysLimit % 10 == 0)
					GlobalTools.LogInfo ("Market: Have " + consecutiveDaysLimit + " days below min " + riskfreeBandwidth.min);
				riskrate = (riskfreeBandwidth.min - price) / 10.0;
			} else { // fall back down to zero consecutive days
				// Inside the band the counter decays by 2 per day toward 0, and ±1 snaps to 0.
				if (consecutiveDaysLimit != 0 && consecutiveDaysLimit % 10 == 0)
					GlobalTools.LogInfo ("Market: Falling back to " + consecutiveDaysLimit + " CDL");
				if (consecutiveDaysLimit > 1)
					consecutiveDaysLimit -= 2;
				else if (consecutiveDaysLimit < -1)
					consecutiveDaysLimit += 2;
				else
					consecutiveDaysLimit = 0;
			}

			// geo brownsche bewegung P(t) = P(t-1)*((mu-0.5*sigma*sigma)*deltat+sigma*sqrt(deltat)*Z } 0 <= t <= T
			riskrate += consecutiveDaysLimit / 3.0;
			// Volatility 0.1 to 1.0 maps to sigma 0.25 to 0.7.
			double sigma = (Volatility / 2) + 0.2f;
			double Ptminus = (riskrate - 0.5 * sigma * sigma) * DELTAT;
			// With sigma 0.25, riskrate 0.01 and Z = 1: the drift is about -0.00006 and the shock
			// about 0.0131, so P is about 1.013.
			double Ptplus = sigma * SQRTDELTAT * Z;
			double P = Math.Exp (Ptminus + Ptplus);

			// The step is scaled by the whole price range, not the current price, so P = 1.013
			// with Bandwidth 20 adds about 0.26.
			price += (float)(Commodity.pricePerUnit.Bandwidth * (P - 1));

			if (createReport)
				AddReport ();
			if (!fixedtrend) {
				nextTrendUpdate--;
				// Volatility is redrawn every 45 updates that are not fixedtrend.
				if (nextTrendUpdate <= 0) {
					// update trend state every x cycles
					UpdateVolatility (ts);
					nextTrendUpdate = TRENDINTERVAL;
				}
			}
			AddSimpleReport ();
			if (!suppressupdate)
				RaiseMarketUpdate ();
			return;
		}

		private void RaiseMarketUpdate() {
			// The handler is copied first so that removing the last subscriber between the check
			// and the call cannot invoke null.
			var upd = OnMarketUpdate;
			if (upd != null)
				upd ();
		}

		public void AddSimpleReport() {
			history.Add (price);
			while (history.Count > maxHistorySize)
				history.RemoveAt (0);
		}

		private struct TrendFromToMsg {
			public float from;
			public float to;
			public string msg;
			public TrendFromToMsg(float f, float t, string m) {
				from = f;
				to = t;
				msg = m;
			}
			public bool IsEqual(TrendFromToMsg other) {
				// msg is ignored when comparing.
				return (from == other.from && to == other.to);
			}
		}

		[XmlIgnore]
		private TrendFromToMsg[] trendMessages = new TrendFromToMsg[] {
			new TrendFromToMsg(0.4f,0.5f,"np_trend_45"),
			new TrendFromToMsg(0.8f,0.9f,"np_trend_89"),
			new TrendFromToMsg(0.6f,0.7f,"np_trend_67"),
			new TrendFromToMsg(0.3f,0.2f,"np_trend_32")
		};

		/// <summary>
		// Report - class for tracking Market Demand/Trend/ Price over time
		/// </summary>
		public class Report {
			public float Demand;
			public float Trend;
			public float Price;
			public Report(float p, float d, float t) {
				this.Price = p;
				this.Demand = d;
				this.Trend = t;
			}
			public string GetCSV(string delim = "\t") {
				// The columns are Price, Trend, Demand, which differs from the constructor order.
				// Floats use the current culture.
				return string.Format ("{0}{3}{1}{3}{2}\r\n", Price, Trend, Demand, delim);
			}
		}

	}
}
