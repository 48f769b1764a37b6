/*
 * Runs a controller-only radial quick menu. Pressing ControllerMainMenu shows the menu, switches
 * UICamera to the controller scheme and hides and locks the cursor. While it is open, each frame
 * the stick direction selects one of eight buttons; releasing the key opens the selected button's
 * window, hides the menu and restores the mouse. The button array must hold at least eight
 * entries, one per direction.
 */
using UnityEngine;
using IndustryModel;
using UTNotLiteFunctions;

public class RadialMenuControl : MonoBehaviour
{
	[System.Serializable]
	public class RadialButton
	{
		public string function;
		public string caption;
		public UIButton bt;
	}

	public RadialButton[] button;

	public GameObject baseObj;
	public UILabel caption;

	public UICamera maincam;

	private RadialButton cbutton;

	void Start()
	{
		baseObj.SetActive(false);
	}

	private void SetCurrentButton(RadialButton rb)
	{
		if (rb == null)
		{
			caption.text = string.Empty;
		}
		// Reselecting the same button returns early, so hover states and messages are sent only on
		// a change.
		if (cbutton == rb)
		{
			return;
		}
		cbutton = rb;
		// Update all buttons
		foreach (RadialButton rrb in button)
		{
			// The chosen button is set to hover and sent OnHover true; every other button is reset
			// to normal.
			if (rrb == rb)
			{
				rrb.bt.SetState(UIButtonColor.State.Hover, false);
				caption.text = Loca.Get(rrb.caption);
				rrb.bt.SendMessage("OnHover", true);
			}
			else
			{
				rrb.bt.SetState(UIButtonColor.State.Normal, false);
				rrb.bt.SendMessage("OnHover", false);
			}
		}
	}

	private int GetCurrentButton(float v, float h)
	{
		// Each axis must pass 0.6 to count, and the eight sectors are numbered clockwise from the
		// top; e.g. v 0.8 and h 0.7 gives 1, while v 0.5 and h 0.5 gives -1.
		float threshold = 0.6f;

		float absv = Mathf.Abs(v);
		float absh = Mathf.Abs(h);

		// Top
		if (v > threshold && absh < threshold)
			return 0;
		// Top Right
		if (v > threshold && h > threshold)
			return 1;
		// Right
		if (absv < threshold && h > threshold)
			return 2;
		// Bot Right
		if (v < -threshold && h > threshold)
			return 3;
		// Bot 
		if (v < -threshold && absh < threshold)
			return 4;
		// Bot Left
		if (v < -threshold && h < -threshold)
			return 5;
		// Left
		if (absv < threshold && h < -threshold)
			return 6;
		// Top Left
		if (v > threshold && h < -threshold)
			return 7;
		return -1;
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		if (!InputControl.ControllerActive)
			return;
		// Quickmenu
		if (!WindowMCP.ScreenLocked && !UICamera.inputHasFocus && InputControl.ControllerActive && cInput.GetKeyDown("ControllerMainMenu"))
		{
			baseObj.SetActive(true);
			// Set the current cam to not use the mouse
			UICamera.currentScheme = UICamera.ControlScheme.Controller;
			maincam.useMouse = false;
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
		}
		if (baseObj.activeSelf)
		{
			float v = cInput.GetAxis("NavigateV");
			float h = cInput.GetAxis("NavigateH");
			int cb = GetCurrentButton(v, h);
			if (cb == -1)
			{
				SetCurrentButton(null);
			}
			else
			{
				SetCurrentButton(button[cb]);
			}
			// A release with the stick centered has no current button, so the menu just closes.
			if (cInput.GetKeyUp("ControllerMainMenu"))
			{
				if (cbutton != null && !string.IsNullOrEmpty(cbutton.function))
				{
					WindowMCP.inst.ShowWindow(cbutton.function);
				}
				baseObj.SetActive(false);
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
				maincam.useMouse = true;
			}
		}
	}
}
