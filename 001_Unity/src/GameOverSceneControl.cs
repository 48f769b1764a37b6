using UnityEngine;

/// <summary>
/// Sits in the game over scene and reports to GameOverControl once the scene is activated, which
/// then has the won or lost setting shown.
/// </summary>
public class GameOverSceneControl : MonoBehaviour {
	/// <summary>
	/// The scene's variants for a won game; one of them is shown.
	/// </summary>
	public GameObject[] wonVariants;

	/// <summary>
	/// The scene's variants for a lost game; one of them is shown.
	/// </summary>
	public GameObject[] lostVariants;

	void Start() {
		GameOverControl.inst.GameOverSceneLoaded(this);
	}

	/// <summary>
	/// Shows variant x of the won or lost setting and hides all others; x -1 picks one at random.
	/// </summary>
	public void ShowScene(bool won, int x) {
		foreach (GameObject go in wonVariants) {
			go.SetActive(false);
		}
		foreach (GameObject go in lostVariants) {
			go.SetActive(false);
		}
		GameObject[] variants = won ? wonVariants : lostVariants;
		if (variants.Length == 0) {
			return;
		}
		if (x < 0) {
			x = Random.Range(0, variants.Length);
		}
		variants[x].SetActive(true);
	}
}
