using System.Text;
using UnityEngine;

/// <summary>
/// One row of the unit info bar: its value, and a tooltip with a text and, where company, region or
/// event effects change the value, the calculation behind it as caption and value columns. The
/// caption's Translate sits on the row itself (UnitInfoBar relabels the delay row through it).
/// </summary>
public class UnitDetailEntry : MonoBehaviour
{
	public UILabel value;

	/// <summary>
	/// The tooltip text.
	/// </summary>
	public UILabel ttText;

	/// <summary>
	/// The tooltip's calculation: one line per AddCalcEntry, captions and values side by side.
	/// </summary>
	public UILabel ttCalcCaption;
	public UILabel ttCalcValue;

	/// <summary>
	/// Shown next to the value while it differs from the unit's base value.
	/// </summary>
	public GameObject modifiedMark;

	private StringBuilder calcCaption = new StringBuilder();
	private StringBuilder calcValue = new StringBuilder();
	private bool modified;

	/// <summary>
	/// True while effects change the value; only then are the mark and the calculation shown.
	/// </summary>
	public bool ValueModified
	{
		get
		{
			return modified;
		}
		set
		{
			modified = value;
			modifiedMark.SetActive(value);
			ttCalcCaption.gameObject.SetActive(value);
			ttCalcValue.gameObject.SetActive(value);
		}
	}

	public void ClearCalc()
	{
		calcCaption.Length = 0;
		calcValue.Length = 0;
		ttCalcCaption.text = string.Empty;
		ttCalcValue.text = string.Empty;
	}

	public void AddCalcEntry(string caption, string val)
	{
		calcCaption.AppendLine(caption);
		calcValue.AppendLine(val);
		ttCalcCaption.text = calcCaption.ToString();
		ttCalcValue.text = calcValue.ToString();
	}

	public void UpdateTooltip(string s)
	{
		ttText.text = s;
	}
}
