/*
 * Interface through which a visible unit can be told to destroy itself.
 */
using IndustryModel.Tool;
using IndustryModel.Scenario;

namespace IndustryModel.Unit
{
    #region VisibleUnit extension interfaces

    public interface IVisibleUnit
    {
        void DestroyUnit();
    }
    #endregion
}
