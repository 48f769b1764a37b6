using UnityEngine;
using IndustryModel;
using IndustryModel.Tool;
using IndustryModel.Data;

/// <summary>
/// One row of the message list; the row's background button both opens the related window and shows
/// the message priority as a tint.
/// </summary>
public class MessageEntry : MonoBehaviour
{
	public UISprite background;
	public UILabel date;
	public UILabel text;
	public Color[] priobg = new Color[] { Color.white, Color.green, Color.blue, Color.yellow, Color.red };

	[HideInInspector]
	public Company company;

	public float labelPad = 20;

	private UIButton btBg;

	[HideInInspector]
	public MessageControl Cont
	{
		set;
		get;
	}

	void Start()
	{
		if (background == null)
		{
			background = GetComponent<UISprite>();
		}
		btBg = background.GetComponent<UIButton>();
		EventDelegate.Add(btBg.onClick, HandleClick);
	}

	private void HandleClick()
	{
		// Machine and building messages open the unit overview for the unit whose UniqueID matches;
		// only the current company's units are searched, so other companies' messages only log.
		if (m.area == Message.Area.machine || m.area == Message.Area.building)
		{
			foreach (var u in GameControl.inst.game.CurrentCompany.units)
			{
				if (u.UniqueID == m.senderid)
				{
					WindowMCP.inst.unitOverview.ShowUnit(u);
					return;
				}
			}
			GlobalTools.LogInfo("MessageEntry: Didn't find Unit with UniqueID " + m.senderid);
		}
		// Only the storage-full message is routed; other storage messages do nothing on
		// click.
		if (m.area == Message.Area.storage && m.langkey == "msg_storagefull")
		{
			WindowMCP.inst.ShowWindow("market");
			return;
		}
		// Check if this is a contract
		if (m.area == Message.Area.contract)
		{
			WindowMCP.inst.ShowWindow("opencontracts");
			return;
		}
	}

	/// <summary>
	/// Pass a ScrollView through for the generally dragging.
	/// </summary>
	public UIScrollView ScrollView
	{
		// The drag component is looked up once and cached, so this setter may run before Start.
		set
		{
			if (ds == null)
			{
				ds = background.GetComponent<UIDragScrollView>();
			}
			ds.scrollView = value;
		}
	}

	#region setup

	/// <summary>
	/// This just checks if the entry-height is still good.
	/// </summary>
	private void CheckHeight()
	{
		// calculate expected height differences
		var v = text.drawingDimensions;
		// The label's drawn height plus labelPad is the height the background should have; any
		// mismatch asks the container to re-lay the list.
		var textheight = Mathf.Abs(v.w - v.y);

		if (textheight + labelPad != background.height)
		{
			Cont.NeedResort = true;
		}
	}

	/// <summary>
	/// Sets the texts according to the given data.
	/// </summary>
	private void UpdateDataDisplay()
	{
		bool showCompany = company != GameControl.inst.game.CurrentCompany;

		if (date != null)
		{
			date.text = GlobalTools.dtf(m.date, Loca.Get("shortdateformat"));
		}

		string msg = string.Empty;

		// String arguments are themselves translated as language keys before being inserted; null
		// arguments become empty text instead of failing the format.
		if (m.data != null && m.data.Length > 0)
		{
			string[] ds = new string[m.data.Length];

			for (int i = 0; i < ds.Length; i++)
			{
				if (m.data[i] is string)
				{
					ds[i] = Loca.Get(m.data[i] as string);
				}
				else if (m.data[i] != null)
				{
					ds[i] = m.data[i].ToString();
				}
				else
				{
					ds[i] = string.Empty;
				}
			}
			msg = Loca.Get(m.langkey, ds);
		}
		else
		{
			msg = Loca.Get(m.langkey);
		}

		// Messages from a company other than the one being played get its name as a prefix, e.g.
		// "[Name] text".
		if (showCompany && company != null)
		{
			msg = "[" + company.name + "] " + msg;
		}

		text.text = msg;

		// Anchors are refreshed after the text changes so CheckHeight compares against the new
		// background size.
		background.UpdateAnchors();

		// Set background color
		Color defcol = (priobg.Length > m.priority) ? priobg[m.priority] : priobg[0];
		// This can run from SetData before Start has cached the button.
		if (btBg == null)
		{
			btBg = background.GetComponent<UIButton>();
		}
		// Update button colors
		defcol.a = 0.01f;
		btBg.defaultColor = defcol;
		defcol.a = 0.25f;
		btBg.hover = defcol;
		defcol.a = 0.50f;
		btBg.pressed = defcol;
		btBg.UpdateColor(true);

		CheckHeight();
	}
	#endregion

	#region API

	public float Height
	{
		get
		{
			// Anchors are updated first so the height reflects the current text, not the last
			// layout.
			background.UpdateAnchors();
			return background.height;
		}
	}

	/// <summary>
	/// Sets the data.
	/// </summary>
	public void SetData(Message mess, Company cc, Color maincol)
	{
		m = mess;
		company = cc;
		text.color = maincol;
		UpdateDataDisplay();
	}

	/// <summary>
	/// Updates the current company.
	/// </summary>
	public void UpdateCurrentCompany()
	{
		UpdateDataDisplay();
	}
	#endregion

	private UIDragScrollView ds;
	private Message m;
}
