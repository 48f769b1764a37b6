/*
 * When the pointer enters or leaves, sets or clears the SceneCamControllerInput hover flag for
 * every direction marked in dir, so one trigger can drive several directions.
 */
using IndustryModel;
using UnityEngine;

public class SceneCamHoverTrigger : MonoBehaviour {
    public SceneCamControllerInput.ButtonHoverControl dir;

    public SceneCamControllerInput scc;

    public void OnHover(bool isin) {
        // No input if scc is not assigned as property
        if (scc == null) {
            return;
        }
        if (dir.moveWest) scc.extControl.moveWest = isin;
        if (dir.moveEast) scc.extControl.moveEast = isin;
        if (dir.moveNorth) scc.extControl.moveNorth = isin;
        if (dir.moveSouth) scc.extControl.moveSouth = isin;
    }
}
