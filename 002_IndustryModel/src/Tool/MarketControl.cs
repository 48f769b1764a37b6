/*
 * Owns one Market per commodity id. Markets are created from a commodity list or singly, can be
 * reinitialized by id, and are all updated when the clock moves to a new day. After loading,
 * OnLoaded resets every market's update time, adds an "hq" market if none exists, and hands the
 * global message queue to the market of the given commodity. Lookups by id scan the list in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IndustryModel.Setup;
using IndustryModel.Data;

namespace IndustryModel.Tool
{
    [Serializable]
    public class MarketControl
    {
        public List<Market> market;

        public DateTime LastUpdate { get; set; }

        public MarketControl()
        {
            market = new List<Market>();
            firstUpdate = true;
        }

        /// <summary>
        /// Prefill runs only for a positive count.
        /// </summary>
        public void InitSingleMarket(string cid, DateTime startDate, int prefill, Range riskfree)
        {
            Market nm = new Market();
            nm.CommodityID = cid;
            nm.InitMarket(true);
            nm.riskfreeBandwidth = riskfree;
            if (prefill > 0)
                nm.PrefillMarket(prefill);
            market.Add(nm);
            nm.LastUpdate = startDate;

        }

        /// <summary>
        /// The same riskfree Range object is given to every market, as in InitPriceThres, so later
        /// changes to its fields affect all of them.
        /// </summary>
        public void InitMarket(Commodity[] commlist, DateTime startDate, int prefill, Range riskfree)
        {
            market.Clear();

            foreach (var comm in commlist)
            {

                InitSingleMarket(comm.id, startDate, prefill, riskfree);
            }
            firstUpdate = false;
            LastUpdate = startDate;
        }

        /// <summary>
        /// Matches every market with this id and, unlike InitSingleMarket, calls PrefillMarket
        /// whatever the prefill value.
        /// </summary>
        public void ReinitializeMarket(string cid, DateTime startDate, int prefill)
        {
            for (int i = 0; i < market.Count; i++)
            {
                if (market[i].CommodityID == cid)
                {
                    market[i].InitMarket(false);
                    market[i].PrefillMarket(prefill);
                    market[i].LastUpdate = startDate;
                }
            }
        }

        public void OnLoaded(DateTime ct, Commodity comm, MessageQueue globmsg)
        {
            LastUpdate = ct;
            if (market.Where(x => x.CommodityID == "hq").Count() == 0)
            {
                InitSingleMarket("hq", ct, 0, new Range());
            }
            foreach (var m in market)
            {
                m.LastUpdate = ct;
                if (m.Commodity == comm)
                {
                    m.globmsg = globmsg;
                }
            }
        }

        bool firstUpdate;

        /// <summary>
        /// Runs on the first call after construction, or when ct's weekday differs from the last
        /// update's, which with daily ticks means once per new day; InitMarket clears the
        /// first-call flag.
        /// </summary>
        public void UpdateMarkets(DateTime ct, bool fixedtrend = false)
        {
            if (firstUpdate || ct.DayOfWeek != LastUpdate.DayOfWeek)
            {
                firstUpdate = false;
                LastUpdate = ct;

                foreach (var m in market)
                {
                    m.UpdateMarket(LastUpdate, fixedtrend, false);
                }
            }
        }

        public void ForceTrend(float val)
        {
            // The value is clamped to 0..1, so 1.7 becomes 1 and -0.2 becomes 0, and then set as
            // every market's Volatility.
            val = (float)Math.Min(1, Math.Max(0, val));
            foreach (var m in market)
            {
                m.Volatility = val;

            }
        }

        public void InitPriceThres(Range rng)
        {
            foreach (var m in market)
            {
                m.riskfreeBandwidth = rng;

            }
        }

        /// <summary>
        /// Throws IndexOutOfRangeException for a null, empty or unknown id; check with hasMarket
        /// first when the market may be absent.
        /// </summary>
        public Market this[string index]
        {
            get
            {
                if (!string.IsNullOrEmpty(index))
                {
                    foreach (var m in market)
                    {
                        if (m.CommodityID == index)
                        {
                            return m;
                        }
                    }
                }
                throw new IndexOutOfRangeException("MarketControl: Unable to find Market for commodity " + index);
            }
        }

        public bool hasMarket(string id)
        {
            return market.Where(x => x.CommodityID == id).Count() > 0;
        }


    }

}
