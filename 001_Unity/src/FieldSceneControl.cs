using UnityEngine;
using IndustryModel;
using IndustryModel.Data;

/// <summary>
/// Sits on the root object of a field scene, which holds all of the scene. It announces the scene
/// to SceneManager as soon as the scene is loaded, and shows or hides it while the HQ scene is
/// loaded beside it.
/// </summary>
public class FieldSceneControl : MonoBehaviour {
	/// <summary>
	/// The field company this scene shows: the current company when the scene was loaded.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	public Company cc;

	/// <summary>
	/// The building placement of this scene.
	/// </summary>
	public BuildingPlacement bp;

	void Awake() {
		// SceneManager loads a field scene after making its company the current one, and waits
		// for this.
		if (GameControl.inst.game != null) {
			cc = GameControl.inst.game.CurrentCompany;
		}
		if (SceneManager._i != null) {
			SceneManager._i.cscene = this;
		}
	}

	/// <summary>
	/// Activates the scene; its BuildingPlacement becomes BuildingPlacement.bp again when enabled.
	/// </summary>
	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
