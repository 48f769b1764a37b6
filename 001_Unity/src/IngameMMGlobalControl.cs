using UnityEngine;

public class IngameMMGlobalControl : MonoBehaviour
{
	public float widthSurplus = 200;
	public IngameMainMenu[] menuItems;
	public UISprite background;
	public static IngameMMGlobalControl inst;

	void Start ()
	{
		foreach (IngameMainMenu imm in menuItems)
		{
			imm.globcont = this;
		}
		inst = this;
	}

	public void SetAnimationTime (float tm)
	{
		foreach (IngameMainMenu imm in menuItems)
		{
			imm.tweenDuration = tm;
		}
	}

	void Update ()
	{
		// Items are laid out left to right, each one shifted by the current width of the ones
		// before it, so open menus push the later ones along.
		float pos = 0;
		foreach (IngameMainMenu imm in menuItems)
		{
			imm.transform.localPosition = new Vector3 (pos, 0, 0);
			pos += imm.ElementWidth;
		}
		background.width = Mathf.RoundToInt (pos + widthSurplus);
	}

	/**
	 * Call this to note any other element you need to move out of the way, because another opened
	 * @param which this one is not moved as its part of the action
	 * */
	public void MovingOut (IngameMainMenu which)
	{
		// This keeps only one menu open. Every other open item is toggled back in.
		foreach (IngameMainMenu imm in menuItems)
		{
			if (!ReferenceEquals (imm, which) && imm.IsOut)
			{
				imm.MenuToggle ();
			}
		}
	}
}
