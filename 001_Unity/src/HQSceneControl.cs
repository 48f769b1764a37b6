using UnityEngine;

/// <summary>
/// Sits on the root object of the HQ scene, which holds all of the scene. It announces the scene
/// to SceneManager as soon as the scene is loaded, and shows or hides it while the scene stays
/// loaded beside a field scene.
/// </summary>
public class HQSceneControl : MonoBehaviour {

	void Awake() {
		// SceneManager waits for this after loading the HQ scene.
		if (SceneManager._i != null) {
			SceneManager._i.hqscene = this;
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
