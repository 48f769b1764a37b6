using System;
using UnityEngine;
using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Unit;

/// <summary>
/// Places a bought unit in the scene shown, through that scene's BuildingPlacement: the unit's
/// model follows the mouse until a click puts it down (FinalizePlacement) or the build mode is
/// cancelled. The buyer learns the outcome through the callback given to InitiateBuild.
/// </summary>
public class BuildMode : MonoBehaviour {
	/// <summary>
	/// The placement of the scene shown; SceneManager sets it whenever a scene camera registers.
	/// </summary>
	public BuildingPlacement bp;

	private static BuildMode inst;

	/// <summary>
	/// The buyer's callback (placed, show the buy window again); set while a unit is placed.
	/// </summary>
	private Action<bool, bool> done;

	private bool cancelShowWindow;

	/// <summary>
	/// True while a unit is placed.
	/// </summary>
	public static bool BuildingModeActive {
		get { return inst != null && inst.isBuilding; }
	}

	public bool isBuilding {
		get { return done != null; }
	}

	void Awake() {
		inst = this;
	}

	/// <summary>
	/// Starts placing the unit bought by cc in the scene shown, which is cc's. done gets (true,
	/// false) once the unit is placed, (false, showwindow) when the placement is cancelled.
	/// </summary>
	public void InitiateBuild(SingleUnit unit, Company cc, Action<bool, bool> done) {
		if (isBuilding) {
			CancelBuildMode(false);
		}
		// The models lie where BuildingPlacement.SpawnUnit loads them for the scene.
		string path = (unit.CommodityID == "hq" ? "UnitsHQ/" : "Units/") + unit.Unit.model;
		GameObject prefab = Resources.Load(path) as GameObject;
		if (prefab == null) {
			GlobalTools.LogWarning("BuildMode: failed loading unit prefab " + path + " for " + cc.name + "'s unit " + unit);
			done(false, true);
			return;
		}
		this.done = done;
		cancelShowWindow = false;
		bp.callback = PlacementDone;
		bp.SpawnBuilding(prefab, unit, SceneManager._i.buildingTooltipPool.GetSingleElement());
		TutorialControl.Event("winopen_placeunit");
	}

	/// <summary>
	/// BuildingPlacement's callback: the unit was put down, or its placement cancelled.
	/// </summary>
	void PlacementDone(bool success) {
		if (!isBuilding) {
			return;
		}
		// Cleared before the call, so the buyer can start the next placement from it.
		Action<bool, bool> d = done;
		done = null;
		bp.callback = null;
		d(success, !success && cancelShowWindow);
	}

	/// <summary>
	/// Cancels the placement; showwindow tells the buyer to open its window again.
	/// </summary>
	public void CancelBuildMode(bool showwindow) {
		if (!isBuilding) {
			return;
		}
		cancelShowWindow = showwindow;
		bp.CancelPlacement();
	}

	/// <summary>
	/// Takes the unit's model out of the scene and gives its tooltip back, as for a cancelled
	/// placement or a purchase that failed after placing.
	/// </summary>
	public void RemoveBuilding(SingleUnit unit) {
		PlacedBuilding pb = unit.placedModel as PlacedBuilding;
		unit.placedModel = null;
		if (pb != null) {
			pb.DestroyUnit();
		}
	}

	/// <summary>
	/// Uses the placement of the scene shown now; a placement going on in the scene left is
	/// cancelled.
	/// </summary>
	public void SetBuildingPlacement(BuildingPlacement newbp) {
		if (isBuilding && bp != newbp) {
			CancelBuildMode(false);
		}
		bp = newbp;
	}

	/// <summary>
	/// Gives the tooltip of a building taken out of the scene back to the tooltip pool.
	/// </summary>
	public static void UnlinkTooltip(BuildingTooltip tt) {
		SceneManager._i.buildingTooltipPool.DeactivateSingleElement(tt.gameObject);
	}
}
