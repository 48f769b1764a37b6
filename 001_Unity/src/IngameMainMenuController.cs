using System;
using IndustryModel;
using IndustryModel.Tool;
using UnityEngine;

public class IngameMainMenuController : MonoBehaviour
{
	public Color bgColor;
	//make an instance for every non-ingame window you would want to open with a button on the in-game sidebar
	//bt = Button
	//win = name of window to open up
	public MenuButton[] bts;
	public IngameMainMenu mm;
	public UILabel caption;

	public bool useBgColor = true;

	void Start ()
	{
		foreach (MenuButton mb in bts)
		{
			if (mb.bt != null)
			{
				EventDelegate.Add (mb.bt.onClick, OnMenuButtonClick);
			}
			if (mb.hvf != null)
			{
				EventDelegate.Add (mb.hvf.onHover, OnMenuButtonHover);
			}
		}
	}

	void OnMenuButtonHover ()
	{
		if (caption != null)
		{
			foreach (MenuButton mb in bts)
			{
				// HoverForward.current tells which button raised the hover, because all of them
				// share this one handler.
				if (ReferenceEquals (mb.hvf, HoverForward.current))
				{
					if (HoverForward.over && !string.IsNullOrEmpty (mb.cap))
					{
						caption.text = Loca.Get (mb.cap);
					}
					else
					{
						caption.text = string.Empty;
					}
					break;
				}
			}
		}
	}

	void OnMenuButtonClick ()
	{
		foreach (MenuButton mb in bts)
		{
			if (ReferenceEquals (mb.bt, UIButton.current))
			{
				if (!string.IsNullOrEmpty (mb.win))
				{
					WindowMCP.inst.ShowWindow (mb.win);
				}
				break;
			}
		}
	}

	/**
	 * Enables or disables the local buttons here and the icons in the scenario thing. Anyhow this changes the way once the connection state is green or something other than that
	 * @param en whether things should be enabled or disabled
	 * */
	public void SetEnabled (bool en)
	{
		foreach (MenuButton mb in bts)
		{
			// bt is used here without a null check, unlike in Start, so every entry needs a
			// button.
			mb.bt.isEnabled = en;
			if (mb.bticon != null)
			{
				mb.bticon.state = (en) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
			}
		}
	}

	void OnValidate ()
	{
		//on validate is changing things in editor
		if (bts == null || bts.Length == 0 || !useBgColor)
		{
			return;
		}

		foreach (MenuButton mb in bts)
		{
			if (mb.bt == null)
			{
				continue;
			}
			UIWidget w = mb.bt.tweenTarget.GetComponent<UIWidget> ();
			if (w != null)
			{
				w.color = bgColor;
				TweenColor t = w.GetComponent<TweenColor> ();
				if (t != null)
				{
					t.from = bgColor;
					t.to = bgColor;
				}
			}
			mb.bt.defaultColor = bgColor;
			mb.bt.hover = bgColor;
			mb.bt.pressed = bgColor;
		}
	}

	[Serializable]
	public struct MenuButton
	{
		public string win;
		public string cap;
		public UIButton bt;
		public UIButtonColorCursor bticon;
		public HoverForward hvf;
	}
}
