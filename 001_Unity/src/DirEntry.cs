using System.Collections.Generic;
using UnityEngine;
using IndustryModel.Data;

/// <summary>
/// One entry of the help directory tree. Its children hang below it, so the entry covers its own
/// line and all of theirs; a click opens its page in the help window.
/// </summary>
public class DirEntry : MonoBehaviour
{
	public UIButton bt;
	public UILabel lblCaption;

	/// <summary>
	/// Height of the entry's own line.
	/// </summary>
	public int elHeight = 30;

	/// <summary>
	/// Entries one level below, filled by the help window.
	/// </summary>
	public List<DirEntry> children = new List<DirEntry>();

	private HelpEntry entry;

	/// <summary>
	/// The own line plus all lines of the children below it.
	/// </summary>
	public int TotalHeight
	{
		get
		{
			int h = elHeight;
			foreach (DirEntry de in children)
			{
				h += de.TotalHeight;
			}
			return h;
		}
	}

	void Start()
	{
		EventDelegate.Add(bt.onClick, HandleClick);
	}

	void HandleClick()
	{
		WindowMCP.inst.helpwin.ShowHelp(entry);
	}

	/// <summary>
	/// pos is relative to the parent: the column for a top-level entry, the parent entry otherwise.
	/// </summary>
	public void SetEntry(HelpEntry he, Vector3 pos)
	{
		entry = he;
		transform.localPosition = pos;
		lblCaption.text = he.Headline;
	}
}
