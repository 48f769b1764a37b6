/*
 * Shows one message as a date and a localized text line on alternating tinted backgrounds. SetData
 * stores the message and company and rebuilds the labels at once; UpdateBG must be called
 * separately to apply the tint.
 */
using UnityEngine;
using IndustryModel;
using IndustryModel.Tool;
using IndustryModel.Data;

public class MessageEntrySimple : MonoBehaviour
{
	public UILabel lblDate;
	public UILabel lblMessage;
	public UISprite[] bg;
	public int altpos;
	public Color[] normalBgTint;

	private Message m;
	private Company company;

	public void UpdateBG()
	{
		if (bg != null && bg.Length > 0)
		{
			foreach (var b in bg)
			{
				// The tint is picked by altpos modulo the tint count, so with two tints altpos 3
				// uses index 1 and rows alternate.
				b.color = normalBgTint[altpos % normalBgTint.Length];
			}
		}
	}

	private void UpdateDataDisplay()
	{
		bool showCompany = company != GameControl.inst.game.CurrentCompany;

		if (lblDate != null)
		{
			lblDate.text = GlobalTools.dtf(m.date, "dd/MMM");
		}

		string msg = string.Empty;

		if (m.data != null && m.data.Length > 0)
		{
			string[] ds = new string[m.data.Length];

			for (int i = 0; i < ds.Length; i++)
			{
				// String data items are treated as localization keys, other objects use ToString,
				// and nulls become empty, so the template always gets one argument per item.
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

		// The company name is prefixed only for messages from a company other than the current
		// one.
		if (showCompany && company != null)
		{
			msg = "[" + company.name + "] " + msg;
		}

		lblMessage.text = msg;
	}

	#region API

	/// <summary>
	/// Sets the data.
	/// </summary>
	public void SetData(Message mess, Company cc)
	{
		m = mess;
		company = cc;

		UpdateDataDisplay();
	}
	#endregion
}
