/*
 * A SingleUnit subtype whose only addition is a ToString that wraps the base text in a Vehicle
 * label.
 */
using IndustryModel.Setup;

namespace IndustryModel.Unit
{
    public class Vehicle : SingleUnit
    {
        public Vehicle() : base()
        {

        }
        public Vehicle(BaseUnit bu) : base(bu)
        {

        }

        public override string ToString()
        {
            return string.Format("[Vehicle: {0}]", base.ToString());
        }
    }

}
