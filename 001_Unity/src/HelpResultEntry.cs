using System;
using System.Text.RegularExpressions;
using UnityEngine;
using IndustryModel.Data;

/// <summary>
/// One hit of the help search: the page's headline and the piece of its text around the searched
/// words; a click opens the page in the help window.
/// </summary>
public class HelpResultEntry : MonoBehaviour
{
	public UIButton bt;
	public UILabel lblHeadline;
	public UILabel lblExcerpt;

	/// <summary>
	/// Characters shown before and after the hit.
	/// </summary>
	public int excerptChars = 40;

	private HelpEntry entry;

	void Start()
	{
		EventDelegate.Add(bt.onClick, HandleClick);
	}

	void HandleClick()
	{
		WindowMCP.inst.helpwin.ShowHelp(entry);
	}

	public void SetEntry(HelpEntry he, string search)
	{
		entry = he;
		lblHeadline.text = he.Headline;

		// Markup such as [url=...] is dropped so a cut never leaves half a tag. A hit only in the
		// headline shows the start of the text.
		string text = Regex.Replace(he.Text, @"\[[^\]]*\]", string.Empty);
		int hit = Math.Max(0, text.IndexOf(search, StringComparison.CurrentCultureIgnoreCase));
		int from = Math.Max(0, hit - excerptChars);
		int to = Math.Min(text.Length, hit + search.Length + excerptChars);
		string excerpt = to > from ? text.Substring(from, to - from) : string.Empty;
		if (from > 0) excerpt = "..." + excerpt;
		if (to < text.Length) excerpt += "...";
		lblExcerpt.text = excerpt;
	}
}
