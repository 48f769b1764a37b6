using System.Xml.Serialization;
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Setup;

namespace IndustryModel.Event
{
    /// <summary>
    /// Changes made by successful events.
    /// </summary>
    public class PermanentEffect : AbstractEffect
    {
        /// <summary>
        /// Applied once and never reverted.
        /// </summary>
        public PermanentEffect() { }

        /// <summary>
        /// Is this effect specific for a single company, or does it have an effect for the whole industry/society
        /// </summary>
        public virtual bool CompanySpecific
        {
            // true: applied per affected company; false: applied once per parent company.
            get { return true; }
        }
    }
}
