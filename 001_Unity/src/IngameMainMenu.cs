using DarkTonic.MasterAudio;
using UnityEngine;

/**
 * Controller class for an element of the Ingame Main Manu, an element where u have a button, which toggles an element that peeks in from the right
 * */
public class IngameMainMenu : MonoBehaviour
{
	public UIButton buttonSwitch, buttonSwitch2;
	public UISprite spriteMain;
	//if you can switch between tabs, would be cool to show what active tab is - via colors
	public TweenAlpha selFade;
	/**
	 * link to global controller - only gives the element offset so that it's changable between out and in
	 * */
	public IngameMMGlobalControl globcont;
	//animationTime
	public float tweenDuration;
	//Method to move it in and out - default is ease in and out
	public UITweener.Method tweenMethod = UITweener.Method.EaseInOut;
	//position if out and if in
	public Vector2 posOut = new Vector2 (0, 0);
	public Vector2 posIn = new Vector2 (-595, 0);

	UISprite spriteSwitch;
	TweenPosition tp;
	bool menuStateOut = false;

	public bool IsOut
	{
		get { return menuStateOut; }
	}

	void Start ()
	{
		spriteSwitch = buttonSwitch.GetComponentInChildren<UISprite> ();
		EventDelegate.Add (buttonSwitch.onClick, MenuToggle);
		if (buttonSwitch2 != null)
		{
			EventDelegate.Add (buttonSwitch2.onClick, MenuToggle);
		}
		// Every item starts pushed in, with the switch sprite flipped to match.
		spriteMain.transform.localPosition = new Vector3 (posIn.x, posIn.y, 0);
		if (spriteSwitch != null)
		{
			spriteSwitch.flip = UIBasicSprite.Flip.Horizontally;
		}
	}

	/**
	 * Switch state. When initializing with out, you should call it in start, because othwerwise the unpresence of an IngameMMGlobalControl 'll cause a NullPointerException
	 * So just call this once in start when you want to move it out right away
	 * @param toOut to same state I say
	 * */
	public void SetMenuState (bool toOut = true)
	{
		if (toOut != menuStateOut)
			MenuToggle ();
	}

	void TellTutorial ()
	{
		TutorialControl.Event ("mm_" + name + "_isin");
	}

	/**
	 * Button event
	 * */
	public void MenuToggle ()
	{
		// The running position tween is removed so the new one starts from the current position
		// and the two don't fight.
		if (tp != null)
		{
			DestroyImmediate (tp);
		}
		Vector3 posTo;
		if (menuStateOut)
		{
			posTo = new Vector3 (posIn.x, posIn.y, 0);
			if (selFade != null)
			{
				selFade.PlayReverse ();
				// Set replaces earlier handlers, so the tutorial "isin" event is raised once when
				// the fade-out finishes.
				EventDelegate.Set (selFade.onFinished, TellTutorial);
			}
			// Near-zero durations count as instant moves and play no sound.
			if (tweenDuration > 0.01f)
			{
				MasterAudio.PlaySound ("sfx_menu_in");
			}
		}
		else
		{
			posTo = new Vector3 (posOut.x, posOut.y, 0);
			if (selFade != null)
			{
				selFade.PlayForward ();
				EventDelegate.Remove (selFade.onFinished, TellTutorial);
			}
			TutorialControl.Event ("mm_" + name + "_goingout");
			if (tweenDuration > 0.01f)
			{
				MasterAudio.PlaySound ("sfx_menu_out");
			}
		}
		// This runs before the state flips, so it only fires when this item is going out.
		if (!menuStateOut && globcont != null)
		{
			globcont.MovingOut (this);
		}
		tp = TweenPosition.Begin (spriteMain.gameObject, tweenDuration, posTo);
		tp.method = tweenMethod;
		menuStateOut = !menuStateOut;
		if (spriteSwitch != null)
		{
			spriteSwitch.flip = (menuStateOut) ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
		}
	}

	/**
	 * Global menu fact: How long the menu element is
	 * */
	public float ElementWidth
	{
		get
		{
			// Each item takes a base of 130 units. Once the sprite has moved right of -10, it
			// takes the extra as well. For example, at x = 0 the width is 140.
			float width = 50 + 80;
			float posx = spriteMain.transform.localPosition.x;
			if (posx > -10)
			{
				width += posx + 10;
			}
			return width;
		}
	}
}
