/*
 * Base class for modal message windows. Show activates the window and pauses the time controller.
 * Hide restores the earlier pause state, then asks MessageControl for the next message, and when
 * none is shown and the game is over it shows the game-over screen.
 */
using UnityEngine;

public class EventMessageBase : MonoBehaviour {
	public GameObject window;
	public UIButton[] btClose;
	public UILabel lblText;
	
	protected bool wasPaused;
	protected bool _visible;
	
    protected virtual void Start () {
		Hide();
		foreach (UIButton b in btClose) {
			EventDelegate.Add(b.onClick, HandleHideClick);
		}
	}
	
	protected virtual void Update() {
		if (_visible && InputControl.ControllerButton("ControllerOk")) {
			HandleHideClick();
		}
	}

    protected virtual void HandleHideClick()
    {
		Hide();
	}
	
	protected virtual void Show() {
		window.SetActive(true);
		if (TimeController.inst != null) {
			// Only a Show while hidden records the pause state, so a second Show does not
			// overwrite it with true.
			if (!_visible) wasPaused = TimeController.inst.Paused;
			TimeController.inst.Paused = true;
		}
		_visible = true;
	}
	
	protected virtual void Hide() {
		window.SetActive(false);
		_visible = false;
		
		if (TimeController.inst != null) {
			TimeController.inst.Paused = wasPaused;
		}
		
		if (!MessageControl.ShowNextHPMessage()) {
			if (GameOverControl.inst.gameover) {
				GameOverControl.inst.ShowGameover();
			}
		}
	}
	
}
