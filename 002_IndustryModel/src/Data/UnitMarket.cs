/*
 * Keeps two lists of unit offers: new units, one per available base unit, and used units with a
 * random state and a discounted price. After loading, OnDataLoaded turns every entry into a
 * factory-built unit and renumbers UniqueIDs from 1111. OnLoaded then derives the available base
 * units from the new offers and fills the used list up to MinOffers. Update changes the used list
 * by at most one offer per in-game day and raises OnUsedMarketUpdate.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IndustryModel.Tool;

namespace IndustryModel.Data
{
    [Serializable]
    public class UnitMarket
    {
        private List<Unit.SingleUnit> newMarket;
        private List<Unit.SingleUnit> usedMarket;

        public List<Unit.SingleUnit> NewUnitMarket { get { return newMarket; } }
        public List<Unit.SingleUnit> UsedUnitMarket { get { return usedMarket; } }

        [XmlIgnore]
        private Setup.BaseUnit[] availableUnits;
        public int AvailableUnitCount { get { if (availableUnits == null)return 0; return availableUnits.Length; } }

        public int MinOffers;
        public int MaxOffers;

        [XmlIgnore]
        private DateTime nextUpdate;
        private const int updateInterval = 1; // days

        [XmlIgnore]
        private int marketuid;


        public UnitMarket()
        {
            newMarket = new List<Unit.SingleUnit>();
            usedMarket = new List<Unit.SingleUnit>();
            MinOffers = 10;
            MaxOffers = 20;
            marketuid = 1111;
        }

        /// <summary>
        /// Replaces each entry in place with SingleUnit.Factory's result, calls OnLoaded on it, and
        /// numbers the new offers first, then the used ones.
        /// </summary>
        public void OnDataLoaded()
        {
            marketuid = 1111;
            for (int i = 0; i < newMarket.Count; i++)
            {
                Unit.SingleUnit u = Unit.SingleUnit.Factory(newMarket[i]);
                u.OnLoaded();
                u.UniqueID = marketuid++;
                newMarket[i] = u;
            }
            for (int i = 0; i < usedMarket.Count; i++)
            {
                Unit.SingleUnit u = Unit.SingleUnit.Factory(usedMarket[i]);
                u.OnLoaded();
                u.UniqueID = marketuid++;
                usedMarket[i] = u;

            }
        }
        /// <summary>
        /// Available units come from newMarket, so the new offers must be present. The used list is
        /// only filled up to MinOffers, never trimmed.
        /// </summary>
        public void OnLoaded(DateTime ct)
        {
            DateTime dt = new DateTime(ct.Year, ct.Month, ct.Day, 0, 0, 0);
            nextUpdate = dt.AddDays(1.0);
            OnDataLoaded();
            List<Setup.BaseUnit> temp = new List<Setup.BaseUnit>();
            foreach (Unit.SingleUnit u in newMarket)
                temp.Add(u.Unit);
            availableUnits = temp.ToArray();
            while (usedMarket.Count < MinOffers)
            {
                usedMarket.Add(CreateRandomUsedUnit());
            }
        }

        /// <summary>
        /// Replaces the base units and discards the current used offers, rebuilding MinOffers of
        /// them.
        /// </summary>
        public void SetAvailableUnits(Setup.BaseUnit[] au)
        {
            availableUnits = au;
            InitializeUsedMarket(MinOffers);
        }


        /// <summary>
        /// The price is capped at 90% of the base price. For a base price of 1000 and state 0.5 it
        /// comes out between 450 and 550; for state 0.85 with factor 1.1 it gives 935, which is
        /// capped to 900.
        /// </summary>
        private float CalculatePrice(Unit.SingleUnit su)
        {
            return Math.Min(su.BasePrice * 0.9f, su.BasePrice * su.state * (0.9f + (float)GlobalTools.RandGen.NextDouble() * 0.2f));
        }

        #region Handler

        public delegate void simplecall();
        public event simplecall OnUsedMarketUpdate;

        #endregion

        public Unit.SingleUnit CreateRandomNewUnit()
        {
            if (availableUnits == null || availableUnits.Length == 0)
                throw new MissingFieldException("UnitMarket: Need at least one available unit set");

            Unit.SingleUnit su = Unit.SingleUnit.Factory(availableUnits[GlobalTools.RandGen.Next(availableUnits.Length)]);

            return su;


        }

        public Unit.SingleUnit CreateRandomUsedUnit()
        {
            if (availableUnits == null || availableUnits.Length == 0)
                throw new MissingFieldException("UnitMarket: Need at least one available unit set");

            UnitType ut;

            // Despite its name, the flag becomes true once any non-building unit is found, which
            // the retry loop below needs in order to end.
            bool allbuildings = false;
            for (int i = 0; i < availableUnits.Length; i++)
                if (availableUnits[i].type != UnitType.building)
                {
                    allbuildings = true;
                    break;
                }
            if (!allbuildings)
                throw new Exception("UnitMarket: Need at least one none-building unit for used units");

            int wh;
            // Draws again until the pick is not a building.
            do
            {
                wh = GlobalTools.RandGen.Next(0, availableUnits.Length);
                ut = availableUnits[wh].type;
            } while (ut == UnitType.building);

            Unit.SingleUnit su = Unit.SingleUnit.Factory(availableUnits[wh]);

            // State runs from 0.33 to 0.85, since the upper bound of Next is exclusive.
            su.state = GlobalTools.RandGen.Next(33, 86) / 100.0f;
            su.price = CalculatePrice(su);
            su.deliveryTime = 20;

            su.UniqueID = marketuid++;
            return su;
        }

        public void InitializeUsedMarket(int offercount)
        {
            if (availableUnits == null || availableUnits.Length == 0)
                throw new MissingFieldException("UnitMarket: Need at least one available unit set");

            usedMarket.Clear();

            for (int i = 0; i < offercount; i++)
            {
                usedMarket.Add(CreateRandomUsedUnit());
            }
        }
        /// <summary>
        /// One offer per available unit, with delivery time set to its BaseTime; no UniqueID is
        /// given here.
        /// </summary>
        public void InitializeNewMarket()
        {
            if (availableUnits == null || availableUnits.Length == 0)
                throw new MissingFieldException("UnitMarket: Need at least one available unit set");

            newMarket.Clear();
            foreach (Setup.BaseUnit u in availableUnits)
            {
                Unit.SingleUnit newu = Unit.SingleUnit.Factory(u);
                newu.deliveryTime = newu.BaseTime;
                newMarket.Add(newu);
            }
        }

        public void UpdateUsedMarket()
        {   // really crude:
            bool add;
            int r = GlobalTools.RandGen.Next(0, 100);
            // && binds tighter than ||, so the list grows when it is below MinOffers, or on a 50%
            // roll while below MaxOffers. With 10 and 20 and a count of 15, r=70 adds and r=30
            // removes; a count of 20 always removes.
            if (usedMarket.Count < MinOffers || r >= 50
                && usedMarket.Count < MaxOffers)
            {
                add = true;
            }
            else
            {
                add = false;
            }

            if (add)
            {
                usedMarket.Add(CreateRandomUsedUnit());
            }
            else if (usedMarket.Count > 0)
            {
                usedMarket.RemoveAt(GlobalTools.RandGen.Next(0, usedMarket.Count));
            }

            if (OnUsedMarketUpdate != null)
                OnUsedMarketUpdate();
        }

        /// <summary>
        /// Runs only once ct is strictly past nextUpdate, and changes at most one offer per call
        /// even if several days were skipped.
        /// </summary>
        public void Update(DateTime ct)
        {
            if (ct > nextUpdate)
            {
                DateTime dt = new DateTime(ct.Year, ct.Month, ct.Day, 0, 0, 0);
                nextUpdate = dt.AddDays(1.0);
                UpdateUsedMarket();
            }
        }

        /// <summary>
        /// Keeps the unit's state, reprices it from that state, sets delivery to 20 days and gives
        /// it a new id.
        /// </summary>
        internal void AddUsedUnit(Unit.SingleUnit whichone)
        {
            whichone.price = CalculatePrice(whichone);
            whichone.deliveryTime = 20;
            whichone.UniqueID = marketuid++;
            usedMarket.Add(whichone);

            if (OnUsedMarketUpdate != null)
                OnUsedMarketUpdate();
        }
        /// <summary>
        /// A unit not on the list only produces a warning.
        /// </summary>
        internal void RemoveUsedUnit(Unit.SingleUnit newunit)
        {
            if (usedMarket.Contains(newunit))
                usedMarket.Remove(newunit);
            else
                GlobalTools.LogWarning("Didn't find used unit " + newunit + " on used market");
        }
    }
}
