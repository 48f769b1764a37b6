/*
 * Defines effects that events apply to a company, and the event record that groups them, with XML
 * loading and saving. Each effect draws a stepped value from its Range through Instantiate or
 * Prepare, and Apply then changes company or site state by that value. BaseEvent holds a list of
 * effects plus area, count and duration ranges. LoadFromNode deserializes a node into a temporary
 * BaseEvent and copies its fields onto the current instance. The XmlInclude list on AbstractEffect
 * lets the serializer read and write the listed subclasses inside that effects list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Setup;

namespace IndustryModel.Event
{
    [Serializable]
    [XmlInclude(typeof(ChangeCredits))]
    [XmlInclude(typeof(ChangeOpinion))]
    [XmlInclude(typeof(ChangeReserve))]
    [XmlInclude(typeof(ChangeYield))]
    [XmlInclude(typeof(DealDamage))]
    [XmlInclude(typeof(ModifyYield))]
    [XmlInclude(typeof(FollowupEvent))]
    [XmlInclude(typeof(ModifyProduction))]
    public class AbstractEffect
    {
        /// <summary>
        /// Compact form of an effect for network transfer; the base class fills only value, so ival
        /// stays 0 unless a subclass sets it.
        /// </summary>
        [Serializable]
        public struct InternalNetEffect {
            public float value;
            public long ival;
        }

        public Range valueRange;
        public float value;
        public string origin;

        public virtual string Caption => "";
        public virtual string CaptionShort => "";

        public AbstractEffect() {
            valueRange = new Range(0f, 100f);
        }

        /// <summary>
        /// The range is rebuilt from min, max and step, so the target gets its own Range instead of
        /// a shared one; origin is not copied here.
        /// </summary>
        public virtual void CopyTo(AbstractEffect tgt) {
            tgt.valueRange = new Range(valueRange.min, valueRange.max, valueRange.step);
            tgt.value = value;
        }

        public virtual InternalNetEffect NetSerialize() {
            return new InternalNetEffect {
                value = value
            };
        }

        public virtual void NetDeserialize(InternalNetEffect ne) {
            value = ne.value;
        }

        /// <summary>
        /// Turns a template into a concrete effect: MemberwiseClone copies every field, CopyTo
        /// replaces the range, and value is then drawn from the range. If the draw throws, the
        /// error is logged and the copy keeps the template's value.
        /// </summary>
        public virtual AbstractEffect Instantiate() {
            var ret = (AbstractEffect)MemberwiseClone();
            CopyTo(ret);
            try {
                ret.value = valueRange.GetStepped();
            } catch (Exception) {
                GlobalTools.LogError("Failed to retrieve Ranged Value: " + valueRange + " for Event " + ToString());
            }
            return ret;
        }

        public virtual void Prepare() {
            value = valueRange.GetStepped();
        }

        /// <summary>
        /// Does nothing in the base class; subclasses that change state override it.
        /// </summary>
        public virtual void Apply(Company c) {
        }

        public virtual bool IsVisible => true;


        /// <summary>
        /// These are static, so the `new` versions in subclasses are chosen by the type named at
        /// the call, not by an effect's runtime type.
        /// </summary>
        public static string ClassCaption() { return "Abstract Class"; }
        public static string RangeCaption() { return "Value Range"; }
    }

    public class BuildingEffect : AbstractEffect {
        public Resource res;
        /// <summary>
        /// Alias for the inherited value field, so drawing a value also sets the flat modifier.
        /// </summary>
        public float FlatModifier
        {
            get { return value;  }
            set{ this.value = value;  }
        }
        public float Multiplier { get; set; }

        public bool ApplyPositive { get; set; }
        public bool ApplyNegative { get; set; }

        /// <summary>
        /// ApplyNegative keeps its default of false, so by default only positive changes are
        /// applied.
        /// </summary>
        public BuildingEffect() : base() {
            res = Resource.people;
            ApplyPositive = true;
            Multiplier = 1f;
            FlatModifier = 0f;
        }
    }

    public class ChangeCredits : PermanentEffect
    {
        public ChangeCredits() : base() { }

        /// <summary>
        /// Positive amounts are booked as special income, and zero or negative ones as special
        /// cost. The amount keeps its sign, so a cost arrives as a negative number.
        /// </summary>
        public override void Apply(Company c) {
            MainCompany mc = c.parent;
            
            if (value > 0f)
                mc.ModifyAccountBalanceDirect(ReportGroup.specialincome, value);
            else
                mc.ModifyAccountBalanceDirect(ReportGroup.specialcost, value);
        }

        public override string Caption {
            get {
                if (value > 0f) return Loca.Get("effect_gaincredits", GlobalTools.nf(value));
                else return Loca.Get("effect_losecredits", GlobalTools.nf(-value));
            }
        }

        public override bool CompanySpecific => false;

        public new static string ClassCaption() { return "Change Credits"; }
        public new static string RangeCaption() { return "Credit-Mod"; }
    }

    public class ChangeOpinion : PermanentEffect
    {
        public Resource which;

        public ChangeOpinion() : base() { }

        public override void Apply(Company c) {
            c.parent.OpinionMod(value, which);
        }

        public new static string ClassCaption() { return "Change Opinion"; }
    }

    public class ChangeYield : PermanentEffect
    {
        public ChangeYield() : base() { }

        public override void Apply(Company c) {
            // Adds value to the initial yield with a floor of 6: a yield of 10 and a value of -8
            // give max(6, 2) = 6.
            c.site.InitialYield = Math.Max(6, c.site.InitialYield + value);
        }

        /// <summary>
        /// Value is divided by 100 before it is formatted with a signed percent pattern, so a value
        /// of 5 shows as "+5%".
        /// </summary>
        public override string Caption => Loca.Get("effect_changeyield", GlobalTools.nf(value/100f, "+#%;-#%"));

        public new static string ClassCaption() { return "Change Yield"; }
    }

    public class DealDamage : PermanentEffect
    {
        /// <summary>
        /// Percent of damage per unit, drawn again for each damaged unit; the effect's own value
        /// sets how many units are hit.
        /// </summary>
        public Range damageRange;

        public DealDamage() {
            damageRange = new Range(10, 20);
        }

        public override string Caption => Loca.Get("effect_dealdamage", GlobalTools.nf(damageRange.min), GlobalTools.nf(damageRange.max));

        public override void Apply(Company c) {
            // Fractions round down, so a value of 2.7 hits two units and any value from 0 to below
            // 1 does nothing.
            var count = (int)Math.Floor(value);
            if (count == 0) return;
            List<IndustryModel.Unit.SingleUnit> destroyables = new List<IndustryModel.Unit.SingleUnit>();
            foreach (var u in c.units)
                if (u.CanTakeDamage) destroyables.Add(u);
            // With fewer hits than damageable units, a random subset of that size is picked by
            // sorting on random keys; otherwise every damageable unit is hit once.
            if (count < destroyables.Count)
                destroyables = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Take(System.Linq.Enumerable.OrderBy(destroyables
                                                                                , x => GlobalTools.RandGen.Next()), count));
            // Each draw becomes a negative fraction: a draw of 15 is passed as -0.15.
            foreach (var kp in destroyables)
                kp.DamageUnit((damageRange.GetStepped() / -100d), c.ctime);
        }

        public new static string ClassCaption() { return "Deal Damage"; }
        public new static string RangeCaption() { return "Damaged Units"; }
    }

    public class ChangeReserve : PermanentEffect
    {

        public override string Caption {
            get {
                if (value > 0f)
                    return Loca.Get("effect_winreserve", GlobalTools.nf(value));
                else
                    return Loca.Get("effect_losereserve", GlobalTools.nf(-value));
            }
        }

        public ChangeReserve() : base() { }

        public override void Apply(Company c) {
            // The initial reserve moves by the full amount, while the current reserve is floored
            // at zero: a current reserve of 50 with a value of -80 ends at 0, and the initial
            // reserve drops by 80.
            c.site.InitialReserve += value;
            c.site.CurrentReserve = Math.Max(0.0, c.site.CurrentReserve + value);
        }

        public new static string ClassCaption() { return "Change Reserve"; }
    }

    [Serializable()]
    public class BaseEvent : AbstractXMLDataStorage
    {
        public enum AreaType { global, region, field };
        public enum DurationType { unused, Day, Week, Month };

        public List<AbstractEffect> effects = new List<AbstractEffect>();

        public string caption, description;
        public AreaType affectedArea = AreaType.global;
        public List<string> possibleArea = new List<string>();
        public Range affectedCount = new Range();

        public bool unique = true;
        public bool random = true;
        public bool highimpact = false;
        public string image;

        public Range duration = new Range();
        public DurationType dType = DurationType.unused;

        public BaseEvent() : base() { }

        /// <summary>
        /// Days per duration unit: 7 for Week, 30 for Month, and 1 for Day and unused.
        /// </summary>
        public static float fact(DurationType dt) {
            float fact = 1f;
            if (dt == DurationType.Week)
                fact = 7f;
            else if (dt == DurationType.Month)
                fact = 30f;
            return fact;
        }

        /// <summary>
        /// Lists and ranges are rebuilt for the target, but the effect objects inside effects are
        /// the same instances in both events.
        /// </summary>
        public virtual void CopyTo(BaseEvent eff) {
            eff.id = id;
            eff.unique = unique;
            eff.random = random;
            eff.highimpact = highimpact;
            eff.caption = caption;
            eff.description = description;
            eff.affectedArea = affectedArea;
            eff.possibleArea = new List<string>();
            eff.possibleArea.AddRange(possibleArea);
            eff.affectedCount = new Range(affectedCount.min, affectedCount.max, affectedCount.step);
            eff.effects = new List<AbstractEffect>();
            eff.effects.AddRange(effects);
            eff.duration = new Range(duration.min, duration.max, duration.step);
            eff.image = image;
            eff.dType = dType;
        }

        public override void LoadFromNode(XmlNode data) {
            // XmlResolver is set to null so the reader does not fetch external resources that the
            // XML references.
            XmlTextReader r = new XmlTextReader(new System.IO.StringReader(data.OuterXml));
            r.XmlResolver = null;
            XmlSerializer s = new XmlSerializer(typeof(BaseEvent));
            // The serializer always builds a new object, so the result is copied onto this
            // instance through CopyTo.
            var b = (BaseEvent)s.Deserialize(r);
            b.CopyTo(this);
        }

        public override void Save(XmlWriter wr) {
            XmlSerializer toXmlString = new XmlSerializer(typeof(BaseEvent));
            toXmlString.Serialize(wr, this);
        }
    }
}
