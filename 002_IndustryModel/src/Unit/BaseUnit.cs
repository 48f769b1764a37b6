using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace IndustryModel.Unit
{
    /// <summary>
    /// State & Value Object representing a single unit, like a machine
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Machine))]
    [XmlInclude(typeof(Building))]
    [XmlInclude(typeof(Vehicle))]
    public class SingleUnit
    {
        //set this using UnitID or PlantState.SetUnit()
        [NonSerialized, XmlIgnore]
        protected BaseUnit unit;
        [NonSerialized, XmlIgnore]
        public IVisibleUnit placedModel;	// optionaler View

        /// <summary>
        /// The state is capped at 1 by DamageUnit and by repair completion, and destroy fires once
        /// it drops to 0 or below.
        /// </summary>
        public float state;         // 0 = destroyed, 1 = perfect
        public float price;         // not the base product price, the price paid for this particular object
        public float deliveryTime;  // unstarted remaining days for delivery
        protected const float maintRollInterval = 3;   //number of days after which to roll for critical maintenance breakdown
        public Vector3 position;
        public int rotation;
        public List<UnitState> TempStates;
        [NonSerialized, XmlIgnore]
        public RVIndexer Property;  // cache of base/unit property values
        [NonSerialized, XmlIgnore]
        public RVIndexer Maint;     // cache of base/unit maintenance values
        [XmlIgnore]
        private DateTime nextMaintRoll;

        public int UniqueID { get; set; }            // per company    // instance id = -1 for base unit, any other number for saved data on a plant

        public string UnitID        //get
        {
            get { return unit == null ? "" : unit.id; }
            // An unknown id falls back to the first base unit in dictionary order and logs an
            // error. This requires the base unit table to be non-empty.
            set
            {
                if (BaseGameData.inst.baseunit.ContainsKey(value))
                    SetBaseUnit(BaseGameData.inst.baseunit[value]);
                else
                {
                    SetBaseUnit(BaseGameData.inst.baseunit.First().Value);
                    GlobalTools.LogError("Unit: unknown unitid " + value + ", defaulting to " + unit.id);
                }
            }
        }

        public BaseUnit Unit //get
        {
            get { return unit; }
        }

        /// <summary>
        /// bool wether the unit is destroyed, beeing constructed, covered in snow or similar others
        /// </summary>
        public bool IsOperational
        {
            get
            {
                if (null == TempStates)
                    return true;
                foreach (var us in TempStates)
                    if (!us.Operational)
                        return false;
                return true;
            }
        }

        public bool IsBeingDelivered            //get
        {
            get
            {
                // Assumes TempStates is non-null, unlike IsOperational, which treats null as
                // operational.
                foreach (var st in TempStates)
                    if (st.Name == "delivery")
                        return true;
                return false;
            }
        }

        public string CommodityID //get
        {
            // "oil" is returned as the commodity while no base unit is set.
            get { if (null != unit) return unit.CommodityID; return "oil"; }
        }

        public virtual ResourceValue[] ProductionValues
        {
            get
            {
                var rv = new List<ResourceValue>();
                foreach (var res in GlobalTools.ProductionValue)
                {
                    var val = Property[res];
                    if (val > 0)
                        rv.Add(new ResourceValue(res, val));
                }
                return rv.ToArray();
            }
        }

        /// <summary>
        /// Returns the resource with the highest value even when every value is 0 or negative. It
        /// is null only if ProductionValue is empty.
        /// </summary>
        public virtual ResourceValue MainProductionValue
        {
            // get the value with the highest value score.
            get
            {
                ResourceValue rv = null;
                foreach (var res in GlobalTools.ProductionValue)
                {
                    var val = Property[res];
                    if (null == rv || val > rv.val)
                        rv = new ResourceValue(res, val);
                }
                return rv;
            }
        }

        public Resource MainProductionResource //get
        {
            get { return (MainProductionValue != null) ? MainProductionValue.type : Resource.people; }
        }

        /// <summary>
        /// caller provides repairing of defective/unused preferences
        /// </summary>
        public event actioncall OnHandleAction;
        public delegate void actioncall(string act, SingleUnit sender, DateTime ctime, UnitState us);

        //singleton data access
        /// <summary>
        /// creates a SingleUnit instance based on the given BaseUnit Information
        /// </summary>
        public static SingleUnit Factory(BaseUnit bu)
        {
            switch (bu.type)
            {
                case UnitType.machine:
                    return new Machine(bu);
                case UnitType.vehicle:
                    return new Vehicle(bu);
                case UnitType.building:
                    return new Building(bu);
                default:
                    return null;
            }
        }

        /// <summary>
        /// creates a SingleUnit instance based on the given UnitID
        /// </summary>
        public static SingleUnit Factory(string unitid)
        {
            if (BaseGameData.inst.baseunit.ContainsKey(unitid))
                return Factory(BaseGameData.inst.baseunit[unitid]);
            else
                return null;
        }

        /// <summary>
        /// arbitrary copy of an existing data container
        /// </summary>
        public static SingleUnit Factory(SingleUnit from)
        {
            // Needs a known unit type, because Factory returns null for other types and CopyTo
            // would then fail on it.
            var su = Factory(from.unit);
            from.CopyTo(su);
            return su;
        }

        /// <summary>
        /// The list is copied, but the UnitState objects are shared with the source. The Property
        /// and Maint caches are deep copies bound to the new unit.
        /// </summary>
        protected virtual void CopyTo(SingleUnit su)
        {
            su.state = state;
            su.TempStates = new List<UnitState>();
            su.TempStates.AddRange(TempStates);
            su.Property = Property.Clone(su);
            su.Maint = Maint.Clone(su);
            su.price = price;
            su.deliveryTime = deliveryTime;
            su.position = position;
            su.rotation = rotation;
        }

        private void SetBaseUnit(BaseUnit bu)
        {
            unit = bu;
            Property = new RVIndexer(bu.property, this);
            Maint = new RVIndexer(bu.statusConsumption, this);
        }

        //instance methods
        /// <summary>
        /// ** WARNING ** Never ever construct new SingleUnit by calling this constructor instead of using the factory method!
        /// </summary>
        /// <param name="bu"></param>
        public SingleUnit(BaseUnit bu)
        {
            SetBaseUnit(bu);
            deliveryTime = BaseTime;
            price = BasePrice;
            state = 1;
            UniqueID = -1;
            position = new Vector3();
            rotation = 0;
            TempStates = new List<UnitState>();
        }

        /// <summary>
        /// Parameterless constructor for XmlSerializer. The unit and caches stay empty until UnitID
        /// is set and OnLoaded rebinds them.
        /// </summary>
        public SingleUnit()
        {
            unit = null;
            state = 1;
            UniqueID = -1;
            rotation = 0;
            position = new Vector3();
            TempStates = new List<UnitState>();
            Property = new RVIndexer(null, this);
            Maint = new RVIndexer(null, this);
        }

        /// <summary>
        /// a call to fix up references after loading data
        /// </summary>
        public void OnLoaded()
        {
            Property = new RVIndexer(unit.property, this);
            Maint = new RVIndexer(unit.statusConsumption, this);
        }

        public void OnLoaded(DateTime ctime) // doesnt need a gd anymore since it uses the default unit lib
        {
            OnLoaded();
            CalcNextMaintroll(ctime);
        }

        public string Caption //get
        { get { return unit.Caption; } }
        public string Brand //get
        { get { return unit.Brand; } }
        public string CaptionKey //get
        { get { return unit.CaptionKey; } }
        public string Description //get
        { get { return unit.Description; } }
        public string FactDataKey //get
        { get { return unit.FactDataKey; } }
        public string FactCaptionKey //get
        { get { return unit.factCapLangkey; } }

        /// <summary>
        /// price of the creation of plant
        /// </summary>
        public float BasePrice //get
        { get { return unit.creationCost; } }

        /// <summary>
        /// construction time in days
        /// </summary>
        public float BaseTime //get
        { get { return unit.creationTime; } }

        /// <summary>
        /// sell value
        /// </summary>
        public virtual float SellPrice(Company cc)
        {
            var oef = cc.OpinionEffectSaleFactor;
            return BasePrice * state * oef;
        }

        /// <summary>
        /// cost for repairing this unit
        /// </summary>
        public virtual float RepairCost //get
        {
            get
            {
                if (state > 0.8f)
                    return 0.2f * BasePrice;
                // Below 0.8 the cost scales from 5% of base price at state 0 up to 20% at state
                // 0.8. For example, state 0.4 gives lerp(0.5, 0.05, 0.2) = 12.5%.
                return GlobalTools.Lerp(state / 0.8f, 0.05f, 0.2f) * BasePrice;
            }
        }

        public UnitState InoperationalState //get
        {
            get
            {
                foreach (var us in TempStates)
                    if (!us.Operational)
                        return us;
                return null;
            }
        }

        /// <summary>
        /// in case of evebts such as an accident this unit is not vulnerable e.g. building under construction
        /// </summary>
        public virtual bool CanTakeDamage //get
        {
            // Only units with a maintenance demand, meaning a negative maint value, can take
            // damage, and not while they are being delivered.
            get { return !IsBeingDelivered && Maint[Resource.maint] < 0; }
        }

        // returns the monthly/daily cost of personnel and material for this unit
        public float TotalCost(float salary, bool monthly = false)
        {
            var cost = 0f;
            cost = Property[Resource.credits] * -1;
            var people = Property[Resource.people];
            if (people < 0)
                cost += people * -(salary / 30); // calculate daily salary
            return cost * (monthly ? 30 : 1);
        }

        public void AddState(UnitState us, float duration)
        {
            TempStates.Add(us);
            us.OriginalTimespan = duration;
            TempStateChanged();
            RaiseDataUpdated();
        }

        /// <summary>
        /// called for maintenance unit, returns all valid resource values  > key unknown
        /// virtual call, can be overridden by derived classes
        /// </summary>
        public virtual float GetProperty(Resource res, float val)
        {
            return val;
        }

        internal void UpdateTime(float delta, DateTime ctime, float maintCoverage)
        {
            ExpireTempStates(ctime);
            HandleMaintenance(delta, ctime, maintCoverage);
            RaiseDataUpdated();
        }

        private void ExpireTempStates(DateTime ctime)
        {
            // The index only advances when nothing is removed, so removing an item does not skip
            // its successor.
            for (var i = 0; i < TempStates.Count; )
            {
                var us = TempStates[i];
                if (us.CheckTimeout(ctime))
                {
                    TempStates.RemoveAt(i);
                    // The action is raised after removal, so handlers already see the state as
                    // gone.
                    HandleAction(us.Action, ctime, us);
                    if (us.Action == "repair")
                        state = Math.Min(1, state + 0.1f); // note that this will lengthen the currenntly running "breakdown" into "repair"
                    TempStateChanged();
                }
                else ++i;
            }
        }

        /// <summary>
        /// returns the fraction of invested maintenance resources per simulation day (positive or negative)
        /// </summary>
        public double GetMaintModPerDay(float maintCoverage)
        {
            // Integer arithmetic: 3600 / 60 * 12 = 720.
            if (maintCoverage <= 0.5f)
                return 1d / GlobalTools.Lerp(maintCoverage * 2, 3600 / 60 * 12, 3600);
            else if (maintCoverage < 1)
                return 1d / GlobalTools.Lerp((maintCoverage - 0.5f) * 2, 3600, 144000);
            else if (maintCoverage < 1.5f) //here it gets negative
                return -1d / GlobalTools.Lerp((maintCoverage - 1) / 0.5f, 144000, 1440);
            else
                return -1d / 1440;
        }

        protected virtual void HandleMaintenance(float delta, DateTime ctime, float maintCoverage)
        {
            if (IsOperational)
            {
                // not destroyed or new, under construction
                if (Maint[Resource.maint] < 0 && !GameControl.inst.game.IsTutorial)
                {
                    // delta is in seconds and is turned into a fraction of a day. DamageUnit adds
                    // the value with its sign flipped, so wear lowers the state.
                    var deltaday = delta / (24f * 60f * 60f);
                    // Coverage above 1.5 gains nothing, since the curve is flat from there on.
                    var usecoverage = Math.Min(1.5f, maintCoverage);
                    var cf = GetMaintModPerDay(usecoverage);
                    DamageUnit(-cf * deltaday, ctime);

                    // breakdowns
                    if (state > 0 && state < 0.7 && nextMaintRoll < ctime)
                    {
                        float chance;
                        if (state > 0.3)
                            chance = GlobalTools.Lerp((state - 0.3f) / 0.4f, 0.005f, 0);
                        else
                            chance = GlobalTools.Lerp(state / 0.3f, 0.015f, 0.005f);
                        if (GlobalTools.RollChance(chance))
                        {
                            Breakdown(ctime);
                        }
                    }
                }
            }
            // Rescheduled outside the operational check, so non-operational units do not pile up
            // overdue rolls.
            if (nextMaintRoll < ctime)
                CalcNextMaintroll(ctime);
        }

        public virtual void DamageUnit(double amount, DateTime ctime)
        {
            var v = (double)state;
            v += amount;
            state = (float)Math.Min(1, v);
            if (state <= 0)
                HandleAction("destroy", ctime);
        }

        /// <summary>
        /// The breakdown blocks operation and, once it expires, starts its follow-up action, which
        /// the UnitState constructor receives as "repair".
        /// </summary>
        public virtual void Breakdown(DateTime ctime, float duration = 7 /*days*/)
        {
            AddState(new UnitState("breakdown", ctime.AddDays(duration), "breakdownend", false, "repair"), duration);
            HandleAction("breakdown", ctime);
        }

        public virtual void RaiseDataUpdated()
        {
            var fn = OnDataUpdate;
            if (null != fn)
                fn();
        }

        protected void TempStateChanged()
        {
            var fn = OnTempStateChange;
            if (null != fn)
                fn();
        }

        public delegate void DataUpdateEvent();
        public event DataUpdateEvent OnDataUpdate;
        public event DataUpdateEvent OnTempStateChange;

        public void RepairUnit(DateTime ctime)
        {
            AddState(new UnitState("repair", ctime.AddDays(7), "repair", false), 7);   // start repairs immediately
            HandleAction("repairstart", ctime);
        }

        private void HandleAction(string which, DateTime ctime, UnitState originalstate = null)
        {
            var fn = OnHandleAction;
            if (null != fn)
                fn(which, this, ctime, originalstate);
        }

        /// <summary>
        /// this is called by the plantstate to load custom commodity and state values
        /// </summary>
        public bool CheckCommodity(Commodity cm)
        {
            if (unit.CommodityID == "general")
                return true; // general section like house service
            return unit.CommodityID == cm.id;
        }

        /// <summary>
        /// next maintenance roll at noon, maintRollInterval days later
        /// </summary>
        private void CalcNextMaintroll(DateTime ctime)
        {
            // The next roll is set to noon on the current day, plus three days, no matter what
            // time it is now.
            nextMaintRoll = new DateTime(ctime.Year, ctime.Month, ctime.Day, 12, 0, 0).AddDays(maintRollInterval);
        }

        /// <summary>
        /// required delivery time and in-game currency price of an additional unit, influenced by company personal bonuses from perks, demotion etc. as well as current bargain/inflation
        /// </summary>
        public float EffectiveDeliveryTime(Company cc)
        {
            return deliveryTime * cc.parent.GetMultiplier(Resource.constructionTime, true, cc);
        }

        public float EffectivePrice(Company cc)
        {
            return price * cc.parent.GetMultiplier(Resource.buyCost, true, cc);
        }

        public override string ToString()
        {
            return $"BU {unit.id}, UID {UniqueID}, State {state}, Maint {Maint[Resource.maint]}, Op {IsOperational}, MainProd {MainProductionValue.type}:{MainProductionValue.val}, PlacedModel {placedModel}";
        }

        public static string[] breakdownState = new[] { "breakdown", "repair" };
        public static string[] accidentState = new[] { "accident" };
        public static string[] constructionState = new[] { "delivery" };

        /// <summary>
        /// maintenance value objects that cache the needed maintenance resources of the unit type
        /// </summary>
        public class RVIndexer
        {
            [NonSerialized, XmlIgnore]
            private ResourceValue[] data;
            [NonSerialized, XmlIgnore]
            private SingleUnit su;

            public RVIndexer(List<ResourceValue> extdata, SingleUnit parent)
            {
                if (null != extdata)
                    data = extdata.ToArray();
                else
                    data = null;
                su = parent;
            }

            /// <summary>
            /// deep copy
            /// </summary>
            /// <param name="newsu"></param>
            /// <returns></returns>
            public RVIndexer Clone(SingleUnit newsu)
            {
                // The clone gets new ResourceValue objects, so changing them does not affect the
                // source unit or the base unit's lists.
                var nr = new RVIndexer(null, newsu);
                if (data == null)
                    nr.data = null;
                else
                {   // deep copy
                    nr.data = new ResourceValue[data.Length];
                    for (var i = 0; i < data.Length; ++i)
                        nr.data[i] = new ResourceValue(data[i].type, data[i].val);
                }
                return nr;
            }

            /// <summary>
            /// A missing resource or missing data yields 0. A found value is routed through the
            /// owner's GetProperty, so subclasses can scale it.
            /// </summary>
            public float this[Resource index] //get
            {
                get
                {
                    if (null != data)
                        foreach (var d in data)
                            if (d.type == index)
                                return su.GetProperty(d.type, d.val);
                    return 0;
                }
            }
        }

        public struct Vector3
        {
            public float x;
            public float y;
            public float z;

            public Vector3(float _x, float _y, float _z)
            {
                x = _x; y = _y; z = _z;
            }
        }

    }

    public class Machine : SingleUnit
    {

        public Machine() : base() { }

        public Machine(BaseUnit bu) : base(bu) { }

        public override string ToString()
        {
            return string.Format("[Machine: {0}]", base.ToString());
        }
    }

    [Serializable]
    public class Building : SingleUnit
    {
        public float Efficiency { get; set; }

        public Building() : base() { Efficiency = 1; }
        public Building(BaseUnit bu) : base(bu) { Efficiency = 1; }

        protected override void CopyTo(SingleUnit su)
        {
            base.CopyTo(su);
            (su as Building).Efficiency = Efficiency;
        }

        public override float SellPrice(Company cc)
        {
            // A building whose main product is detonation sells for 0.
            if (MainProductionResource == Resource.detonation)   // dont take over Red Bomb Button
                return 0;

            var oef = cc.OpinionEffectBuildingDestroyFactor;
            // Selling a building yields the base price negated and scaled by the opinion factor,
            // so the sale produces a cost.
            return BasePrice * oef * -1;
        }

        /// <summary>
        /// Only positive values are scaled by Efficiency, so consumptions stay at full size.
        /// </summary>
        public override float GetProperty(Resource res, float val)  // Building: Damage proportional to Efficiency
        {
            if (val > 0)
                return val * Efficiency;
            else
                return val;
        }

        public override string ToString()
        {
            return string.Format("[Building: Eff {1}, {0}]", base.ToString(), Efficiency);
        }
    }


}
