/*
 * Shows a localized message with a character sprite and a coloured background, through a static
 * instance set in Start. The four-argument Show puts a bold localized headline above the localized
 * body before calling ShowMessage.
 */
using UnityEngine;
using IndustryModel;

public class EventMessage : EventMessageBase {	
	
	public UISprite charbg;
	public UISprite charfg;
	
	public static EventMessage inst;

	public static bool Visible {
		get {
			return inst._visible;
		}
	}

    protected override void Start()
    {
		base.Start();
		inst = this;
	}

    public static void Show(string text, string chara, string bg="white") {
		inst.ShowMessage(Loca.Get(text), chara, bg);
	}
	
	public static void Show(string hl, string text, string chara, string bg) {
		string ntext = "[b]" + Loca.Get(hl) + "[/b]\n\n" + Loca.Get(text);
		inst.ShowMessage(ntext, chara, bg);
	}
	
	public static void HideWindow() {
		inst.HandleHideClick();
	}

    public void ShowMessage(string text, string chara, string bg = "white")
    {
        // The background sprite name is built from bg, so the default gives "charabg_white".
        charbg.spriteName = "charabg_" + bg;
        charfg.spriteName = chara;

        lblText.text = text;
        Show();
    }
}
