/*
 * A temporary effect that scales the output of one resource. GetMultiplier returns 1 + value/100
 * for the matching resource and defers to the base for any other. The captions localize the
 * resource name and show value as a signed percentage.
 */
using System.Xml.Serialization;
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Setup;

namespace IndustryModel.Event
{
    /// <summary>
    /// A temporary modification of the production of a resource
    /// </summary>
    public class ModifyProduction : TemporaryEffect
    {
        public Resource which;

        public ModifyProduction()
        {

        }

        /// <summary>
        /// This override keeps which when copying. Without it, Instantiate would yield a plain
        /// TemporaryEffect that has no resource.
        /// </summary>
        public override TemporaryEffect Clone()
        {
            ModifyProduction ret = new ModifyProduction();
            CopyTo(ret);
            ret.which = which;
            return ret;
        }

        public override string Caption
        {
            get
            {
                // Value is divided by 100 because the percent format multiplies by 100, so a
                // stored 25 prints as +25% and -10 as -10%.
                return Loca.Get("effect_modifyproduction", 
                    Loca.Get("res_" + which),
                    GlobalTools.nf(value / 100f, "+0%;-0%"));
            }
        }

        public override string CaptionShort
        {
            get
            {
                return Loca.Get("effect_modifyproduction_short", Loca.Get("res_" + which),
                    GlobalTools.nf(value / 100f, "+0%;-0%"));
            }
        }

        /// <summary>
        /// With value 25 this gives 1.25, and with -40 it gives 0.6. Other resources get the base
        /// result of 1.
        /// </summary>
        public override float GetMultiplier(Resource res)
        {
            return which == res ? (1f + (value / 100f)) : base.GetMultiplier(res);
        }

        public static string ClassCaption()
        {
            return "Modify Production";
        }

        public override string ToString()
        {
            return string.Format("[ModifyProduction {0} by {1} expire {2}]", which, value, expiration);
        }
    }
}
