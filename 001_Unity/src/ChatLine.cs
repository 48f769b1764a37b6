/*
 * Fills the name and text labels, then fits the parent's height to the text.
 */
using UnityEngine;

public class ChatLine : MonoBehaviour {

	public UILabel playername, text;
	public UIWidget parent;
	public void SetData(string pname, string t)
	{
		playername.text = pname;
		text.text = t;
		parent.height = text.height;
	}
}
