/*
 * Large event window with three layouts: plain text, text with an effects list on the dark colour
 * set, or text with choice buttons. Each show loads the event image from Resources under "events/"
 * plus the character name and sets the headline key. Closing reports the chosen button's index
 * through the static callback, or -1 when the window is closed any other way.
 */
using UnityEngine;

public class EventMessageBig : EventMessageBase {
    public Translate headline;
    public UITexture bg;
	
	public delegate void CallbackFunction(int choice);	
	public static CallbackFunction callback;

    private enum Elements { basetext, effects, choice };

    [System.Serializable]
    public struct ColSet {
        public Color bgUpper;
        public Color bgLower;
    }

    public ColSet Light;
    public ColSet Dark;
	
	public UIWidget bgUpper;
	public UIWidget bgLower;
	public UILabel topText;

    public GameObject buttonParent;

    [System.Serializable]
    public struct ChoiceButton {
        public UILabel caption;
        public UIButton bt;
    }
    public ChoiceButton[] buttons;

    public GameObject effectParent;
    public UILabel effects;

    private static EventMessageBig inst;	

	public static bool Visible {
		get {
			return inst._visible;
		}
	}

    protected override void Start () {
		base.Start();
		inst = this;
	}
	
	private void SetBase(string hl, string chara)
    {
        bg.mainTexture = (Texture2D)Resources.Load("events/" + chara, typeof(Texture2D));
        headline.LangKey = hl;

        foreach (ChoiceButton b in buttons)
        {
            EventDelegate.Add(b.bt.onClick, ChooseItem);
        }
    }
	
	private void ChooseItem() {
		for (int i = 0; i < buttons.Length; i++) {
			// UIButton.current is the button whose click is being handled, so the loop maps it
			// back to its index in buttons.
			if (buttons[i].bt == UIButton.current) {				
				HideWith(i);
				return;
			}
		}
	}
	
	private void ShowStuff(Elements what)
    {        
        // One of the three content parts is active at a time. topText shows for the effects and
        // choice layouts, lblText only for plain text, and the dark colours are used only for
        // effects.
        effectParent.SetActive(what == Elements.effects);
        buttonParent.SetActive(what == Elements.choice);
        lblText.gameObject.SetActive(what == Elements.basetext);
        topText.gameObject.SetActive(what != Elements.basetext);

        bgUpper.color = (what == Elements.effects ? Dark.bgUpper : Light.bgUpper);
        bgLower.color = (what == Elements.effects ? Dark.bgLower : Light.bgLower);
    }
	
	public void ShowSimpleMessage(string hl, string text, string chara) {
		SetBase(hl, chara);		
        lblText.text = text;
		ShowStuff(Elements.basetext);
        Show();
	}
	
	public void ShowEffectMessage(string hl, string text, string chara, string effect) {
		SetBase(hl, chara);	
		topText.text = text;
		ShowStuff(Elements.effects);
        effects.text = effect;
		Show();
	}
	
	public void ShowChoiceMessage(string hl, string text, string chara, string[] choices) {
		SetBase(hl, chara);	
		topText.text = text;
        ShowStuff(Elements.choice);
		// Buttons past the end of choices are hidden. With three buttons and two choices, index 2
		// is deactivated, and any choices beyond the button count are not shown.
		for (int i = 0; i < buttons.Length; i++) {
			if (i < choices.Length) {
				buttons[i].caption.text = choices[i];
				buttons[i].bt.gameObject.SetActive(true);
			} else {
				buttons[i].bt.gameObject.SetActive(false);
			}
		}
		Show();
	}
	
	private void HideWith(int which) {
		// Calling the base close directly keeps the override from reporting -1 ahead of the chosen
		// index.
		base.HandleHideClick();
		if (callback != null) {
			callback(which);
		}
	}

    /// <summary>
    /// Reached from the close buttons and from controller OK in the base Update, so those closes
    /// report -1.
    /// </summary>
    protected override void HandleHideClick() {
		base.HandleHideClick();
		if (callback != null) {
			callback(-1);
		}
	}
	
	public static void HideWindow() {
		inst.HandleHideClick();
	}
	
	public static void Show(string hl, string text, string chara) {
		inst.ShowSimpleMessage(hl, text, chara);
	}
}
