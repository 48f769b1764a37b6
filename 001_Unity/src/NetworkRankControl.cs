using UnityEngine;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Tool;
using DarkTonic.MasterAudio;

/// <summary>
/// Behaviour beim live Turnierscreen.
/// </summary>
public class NetworkRankControl : MonoBehaviour {
	/// <summary>
	/// Label Kurzversion.
	/// </summary>
	public UILabel rankShort;
	/// <summary>
	/// Label langversion.
	/// </summary>
	public Translate rankLong;
	public UIButton btScoreboard;
	
	/// <summary>
	/// Mein Unternehmen
	/// </summary>
	[System.NonSerialized]
	MainCompany mc;
	/// <summary>
	/// Mein Player
	/// </summary>
	[System.NonSerialized]
	GamePlayer gp;
	
	/// <summary>
	/// Instanz.
	/// </summary>
	public static NetworkRankControl _i;
	
	/// <summary>
	/// Gibt es überhaupt was zu steuern?.
	/// </summary>
	void Start() {
		// Turnier display only exists in network games; in single player the script switches
		// itself off and never registers as the instance.
		if (!NetworkTools.IsNetworkGame) {
			enabled = false;
			return;
		}
		// _i stays null outside network games, so callers must check it before use.
		_i = this;
	}
	
	/// <summary>
	/// Initialisieren des Scripts.
	/// </summary>
	public void Initialize() {
		mc = GameControl.inst.game.HQ;
		gp = DormeZaNetworkManager.MyPlayer;
		// Initialize adds handlers every time it runs, so calling it twice would register
		// duplicate clicks, day changes and value handlers.
		EventDelegate.Add(btScoreboard.onClick, HandleScoreboardClick);
		TimeController.inst.TimeCont.OnDayChange += DayChanged;
		foreach(GamePlayer player in DormeZaNetworkManager.inst.players) {
			player.CompanyValueChanged += allgp_CompanyValueChanged;
		}
		// Parameter 1 holds the number of players, fixed at initialization; parameter 0 is the own
		// position, set in UpdatePositionData.
		rankLong.UpdateSingleParam(1, DormeZaNetworkManager.inst.players.Count.ToString());
	}

	/// <summary>
	/// Ein CompanyValue eines Spielers hat sich geändert
	/// </summary>
	void allgp_CompanyValueChanged() {
		UpdatePositionData();
	}
	
	/// <summary>
	/// Kontrollieren und arbeiten beim Daywchsel.
	/// </summary>
	void DayChanged() {
		// Recomputes the own company value once per day and pushes it to the player object, which
		// in turn can trigger CompanyValueChanged and a rank refresh.
		gp.SetCompanyValue(mc.UpdateCompanyValue(true));
		gp.UpdateTargetState();
	}
	
	/// <summary>
	/// Die Anzeige aktualisieren, wenn sich Positionsdaten geändert haben.
	/// </summary>
	public void UpdatePositionData() {
		var pos = DormeZaNetworkManager.inst.GetCurrentPosition().ToString();
		rankShort.text = pos;
		rankLong.UpdateSingleParam(0, pos);
	}
	
	/// <summary>
	/// Öffnen des Turnierfensters.
	/// </summary>
	void HandleScoreboardClick() {
		WindowMCP.inst.ShowWindow("score");
	}
}
