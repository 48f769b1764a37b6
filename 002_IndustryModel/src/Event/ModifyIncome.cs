/*
 * A temporary effect type that adds nothing to the TemporaryEffect base.
 */
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Setup;

namespace IndustryModel.Event
{
    public class ModifyIncome : TemporaryEffect
    {
        public ModifyIncome() { }
    }
}
