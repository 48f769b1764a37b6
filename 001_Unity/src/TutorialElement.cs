/*
 * Shows a tutorial panel by pausing the shared TimeController and activating its GameObject,
 * returning continueOnClick to the caller; Hide only deactivates and does not unpause.
 */
using UnityEngine;

public class TutorialElement : MonoBehaviour
{
	public UILabel lblContent;
	public UIButton btBackground;
	public GameObject[] additional;
	public bool showDispCont = true;
	public bool continueOnClick = true;
	
	protected void OnEnable()
	{
	}
	
	public bool Show()
	{
		TimeController.inst.Paused = true;
		gameObject.SetActive(true);
		return continueOnClick;
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public bool Visible {
		// activeSelf ignores inactive parents, so this can be true while the panel is hidden by
		// its hierarchy.
		get { return gameObject.activeSelf; }
	}
}
