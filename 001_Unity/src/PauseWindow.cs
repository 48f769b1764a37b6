using UnityEngine;
using IndustryModel.Tool;

/// <summary>
/// Controls the Pause window that has various options, such as pausing/continuing/loading/etc. the game.
/// </summary>
public class PauseWindow : BaseWindow {
	/// <summary>
	/// Buttons, the order is Continue, Quit, Save, Load, Settings and CompanyDetails.
	/// </summary>
	public UIButton[] bts;
    static Dialog.DlgResult nx;
	
    protected override void Start()
    {
        base.Start();
		foreach(UIButton b in bts) {
			EventDelegate.Add(b.onClick, HandlePauseClick);
		}
    }
	
	public override void Show ()
	{
		base.Show ();
		// Button 0 is Continue, disabled at game over or during the tutorial.
		if (bts != null && bts.Length > 0) {
			// In a network game it is set even without a game over controller.
			if (GameOverControl.inst != null || NetworkTools.IsNetworkGame)
				bts[0].isEnabled = !((GameOverControl.inst != null && GameOverControl.inst.gameover) || TutorialControl.tutorialActive);
		}
		if (bts != null && bts.Length > 1) {
			// Button 1 is Quit, unavailable in network games.
			bts[1].isEnabled = !NetworkTools.IsNetworkGame;
		}
	}
	
	public void Init() {
	}
	
	void HandlePauseClick() {
		// The action is taken from the parent object's name after its first two characters.
		var cn = UIButton.current.transform.parent.name.Substring(2);
		// Continue, End and Settings match as prefixes; Save, Load and CompanyData must match
		// exactly.
		if (cn.IndexOf("Continue", System.StringComparison.Ordinal) == 0) {
			WindowMCP.inst.TogglePauseMenu();
			return;
		} else if (cn.IndexOf("End", System.StringComparison.Ordinal) == 0) {
			Dialog.ShowConfirm("dialog_confirmclosegame", delegate(int res) {
				if (res == 1)
                    MCP.LoadMainMenu();
			});
			return;
		} else if (cn.IndexOf("Settings", System.StringComparison.Ordinal) == 0) {
			WindowMCP.inst.ShowWindow("settings");
			return;
		} else if (cn == "Save") {
			WindowMCP.inst.saveloadWin.ShowSave();
			return;
		} else if (cn == "Load") {
			WindowMCP.inst.saveloadWin.ShowLoad();
			return;
		} else if (cn == "CompanyData") {
			WindowMCP.inst.cdata.Show();
			return;
		}
	}

}
