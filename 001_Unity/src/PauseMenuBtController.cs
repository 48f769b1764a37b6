/*
 * Wires the pause-menu button's click to the window manager's pause-menu toggle.
 */
using UnityEngine;

public class PauseMenuBtController : MonoBehaviour {

	public UIButton btPauseMenu;

	void Start () {
		EventDelegate.Add(btPauseMenu.onClick, TogglePauseMenu);
	}
	
	private void TogglePauseMenu() {
		WindowMCP.inst.TogglePauseMenu();
	}
}
