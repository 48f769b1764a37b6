/*
 * Manages the game's windows: it holds every window, registers most of them by name at Start, and
 * opens them by name through ShowWindow. Windows report back through ShowingWindow and
 * HidingWindow, so at most one regular window (cwin) is open at a time, while the help window may
 * stay open beside it. InitializeWindows hands the company, market and game to the windows once,
 * and later calls go to UpdateCompany. Each frame, Update routes close/back input to the topmost
 * visible element. It also lets a controller tab between the map, HQ and field views. Start must
 * run before other code uses the static inst and iface.
 */
using UnityEngine;
using System.Collections.Generic;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Event;
using IndustryModel.Tool;

public class WindowMCP : MonoBehaviour, IWindowMCP {
	public ProductionOverview prodOverview;
	public OtherOverview otherOverview;
	public MarketWindow market;
	public UnitOverview unitOverview;
	public UnitTraderBig unitTrader;
	public PauseWindow pause;
	public SaveLoadWindow saveloadWin;
	public UnitView unitview;
	public OpenContracts opencontracts;
	public ActiveContracts activecontracts;
	public ContractView contractview;
	public CompanyData cdata;
	public TradeAccounts tc;
	public PublicRelations pr;
	public ScenarioWindow scenario;
	public SettingsWindow settings;
	public SMSWindow sms;
	public CostAnalysisWindow costa;
	public CompanyListWindow fieldoverview;
	public RegionWindow regwin;
	public ScenarioScoreWindow sscore;
	public MessageHistoryWindow msghist;
	public BuildMode buildmode;
	public HelpWindow helpwin;
	public AchievementWindow achwin;
	public OilfieldInfoWindow oilfieldinfo;
	public ScoreboardWindow score;
	public IngameMMGlobalControl globalMM;
	
	[Header("Bottom Left Items")]
	public GameObject bmlField;
	public GameObject bmlHQ;
	public GameObject bmlMap;
	public GameObject bmlMapStart;
	
	public CompanyController compcont;
	
	/// <summary>
	/// Set in Start; other windows reach shared ones through it, e.g. UnitView uses inst.helpwin.
	/// </summary>
	public static WindowMCP inst;
	public static IWindowMCP iface;
	[HideInInspector]
	public BaseWindow cwin;
	public static bool Visible { get { return ( inst!=null && inst.cwin!=null); } }
	/// <summary>
	/// True while any regular window, tutorial, dialog or event message is on screen.
	/// </summary>
	public static bool ScreenLocked { get { return Visible || TutorialControl.Visible || Dialog.Visible || EventMessage.Visible; } }
	public string sndOpenWindow;
	public string sndCloseWindow;
	private bool initDone;

	private Dictionary<string,BaseWindow> namedWin;
	private Dictionary<string,GameObject> bottomLeft;
	/// <summary>
	/// The contracts window opened last, so that "contracts" reopens the same tab; starts as
	/// "opencontracts".
	/// </summary>
	private string lastContract = string.Empty;
	/// <summary>
	/// Order used by controller tab navigation: index 0 is the map, 1 the HQ and 2 the field.
	/// </summary>
	private string[] locationOrder = new string[]{ "viewmap", "viewhq", "viewfield"};
	/// <summary>
	/// The pause state from before the pause menu opened, restored when it closes.
	/// </summary>
	private bool wasPaused;
	
	void Start() {
		inst=this;
		iface=this;
		cwin=null;
		lastContract="opencontracts";
		namedWin=new Dictionary<string, BaseWindow>();
		namedWin.Add("market",market); namedWin.Add("ownunits",unitOverview); namedWin.Add("buyunits",unitTrader);
		namedWin.Add("productionoverview",prodOverview); namedWin.Add("otheroverview",otherOverview);
		namedWin.Add("opencontracts",opencontracts); namedWin.Add("activecontracts",activecontracts);
		namedWin.Add("tradeaccounts",tc); namedWin.Add("company",cdata); namedWin.Add("settings",settings);
		namedWin.Add("pr",pr); namedWin.Add("fieldoverview",fieldoverview); namedWin.Add("scenario",scenario);
		namedWin.Add("msghist",msghist); namedWin.Add("costanalysis",costa); namedWin.Add("sscore",sscore); namedWin.Add("help",helpwin); namedWin.Add("ach", achwin); namedWin.Add("oilfieldinfo", oilfieldinfo);
		// The score window is only registered, and so only openable by name, in network games.
		if(IndustryModel.Tool.NetworkTools.IsNetworkGame) namedWin.Add("score",score);
		// Each window's intcap becomes its key, which builds the tutorial events "winopen_" and
		// "winclose_" plus the key.
		foreach(KeyValuePair<string,BaseWindow> kvp in namedWin) kvp.Value.intcap=kvp.Key;
		// contractview and regwin get an intcap but are not in namedWin, so ShowWindow cannot open
		// them by name.
		contractview.intcap="contractview";
		regwin.intcap="regionwin";
		bottomLeft=new Dictionary<string,GameObject>();
		bottomLeft.Add("field",bmlField); bottomLeft.Add("hq",bmlHQ); bottomLeft.Add("map",bmlMap); 
		bottomLeft.Add("mapstart",bmlMapStart);
	}

	public void InitializeWindows(Company cc, IndustryModel.Market m, Game g) {
		// After the first call, only the company-dependent windows are rebound, and the market
		// argument is ignored.
		if(initDone) {
			UpdateCompany(cc, g);
			return;
		}
		prodOverview.SetCompany(cc);
		otherOverview.SetCompany(cc);
		market.SetCompany(cc);
		market.SetMarket(m);
		unitOverview.SetCompany(cc);
		unitview.SetCompany(cc);
		unitTrader.SetTraderData(cc,g.unitmarket);
		opencontracts.CM=g.contractmarket;
		opencontracts.SetCompany(cc);
		activecontracts.SetCompany(cc);
		contractview.SetCompany(cc);
		cdata.SetCompany(cc);
		// Trade accounts and public relations work on the parent of the given company.
		tc.SetCompany(cc.parent);
		pr.SetCompany(cc.parent);
		scenario.SetCompany(cc);
		costa.SetCompany(cc);
		sscore.SetCompany(cc);
		sms.Initialize(cc);
		oilfieldinfo.SetCompany(cc);
		regwin.InitWorldmap(g);
		msghist.InitSiteQueues(cc.parent,g.globalmsg);
		pause.Init();
		helpwin.Init();
		
		initDone=true;
	}

	public void UpdateCompany(Company cc, Game g) {
		unitTrader.SetCompany(cc);
		tc.SetCompany(cc.parent);
		cdata.SetCompany(cc);
		sscore.SetCompany(cc);
		scenario.SetCompany(cc);
		costa.SetCompany(cc);
		unitview.SetCompany(cc);
		opencontracts.SetCompany(cc);
		activecontracts.SetCompany(cc);
		contractview.SetCompany(cc);
		msghist.InitSiteQueues(cc.parent,g.globalmsg);
		// For a MainCompany the windows below keep the company they were last bound to.
		if(cc is MainCompany) return;
		prodOverview.SetCompany(cc);
		otherOverview.SetCompany(cc);
		market.SetCompany(cc);
		unitOverview.SetCompany(cc);
		pr.SetCompany(cc.parent);
		sms.Initialize(cc);
		oilfieldinfo.SetCompany(cc);
	}
	
	public void HandleGameover() {
		Debug.Log("WindowMCP.HandleGameover");
		if(cwin!=null) {
			Debug.Log("WindowMCP.HandleGameover Hiding current window "+cwin.name);
			cwin.Hide();
		}
		SceneManager._i.worldMap.Hide();
		// The game-over screen appears only if nothing else still locks the screen after the
		// current window and world map are hidden.
		if(!ScreenLocked) GameOverControl.inst.ShowGameover();
	}
	
	public void ShowingWindow(BaseWindow w) {
		// The previous window is hidden unless either one is the help window, which lets help
		// overlay any window.
		if(cwin!=null && cwin!=w && cwin!=helpwin && w!=helpwin) cwin.Hide();
		if(w!=helpwin) cwin=w;
	}
	
	public void HidingWindow(BaseWindow w) {
		// Only closing the tracked window counts; hiding some other window leaves cwin alone.
		if(cwin==w && w!=helpwin) {
			if(!string.IsNullOrEmpty(cwin.intcap))TutorialControl.Event("winclose_"+cwin.intcap);
			// Both contract tabs also raise one shared close event.
			if(cwin.intcap=="opencontracts" || cwin.intcap=="activecontracts") TutorialControl.Event("winclose_contracts");
			cwin=null;
			PlaySound(sndCloseWindow);
			// The next message waits for frame end and is skipped if another window opened in the
			// meantime.
			StartCoroutine(ShowNextHP());
			if(InputControl.ControllerActive) Cursor.visible = true; //We can show a window if we want without touching the mouse, but after the window is closed, we may not have the mouse.
		}
	}
	
	IEnumerator<YieldInstruction> ShowNextHP() {
		yield return new WaitForEndOfFrame();
		// Runs only if no window was opened during the wait.
		if(cwin==null) MessageControl.ShowNextHPMessage();
	}
	
	void PlaySound(string which) {
		if(!string.IsNullOrEmpty(which)) DarkTonic.MasterAudio.MasterAudio.PlaySound(which);
	}
	
	public void ShowBottomLeft(string which) {
		GameObject g; 
		// An unknown name logs a warning and leaves every menu as it was.
		if(bottomLeft.TryGetValue(which,out g)) {
			foreach(GameObject h in bottomLeft.Values) { h.SetActive(h==g); }
		} else Debug.LogWarning("Trying to show unknown BottomLeft-Menu "+which);
		if(which!="mapstart" && compcont.ccReady) compcont.UpdateDisplay(); // Update Production to fully restore connection with production window
	}
	
	public void ShowLocation(string which) {
		if(cwin!=null) cwin.Hide();
		
		if(which=="viewfield") {
			// With exactly one child company, the field view switches straight to it; otherwise
			// the overview lets the player pick.
			if(IndustryModel.GameControl.inst.game.HQ.children.Count==1) {
				MCP.i.SetCurrentCompany(IndustryModel.GameControl.inst.game.HQ.children[0], true);
			} else {
				ShowWindow("fieldoverview");
			}
		}
		if(which=="viewmap") SceneManager._i.worldMap.Show();
		if(which=="viewhq") MCP.i.SetCurrentCompany(IndustryModel.GameControl.inst.game.CurrentCompany.parent , true);
	}
	
	public BaseWindow ShowWindow(string which) {
		BaseWindow w=null;
		
		// Opening any window ends build mode first.
		if(buildmode.isBuilding) buildmode.CancelBuildMode(false);
		if(InputControl.ControllerActive) Cursor.visible = false;
		
		// Names missing from namedWin are either location views, which return null, or
		// "contracts", which reopens the last contracts tab.
		if(!namedWin.TryGetValue(which, out w)) {
			switch(which) {
			case "viewfield":
			case "viewmap":
			case "viewhq":
				ShowLocation(which);
				return null;
			case "contracts":
				return ShowWindow(lastContract);
			default:
				Debug.LogWarning("unknown Window "+which);
				return null;
			}
		}
		if(which=="tradeaccounts" && GameOverControl.inst.gameover) {
			// After game over, the trade accounts window is moved to a fixed position.
			w.transform.localPosition=new Vector3(0,145);
		}
		
		if(which=="opencontracts" || which=="activecontracts") {
			lastContract=which;
			TutorialControl.Event("winopen_contracts");
		}
		// Show is expected to call ShowingWindow, which hides the previous window.
		w.Show();
		PlaySound(sndOpenWindow);
		TutorialControl.Event("winopen_"+which);
		return w;
	}
	
	public void TogglePauseMenu() {
		if(inst.pause.IsVisible) {
			// Restores the earlier state, so a game paused before opening the menu stays paused
			// after closing it.
			TimeController.inst.Paused=wasPaused;
			inst.pause.Hide();
		} else {
			wasPaused=TimeController.inst.Paused;
			TimeController.inst.Paused=true;
			inst.pause.Show();
		}

	}
	
	public void ShowWindowData(string which,string data) {
		BaseWindow w=null;
		// Only "region" is known; any other name logs a warning.
		switch(which) {
			case "region":
				w=regwin;
				regwin.ShowRegion(data);
				break;
		}
		if(w!=null) {
			PlaySound(sndOpenWindow);
			TutorialControl.Event("winopen_"+which);
		} else Debug.LogWarning("unknown Window "+which);
	}
	
	void Update() {
		bool rightClick = Input.GetMouseButtonDown(1);
		// Close, controller cancel and right click share one handler, which acts on the first
		// visible element in order.
		if(cInput.GetKeyDown("CloseWindow") || ((cInput.GetKeyDown("ControllerCancel") && InputControl.ControllerActive) || rightClick)) {
			if(Dialog.Visible) Dialog.inst.CancelDialog();
			else if(EventMessageBig.Visible) EventMessageBig.HideWindow();
			else if(EventMessage.Visible) EventMessage.HideWindow();
			else if(MiscController.mc.PaperVisible) MiscController.mc.HidePaper();
			else if(buildmode.isBuilding && !rightClick) buildmode.CancelBuildMode(true);
			else if(helpwin.IsVisible) helpwin.Hide();
			else if(cwin!=null) cwin.OnBtClose();
			else if(!rightClick) TogglePauseMenu();
		}
		if(SceneManager._i != null && SceneManager._i.scci != null && MiscController.mc != null) {
			// Scene input is active only when no window, paper or dialog is shown.
			SceneManager._i.scci.inputActive = cwin == null && !MiscController.mc.PaperVisible && !Dialog.Visible;
			if(InputControl.ControllerActive && SceneManager._i.scci.inputActive) {
				int pos = 0;
				bool hasHQ = false;
				if(GameControl.inst.game != null && GameControl.inst.game.CurrentCompany is IndustryModel.Data.MainCompany) hasHQ = true;
				bool controllerPrev = cInput.GetKeyDown("ControllerNavTabLeft");
				bool controllerNext = cInput.GetKeyDown("ControllerNavTabRight");
				// The start position is 0 when the world map is visible, 1 for a MainCompany, and
				// 2 otherwise.
				if(controllerPrev || controllerNext) {
					if(!SceneManager._i.worldMap.IsVisible) {
						if(hasHQ) {
							pos = 1;
						} else {
							pos = 2;
						}
					}
					// Wraps around: from the field (2), next gives 3 and wraps to 0, the map; from
					// the map, previous gives -1 and wraps to 2. Pressing both buttons cancels
					// out.
					if(controllerPrev) {
						pos--;
						if(pos < 0) pos = 2;
					}
					if(controllerNext) {
						pos++;
						if(pos > 2) pos = 0;
					}
					ShowWindow(locationOrder[pos]);
				}
			}
		}
	}
}
