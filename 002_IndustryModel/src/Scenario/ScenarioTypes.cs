/*
 * Enums for a target's progress state and the situation a score is calculated in.
 */
using IndustryModel.Unit;

namespace IndustryModel.Scenario
{
    public enum TargetState
    {
        Open,
        Done,
        Failed
    }

    public enum ScoreCalcType
    {
        ingame,
        gameoverlost,
        gameoverwon
    }
}
