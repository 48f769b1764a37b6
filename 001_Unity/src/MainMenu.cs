/*
 * Runs the title menu. Awake wires data paths, loads stored settings and base data, and registers
 * the menu as the window interface. Start binds the buttons, picks a background and finds or
 * creates the LoadGameControl. The start, continue and load paths fill that control with a
 * scenario, file, game or raw bytes, then call LoadMain, which fades in the loading panel and
 * switches to the "mainui" scene when the fade ends.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using DarkTonic.MasterAudio;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Tool;
using UnityEngine;

/**
 * Okay so the Mainmenu, the place where you can choose the games options as well a fancy credit overview thing, opened upon clicking credits duh
 * */
public class MainMenu : MonoBehaviour, IWindowMCP
{
	public string forumURI = "http://forum.oilgame.example";
	public string updateURI = "http://steamcommunity.com/app/STEAM_APP_ID/announcements";
	public GameObject win;
	public UIButton btStartNet, btStart, btLoad, btEnd, btCarreer, btContinue, btSettings, btCredits, btReview, btForum;
	public MainMenuScenario mms;
	public SettingsWindow settings;
	public SaveLoadWindow loadgame;
	public CreditsControl cc;
	public FreeGameControl fgc;
	public NetworkCreateWindow lobby;
	public GameObject ButtonParent;
	public GameObject ReviewParent;
	public UIGrid grid;

	public UIPanel pLoading;
	
	//bg can have a list of files to be loaded...
	public UITexture bg;
	public string[] backgroundImageList;
	
	LoadGameControl lgc;
	BaseWindow cwin;
	public static MainMenu i;
	static System.Comparison<SaveGameFile> ja;
	UICamera.ControlScheme oldscheme = UICamera.ControlScheme.Touch;

	void OnEnable ()
	{
		// Routes the game model's log callbacks to the engine console while this menu is enabled.
		GlobalTools.logInfo = LogInfo;
		GlobalTools.logWarning = LogWarning;
		GlobalTools.logError = LogError;
	}

	void Awake ()
	{
		GlobalTools.GetDataDir = MCP.GetDataDir;
		GlobalTools.GetPersonalPath = MCP.GetPersonalPath;
		PersistentDataController.Load ();
		SettingsWindow.RestoreVolume ();
		// Base data and language are loaded in Awake, so they exist before any Start binds buttons
		// or builds the scenario list.
		LoadBase ();
		WindowMCP.iface = this;
	}
	/**
	 * Initializes the whole thing
	 * */

	void Start ()
	{
		EventDelegate.Add (btCarreer.onClick, ShowScenario);
		EventDelegate.Add (btStart.onClick, StartGame);
		if (btStartNet != null)
		{
			EventDelegate.Add (btStartNet.onClick, StartNetwork);
		}
		EventDelegate.Add (btLoad.onClick, LoadGame);
		EventDelegate.Add (btEnd.onClick, EndGame);
		EventDelegate.Add (btCredits.onClick, GameCredits);
		EventDelegate.Add (btSettings.onClick, GameSettings);
		EventDelegate.Add (btContinue.onClick, ContinueGame);
		EventDelegate.Add (btReview.onClick, ReviewGame);
		EventDelegate.Add (btForum.onClick, ForumGame);

		if (backgroundImageList != null && backgroundImageList.Length > 0)
		{
			// Random.Range with integer bounds excludes the upper bound, so with three names the
			// index is 0, 1 or 2.
			bg.mainTexture = Resources.Load <Texture2D> (backgroundImageList[UnityEngine.Random.Range (0, backgroundImageList.Length)]);
		}

		mms.InitScenarios ();
		ButtonParent.SetActive (true);
		if (!SteamWorks.Ready)
		{
			ReviewParent.SetActive (false);
			grid.cellHeight = 49.0f;
			grid.repositionNow = true;
		}

		// The LoadGameControl lives on an object tagged LGC. An existing one is reused, otherwise
		// a new one is created, so one is always there to fill before loading.
		GameObject lgo = GameObject.FindGameObjectWithTag ("LGC");
		if (lgo == null)
		{
			lgo = new GameObject ();
			lgo.tag = "LGC";
			lgo.AddComponent <LoadGameControl> ();
		}
		lgc = lgo.GetComponent <LoadGameControl> ();
		i = this;
		Show ();
	}

	void LogInfo (String msg)
	{
		UnityEngine.Debug.Log (msg);
	}

	void LogWarning (String msg)
	{
		UnityEngine.Debug.LogWarning (msg);
	}

	void LogError (String msg)
	{
		UnityEngine.Debug.LogError (msg);
	}

	void GameSettings ()
	{
		settings.Show ();
	}
	/**
	 * Load base game data
	 * */

	void LoadBase ()
	{
		try
		{
			BaseGameData lbase = new BaseGameData ();
			XmlDocument xd = new XmlDocument ();
			xd.Load (GlobalTools.GetDataDir () + "gamedata.xml");
			lbase.LoadFromNode (xd.DocumentElement.SelectSingleNode ("basegamedata"));
			UnityEngine.Debug.Log ("Loaded base");
		}
		catch (Exception e)
		{
			// A missing or broken data file is only logged, and language setup below still runs.
			UnityEngine.Debug.LogError ("PANIC: Failed loading gamedata.xml!");
			UnityEngine.Debug.LogException (e);
		}
		LocaControl.InitLanguage ();
	}

	/**
	 * Check for new version.
	 **/
	void CheckForNewVersion ()
	{
		// The prompt appears only when the stored last version differs from the current one and
		// SteamWorks is ready. A result of 1 opens the group overlay outside the editor, otherwise
		// it opens the update page in the browser.
		if (PersistentDataController.general.lastversion != GameVersion.ver && SteamWorks.Ready)
		{
			Dialog.ShowConfirm (Loca.Get ("msg_newversionreleased"), delegate (int res)
			{
				if (res == 1)
				{
					if (SteamWorks.Ready && !Application.isEditor)
					{
						SteamFriends.ActivateGameOverlay ("OfficialGameGroup");
					}
					else
					{
						Application.OpenURL (updateURI);
					}
				}
			});

			PersistentDataController.Save ();
		}
	}
	//helper functions
	/**
	 * Show main menu, and update buttons (for example if u need to play your savegame)
	 * */

	public void Show ()
	{
		win.SetActive (true);
		// The continue button is enabled only when reading the save folder returns at least one
		// entry.
		SaveGameFile[] arrSaveGameFile = GameControl.inst.ReadSavegameFolder (GlobalTools.GetPersonalPath ("save"), "igame", true);
		btContinue.isEnabled = arrSaveGameFile.Length > 0;

		CheckForNewVersion ();
	}
	/**
	 * hide menu
	 * */

	public void Hide ()
	{
		win.SetActive (false);
	}
	/**
	 * Calls free game dialog.
	 * **/

	public void StartGame ()
	{
		fgc.Show ();
	}
	/**
	 * Calls network game dialog and initializes multiplayer
	 * */

	public void StartNetwork ()
	{
		lobby.Show ();
	}
	/**
	 * Start the given scenario
	 * */

	public void StartScenario (BaseScenario scenario)
	{
		// Only the scenario id and file are set here; the load itself happens after the fade
		// started by LoadMain.
		lgc.scenarioID = scenario.id;
		lgc.filename = scenario.GameFile;
		LoadMain ();
	}

	public void ShowingWindow (BaseWindow bw)
	{
		// Opening a window hides the menu and keeps the window so Update can close it. Closing it
		// shows the menu again and reruns the version check in Show.
		cwin = bw;
		Hide ();
	}

	public void HidingWindow (BaseWindow bw)
	{
		cwin = null;
		Show ();
	}

	/**
	 * Opens the steam review page
	 * */

	public void ReviewGame ()
	{
		if (SteamWorks.Ready)
		{
			SteamWorks.ActivateReview ();
		}
		else
		{
			Dialog.Show ("Steam init failed", null);
		}
	}



	/**
	 * Hide or show mouse cursor depending on control scheme
	 * Close the current window, if special key pressed (ESC f.e.)
	 * */
	void Update ()
	{
		// Cursor visibility changes only when the control scheme changes, so it is hidden for
		// controllers and shown otherwise without being reset each frame.
		if (oldscheme != UICamera.currentScheme)
		{
			if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
			{
				Cursor.visible = false;
			}
			else
			{
				Cursor.visible = true;
			}
			oldscheme = UICamera.currentScheme;
		}
		// The right mouse button also counts as close. An open dialog is cancelled first, and the
		// current window is closed only when no dialog is open.
		bool mbd = Input.GetMouseButtonDown (1);
		if (cInput.GetKeyDown ("CloseWindow") || (cInput.GetKeyDown ("ControllerCancel") && InputControl.ControllerActive) || mbd)
		{
			if (Dialog.Visible)
			{
				Dialog.inst.CancelDialog ();
			}
			else if (cwin != null)
			{
				cwin.OnBtClose ();
			}
		}
	}

	/**
	 * Browse to the forum
	 * */

	public void ForumGame ()
	{
		if (SteamWorks.Ready && !Application.isEditor)
		{
			SteamFriends.ActivateGameOverlayToWebPage (forumURI);
		}
		else
		{
			Application.OpenURL (forumURI);
		}
	}

	/**
	 * Continues the most recent savegame
	 * */

	void ContinueGame ()
	{
		List<SaveGameFile> savefiles = new List<SaveGameFile> ();
		savefiles.AddRange (GameControl.inst.ReadSavegameFolder (GlobalTools.GetPersonalPath ("save"), "igame", false));
		// Comparing f2 to f1 sorts newest first, so a file from yesterday comes before one from
		// last week and index 0 is the most recent save.
		savefiles.Sort (delegate (SaveGameFile f1, SaveGameFile f2)
		{
			return f2.FileDate.CompareTo (f1.FileDate);
		});
		lgc.filename = savefiles [0].FilePath;
		LoadMain ();
	}
	/**
	 * Shows the scenario selection
	 * **/

	void ShowScenario ()
	{
		Hide ();
		mms.Show ();
	}

	void GameCredits ()
	{
		Hide ();
		cc.Show ();
	}

	void LoadGame ()
	{
		try
		{
			loadgame.ShowLoad ();
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogException (e);
		}
	}

	public void LoadGameFile (string path)
	{
		lgc.filename = path;
		LoadMain ();
	}

	public void LoadGameData (Game g)
	{
		lgc.SetGame (g);
		LoadMain ();
	}

	public void PrepareGameData (Game g)
	{
		// Unlike LoadGameData, this only hands the game over and does not call LoadMain.
		lgc.SetGame (g);
	}

	public void LoadGameRaw (byte[] g)
	{
		lgc.SetGameRaw (g);
		LoadMain ();
	}

	/// <summary>
	/// show loading panel, then load the main scene
	/// </summary>
	public void LoadMain ()
	{
		pLoading.GetComponent <LoadScreenController> ().ShowNewTex ();
		// The panel starts fully transparent and fades to opaque over half a second. The finished
		// event then loads the scene, so the screen is covered during the switch.
		pLoading.alpha = 0;

		TweenAlpha tw = TweenAlpha.Begin (pLoading.gameObject, 0.5f, 1);
		EventDelegate.Set (tw.onFinished, LoadMainFinalize);
	}

	void LoadMainFinalize ()
	{
		Application.LoadLevel ("mainui");
	}
	/**
	 * quits game and archives the output log
	 * */

	void EndGame ()
	{
		// In the editor this pauses play instead of quitting; builds archive the output log before
		// quitting.
		if (Application.isEditor)
		{
			UnityEngine.Debug.Break ();
		}
		else
		{
			MCP.ArchiveOutputLog ();
			Application.Quit ();
		}
	}
}
