/*
 * Boots the game scene and holds the glue around it. Start loads persisted settings, routes the
 * model library's logging, path and achievement hooks to engine functions, picks the load-control
 * object and starts its loading. When loading finalizes, FinalizeLoading fetches the child
 * controllers, restores the current company or opens field selection, starts stats and the daily
 * autosave check, and hands off to the network manager in a networked game. Other members switch
 * the current company, load a save or the main menu, confirm quitting, and lower video quality
 * while the frame rate stays low.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Event;
using IndustryModel.Tool;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

public class MCP: MonoBehaviour
{
	public StringBuilder mylog=new StringBuilder();
	/// <summary>
	/// Number of consecutive low-fps checks, one per interval, before one quality step is dropped.
	/// </summary>
	private const int maxFailFPS = 3;
	private BaseGameData bgd;
	public LoadScreenController Loading;
	private LoadGameControl lcont;
	private CompanyController compcont;
	private TimeController tc;
	public MessageControl msgc;
	/// <summary>
	/// A frame rate below this value counts as a failed check in QualityAutoAdjust.
	/// </summary>
	private int lowerfpsLimit=10;
	private MiscController misc;
	public WindowMCP wincont;
	public LogoGenerator logogen;
	public SceneManager sm;
	public GameObject mainNavigation;
	public bool FreegameStartmode=false;
	public static MCP i;
	public OEStatsController stats;
	public FPSCounter fc;
	/// <summary>
	/// Set by LoadMainMenu and cleared in Start; the network manager reads it to skip victory
	/// checks while leaving.
	/// </summary>
	public static bool LoadingMainmenu;
	
	/// <summary>
	/// Separator used to build paths; GetPersonalPath also converts its slashes to match it.
	/// </summary>
	private static string folderDelimiter ="/";

	void Start()
	{
		PersistentDataController.Load();
		SettingsWindow.RestoreVolume();
		LoadingMainmenu = false;
		i = this;
		InitializeBasics();

		if(fc == null)
			fc=GetComponent<FPSCounter>();
		// A single tagged object is expected; when there are several, objects whose name contains
		// debug are destroyed until the first other one is picked.
		GameObject[] lgcs=GameObject.FindGameObjectsWithTag("LGC");
		GameObject targetlgc=null;
		if(lgcs.Length == 1)
		{
			targetlgc=lgcs[0];
		} else if(lgcs.Length == 0) {
			Dialog.Show("PANIC: No LGC found!", null);
			Debug.LogError("No LGC found!!");
			return;
		} else {
			foreach(GameObject lgc in lgcs)
			{
				if(lgc.name.ToLower().Contains("debug"))
					Destroy(lgc);
				else
				{
					targetlgc=lgc;
					break;
				}
			}
		}
		lcont=targetlgc.GetComponent<LoadGameControl>();
		lcont.Loading=Loading;
		// FinalizeLoading is subscribed before DoLoad starts, so it is in place when loading
		// completes.
		lcont.OnFinalize+=FinalizeLoading;
		StartCoroutine(lcont.DoLoad());

		// Every log message is appended to mylog; messages about a referenced script also log a
		// managed stack trace.
		Application.logMessageReceived += Application_logMessageReceived;
	}

	void Application_logMessageReceived(string condition, string stackTrace, LogType type)
	{
		if( condition.Contains("referenced script") )
		{
			System.Diagnostics.StackTrace trace=new System.Diagnostics.StackTrace();
			Debug.LogError("Stacktrace: "+stackTrace+"\n"+trace.ToString());
		}
		mylog.AppendLine(condition);
	}

	/// <summary>
	/// Routes the model library's logging, data paths and achievement calls to this layer; Start
	/// runs it before loading begins.
	/// </summary>
	void InitializeBasics()
	{
		GlobalTools.logInfo=Debug.Log;
		GlobalTools.logWarning=Debug.LogWarning;
		GlobalTools.logError=Debug.LogError;
		GlobalTools.GetDataDir = GetDataDir;
		GlobalTools.GetPersonalPath=GetPersonalPath;
		GlobalTools.achieveSomething = UnlockAchievement;
	}

	void UnlockAchievement(string which)
	{
		if(stats != null)
			stats.SetAchievementUnlocked(which);
		else
			GlobalTools.LogWarning("MCP: stats unset to UnlockAchievement( "+which+" )");
	}

	public static string GetDataDir()
	{
		return Application.dataPath+folderDelimiter+"_gamedata"+folderDelimiter;
	}

	/// <summary>
	/// Builds a per-user folder under Documents, appending subfolder when one is given, creates it
	/// if missing, then converts every slash to folderDelimiter; the result ends with a delimiter.
	/// </summary>
	public static string GetPersonalPath(string subfolder)
	{
		string res=System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments)+folderDelimiter+"OilEnterprise"+folderDelimiter;
		if(!string.IsNullOrEmpty(subfolder)) {
			res+=subfolder+folderDelimiter;
		}
		if(!System.IO.Directory.Exists(res))
			System.IO.Directory.CreateDirectory(res);
		if(folderDelimiter == "/")
			res = res.Replace('\\','/');
		else if (folderDelimiter == "\\")
			res = res.Replace('/','\\');

		return res;
	}

	/// <summary>
	/// Makes cc the current company in both the controller and the game, rebuilds the windows for
	/// its site's commodity market, and then shows its scene through a coroutine.
	/// </summary>
	public void SetCurrentCompany(Company cc, bool loadScene = true)
	{
		Game mygame=GameControl.inst.game;
		SceneManager.loading=true;
		compcont.CurrentCompany=cc;
		mygame.CurrentCompany=cc;
		wincont.InitializeWindows(cc, mygame.mc[cc.site.CommodityID], mygame);
		msgc.OnCurrentCompanyChanged();
		if(cc.parent == null)
		{
			Debug.LogWarning("Current Company "+cc+" doesn't have a parent");
		}
		GameOverControl.inst.InitializeGameover(cc.parent);
		StartCoroutine(ShowCompanyScene(cc, loadScene));
	}


	IEnumerator ShowCompanyScene(Company cc, bool loadScene)
	{
		sm.compcont=compcont;
		yield return StartCoroutine(sm.ShowCompanyScene(cc, loadScene));
		// After the first field scene loads in a network game, the local player reports it while
		// still in the loadfield state.
		if(NetworkTools.IsNetworkGame && DormeZaNetworkManager.MyPlayer.state == GamePlayer.GameState.loadfield) {
			DormeZaNetworkManager.MyPlayer.CallCmdFirstSceneLoaded();
		}
	}

	/// <summary>
	/// Runs when loading completes; the child controllers are looked up here, so they must exist
	/// under this object by then.
	/// </summary>
	void FinalizeLoading()
	{
		if(fc != null) StartCoroutine(QualityAutoAdjust(1f));
		SettingsWindow.RestoreVolume();
		SettingsWindow.RestoreMenuAnim();
		PersistentDataController.ApplyQualityLevel();
		compcont=GetComponentInChildren<CompanyController>();
		tc=GetComponentInChildren<TimeController>();
		Game mygame=GameControl.inst.game;
		msgc=GetComponentInChildren<MessageControl>();
		tc.TimeCont=mygame.tc;
		if(mygame.CurrentCompany != null)
			SetCurrentCompany(mygame.CurrentCompany, false);
		else
			wincont.InitializeWindows(mygame.HQ, mygame.mc[mygame.MainCommID], mygame);

		misc=GetComponentInChildren<MiscController>();
		misc.SetGlobalQueue(mygame);
		msgc.GQ=mygame.globalmsg;
		msgc.InitSiteQueues(mygame.HQ);

		// A game saved before its first field was chosen goes back to choosing one.
		if(mygame.IsScenarioStart || mygame.HQ.children.Count == 0) {
			// Cleared so that reloading this game later doesn't repeat the start choice.
			mygame.IsScenarioStart=false;
			if(mygame.IsTutorial)
			{
				TutorialControl.Init();
			} else {
				TutorialControl.Hide();
				// Free games, and games with no field yet, open the map with navigation hidden
				// until DeactivateFreegameStartmode; scenarios open the scenario window instead.
				if(mygame.IsFreeGame || mygame.HQ.children.Count == 0)
				{
					wincont.ShowLocation("viewmap");
					mainNavigation.SetActive(false);
					FreegameStartmode=true;
					Loading.Hide();
				} else {
					wincont.ShowWindow("scenario");
				}
			}
		} else if(!mygame.IsTutorial) {
			TutorialControl.Hide();
		}

		
		stats = new OEStatsController();
		stats.Initialize();
		stats.SetGlobQueue(mygame.globalmsg);

		mygame.tc.OnDayChange += new IndustryModel.Tool.TimeControl.SimpleEvent(CheckAutosave);

		Debug.Log ("MCP: Finalizeloading complete");
		
		// Network games hand over to the manager, while local games update the company value here.
		if(mygame.IsNetworkGame)
		{
			Debug.Log ("MCP: Finalizeloading called on NetMan");
			DormeZaNetworkManager.inst.FinalizeLoadingGame();
		} else {
			mygame.HQ.UpdateCompanyValue(false);
		}
	}

	public void DeactivateFreegameStartmode()
	{
		FreegameStartmode=false;
		mainNavigation.SetActive(true);
	}

	void CheckAutosave()
	{
		// Autosaves on the first day of each month; the extraction achievement check runs every
		// day.
		if(TimeController.inst.CurrentTime.Day == 1) {
			wincont.saveloadWin.DoAutosave();
		}

		stats.CheckExtractionAchievement(GameControl.inst.game.HQ);
	}

	/// <summary>
	/// On Windows players only, copies the engine output log into the personal log folder under a
	/// name stamped to the minute; a failure, such as a file already made that minute, is logged
	/// rather than thrown.
	/// </summary>
	public static void ArchiveOutputLog()
	{
		if(Application.platform==RuntimePlatform.WindowsPlayer)
		{
			DateTime now=DateTime.Now;
			try {
				string newname=string.Format("{1}oelog_{0}.txt",now.ToString("yyMMdd_HHmm"),GlobalTools.GetPersonalPath("log"));
				Debug.Log("AOLog: Archiving "+Application.dataPath+"/output_log.txt to "+newname);
				System.IO.File.Copy(Application.dataPath+"/output_log.txt", newname);
			} catch(Exception ex) {
				Debug.LogError("AOLog: Failed archiving outputlog: "+ex.Message);
			}
		}
	}

	bool reallyExit=false;
	/// <summary>
	/// The first quit request is cancelled and a confirmation shown; on confirm, a built game
	/// archives its log and kills its own process, while the editor pauses instead.
	/// </summary>
	void OnApplicationQuit()
	{
		if(!reallyExit)
		{
			Application.CancelQuit();
			Dialog.ShowConfirm("dialog_confirmcloseapp", (int res) => {
			   if(res == 1)
			   {
				  reallyExit=true;
				  if(!Application.isEditor)
				  {
					 ArchiveOutputLog();
					 System.Diagnostics.Process.GetCurrentProcess().Kill();
				  } else {
					 Debug.Break();
				  }
			   }
			} );
		}
	}

	// MCP control functions
	public IEnumerator LoadGame(string path)
	{
		// Creates a fresh tagged load-control object for the file, shows the loading screen, waits
		// a frame so it can draw, and keeps the object across the scene load so the new scene's
		// Start finds it by tag.
		GameObject go=new GameObject("LGC");
		go.tag="LGC";
		LoadGameControl lgc=go.AddComponent<LoadGameControl>();
		lgc.filename=path;
		lgc.justUI=false;

		MCP.i.Loading.Progress=0;
		MCP.i.Loading.Show();
		yield return new WaitForEndOfFrame();

		DontDestroy.ClearToDestroy();
		DontDestroyOnLoad(go);
		Application.LoadLevel("mainui");
	}

	/// <summary>
	/// Tears down audio, the playlists and, in network games, the host or client and the manager,
	/// then loads the main menu; LoadingMainmenu is set first so victory checks stay quiet during
	/// the teardown.
	/// </summary>
	public static void LoadMainMenu()
	{
		LoadingMainmenu = true;
		GlobalTools.LogInfo("MCP.LoadMainMenu starting");
		DontDestroy.ClearToDestroy();
		GlobalTools.LogInfo("MCP.LoadMainMenu clear to destroy done");
		MasterAudio.StopEverything();
		GlobalTools.LogInfo("MCP.LoadMainMenu masteraudio completely stopped");
		foreach(PlaylistController pc in PlaylistController.Instances)
		{
			if(pc != null && pc.gameObject != null)
				GameObject.Destroy(pc.gameObject);
		}
		GlobalTools.LogInfo("MCP.LoadMainMenu destroyed playlist instances");
		GameObject.Destroy(MasterAudio.Instance.gameObject);
		GlobalTools.LogInfo("MCP.LoadMainMenu destroyed masteraudio gameobject");
		if(NetworkTools.IsNetworkGame)
		{
			if(NetworkTools.IsServer)
			{
				DormeZaNetworkManager.inst.StopHost();
			} else {
				DormeZaNetworkManager.inst.StopClient();
			}
			Destroy(DormeZaNetworkManager.inst.gameObject);
			NetworkTools.manager=null;
			GlobalTools.LogInfo("MCP.LoadMainMenu destroyed stopped Networking and destroyed manager");
		}
		Application.LoadLevel("mainmenu");
		GlobalTools.LogInfo("MCP.LoadMainMenu told unity to load mainmenu");
	}

	/// <summary>
	/// Every interval seconds, while autoquality is on and quality is above 0, counts consecutive
	/// low-fps checks; at maxFailFPS failures it lowers one step: depth of field first, then one
	/// antialias level, then overall quality. Example: readings of 8, 7 and 9 fps against a limit
	/// of 10 reach 3 failures and drop a step; any good reading resets the count.
	/// </summary>
	private IEnumerator QualityAutoAdjust(float interval)
	{
		while(true)
		{
			yield return new WaitForSeconds(interval);
			if(fc == null)
				yield break;
			if(PersistentDataController.video.quality <= 0 || PersistentDataController.video.autoquality == 0)
				continue;

			if(fc.FramesPerSec >= lowerfpsLimit)
			{
				failcount=0;
			} else {
				failcount++;
			}
			if(failcount >= maxFailFPS)
			{
				failcount=0;
				if(PersistentDataController.video.dof == 1) {
					PersistentDataController.video.dof=0;
					CraftyConsole.Log("QualityAutoAdjust: Deactivated DoF");
				} else if(PersistentDataController.video.antialias > 0) {
					// Steps back to the previous entry of aalevels, found by matching the current
					// setting.
					int indx=Array.FindIndex(SettingsWindow.aalevels, (int lvl) => lvl == PersistentDataController.video.antialias);
					PersistentDataController.video.antialias=SettingsWindow.aalevels[indx-1];
					CraftyConsole.Log("QualityAutoAdjust: Reduced Antialias to "+PersistentDataController.video.antialias);
				} else {
					PersistentDataController.video.quality--;
					CraftyConsole.Log("QualityAutoAdjust: Reduced Quality to "+PersistentDataController.video.quality);
				}
				PersistentDataController.ApplyQualityLevel();
			 	// Logo is regenerated after the quality change, when a current company is set.
			 	if(GameControl.inst.game.CurrentCompany != null)
			 		logogen.UpdateCompanyLogo(GameControl.inst.game.CurrentCompany.logo);
			}
		}
	}

	private int failcount=0;
	/// <summary>
	/// Returns the hierarchy path from the root down, for example Root/Child/Leaf.
	/// </summary>
	public static string GetPath(Transform transform) {
		string path=transform.name;
		while(transform.parent != null) {
			transform = transform.parent;
			path = transform.name + "/" + path;
		}
		return path;
	}
}
