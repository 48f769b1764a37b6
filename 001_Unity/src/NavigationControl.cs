/*
 * Drives a navigation bar of up to five buttons, each tied by index to an entry in nav. Clicking a
 * button opens that entry's window through WindowMCP unless it is already the current entry.
 * UpdateButtons writes localized captions and highlights the current one; it runs at start and
 * again via OnLocalize when the language changes. OnValidate does the same setup in the editor
 * with raw captions, and also sets the head icon and hides unused buttons and separators.
 */
using System;
using UnityEngine;
using IndustryModel.Tool;
using IndustryModel;

public class NavigationControl : MonoBehaviour
{
	public enum HeadIcon
	{
		None,
		Corporation,
		WareHouse,
		Factory,
		Office,
		Market,
		Energy
	}

	public enum CurrentEntry { Entry1, Entry2, Entry3, Entry4, Entry5 }

	public UIButton bt1;
	public UIButton bt2;
	public UIButton bt3;
	public UIButton bt4;
	public UIButton bt5;

	public GameObject[] hrs;
	public UISprite spIcon;

public  NaviEntry [] nav;

	public CurrentEntry current;
	public Color currentColor;
	public HeadIcon icon;

	public Color defaultColor = Color.black;

	void Start()
	{
		OnLocalize();
		InitButtons();
	}

	public void SetCurrent(CurrentEntry which)
	{
		current = which;
		UpdateButtons();
	}

	#region internal stuff

	private void InitSingleButton(UIButton bt)
	{
		if (bt != null)
		{
			EventDelegate.Add(bt.onClick, ButtonClick);
		}
	}

	private void InitButtons()
	{
		InitSingleButton(bt1);
		InitSingleButton(bt2);
		InitSingleButton(bt3);
		InitSingleButton(bt4);
		InitSingleButton(bt5);
	}

	/// <summary>
	/// UIButton.current tells which button fired; clicking the button of the current entry does
	/// nothing.
	/// </summary>
	private void ButtonClick()
	{
		if (UIButton.current == bt1)
		{
			if (current != CurrentEntry.Entry1)
			{
				ShowWindow(0);
			}
		}
		if (UIButton.current == bt2)
		{
			if (current != CurrentEntry.Entry2)
			{
				ShowWindow(1);
			}
		}
		if (UIButton.current == bt3)
		{
			if (current != CurrentEntry.Entry3)
			{
				ShowWindow(2);
			}
		}
		if (UIButton.current == bt4)
		{
			if (current != CurrentEntry.Entry4)
			{
				ShowWindow(3);
			}
		}
		if (UIButton.current == bt5)
		{
			if (current != CurrentEntry.Entry5)
			{
				ShowWindow(4);
			}
		}
	}

	private void ShowWindow(int which)
	{
		// An index past the end of nav only logs a warning and opens nothing.
		if (nav.Length > which)
		{
			WindowMCP.inst.ShowWindow(nav[which].window);
		}
		else
		{
			UnityEngine.Debug.LogWarning("Button Event " + which + " for undefined navigation target");
		}
	}

	private void SetButton(UIButton bt, string caption, bool isCurrent)
	{
		
		var lab = bt.GetComponent<UILabel>();
		lab.text = caption;
		lab.color = isCurrent ? currentColor : defaultColor;
		// The button's default color is set to the label color so that button tinting keeps the
		// highlight instead of resetting it.
		bt.defaultColor = lab.color;
	}

	private void UpdateButtons()
	{
		if (nav.Length > 0)
		{
			// Captions are localization keys, so they are passed through Loca.Get here.
			SetButton(bt1, Loca.Get(nav[0].caption), current == CurrentEntry.Entry1);
		}
		if (nav.Length > 1)
		{
			SetButton(bt2, Loca.Get(nav[1].caption), current == CurrentEntry.Entry2);
		}
		if (nav.Length > 2)
		{
			SetButton(bt3, Loca.Get(nav[2].caption), current == CurrentEntry.Entry3);
		}
		if (nav.Length > 3)
		{
			SetButton(bt4, Loca.Get(nav[3].caption), current == CurrentEntry.Entry4);
		}
		if (nav.Length > 4)
		{
			SetButton(bt5, Loca.Get(nav[4].caption), current == CurrentEntry.Entry5);
		}
	}

	private string clang = string.Empty;

	void OnLocalize()
	{
		// Captions are rebuilt only when the language differs from the last one applied.
		if (clang != Loca.lang)
		{
			clang = Loca.lang;
			UpdateButtons();
		}
	}

	void OnValidate()
	{
		if (spIcon != null)
		{
			// The icon sprite name is built from the enum name, e.g. Factory gives "icon_Factory".
			spIcon.spriteName = "icon_" + icon.ToString();
		}

		if (nav != null)
		{
			if (bt1 != null)
			{
				bt1.gameObject.SetActive(nav.Length > 0);
				if (nav.Length > 0)
				{
					// In the editor the caption is shown as the raw key, without localization.
					SetButton(bt1, nav[0].caption, current == CurrentEntry.Entry1);
				}
			}

			if (bt2 != null)
			{
				bt2.gameObject.SetActive(nav.Length > 1);
				if (nav.Length > 1)
				{
					SetButton(bt2, nav[1].caption, current == CurrentEntry.Entry2);
				}
			}
			if (bt3 != null)
			{
				bt3.gameObject.SetActive(nav.Length > 2);
				if (nav.Length > 2)
				{
					SetButton(bt3, nav[2].caption, current == CurrentEntry.Entry3);
				}
			}
			if (bt4 != null)
			{
				bt4.gameObject.SetActive(nav.Length > 3);
				if (nav.Length > 3)
				{
					SetButton(bt4, nav[3].caption, current == CurrentEntry.Entry4);
				}
			}
			if (bt5 != null)
			{
				bt5.gameObject.SetActive(nav.Length > 4);
				if (nav.Length > 4)
				{
					SetButton(bt5, nav[4].caption, current == CurrentEntry.Entry5);
				}
			}
		}

		// i carries over between both loops: the first min(nav, hrs) separators are shown and the
		// rest hidden, e.g. 3 entries and 5 separators turn on 0 to 2 and off 3 and 4.
		int i = 0;

		for (; i < Mathf.Min(nav.Length, hrs.Length); i++)
		{
			if (hrs[i] != null)
			{
				hrs[i].SetActive(true);
			}
		}

		for (; i < hrs.Length; i++)
		{
			if (hrs[i] != null)
			{
				hrs[i].SetActive(false);
			}
		}
	}

	#endregion

	[Serializable]
	public struct NaviEntry
	{
		public string window;
		public string caption;
	}
}
