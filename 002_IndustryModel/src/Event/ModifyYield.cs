/*
 * A temporary effect with no behavior of its own that only supplies static captions for its class
 * and its range.
 */
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Setup;

namespace IndustryModel.Event
{
    public class ModifyYield : TemporaryEffect
    {
        public ModifyYield() { }

        public static string ClassCaption()
        {
            return "Modify Yield";
        }

        public static string RangeCaption()
        {
            return "YieldMod";
        }
    }
}
