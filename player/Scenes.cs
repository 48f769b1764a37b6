using System;
using IndustryModel.Report;
using IndustryModel.Tool;
using UnityEngine;
using UnityEngine.Networking;

namespace OilPlayer
{
	/// <summary>
	/// The scenes' root objects, made in code when a scene loads: only the names, tags, components and
	/// inspector values that the scripts look up and that the engine's inspector fill can't supply.
	/// </summary>
	public static class Scenes
	{
		public static void Build(string scene)
		{
			switch (scene)
			{
				case Host.FirstScene: Intro(); break;
				case "mainmenu": MainMenuScene(); break;
				case "mainui": MainUI(); break;
				case "oil_hq": Site(Root(scene, typeof(HQSceneControl)), false); break;
				case "oil_lostwon": Root(scene, typeof(GameOverSceneControl)); break;
				// A field scene, named by the site's data.
				default: FieldSceneControl f = Root(scene, typeof(FieldSceneControl)).GetComponent<FieldSceneControl>(); f.bp = Site(f.gameObject, true); break;
			}
		}

		static void Intro()
		{
			// No movies here: the intro hands over to the main menu at once.
			Root("Intro", typeof(AudioSource), typeof(IntroPremovieControl)).GetComponent<IntroPremovieControl>().loadAfter = "mainmenu";
		}

		static void MainMenuScene()
		{
			Root("UI Root", typeof(UIRoot));
			Root("Camera", typeof(UICamera));
			Root("InputControl", typeof(InputControl));
			Dialogs();
			MainMenu mm = Root("MainMenu", typeof(MainMenu)).GetComponent<MainMenu>();
			mm.pLoading = Loading();
			// The review button in its row, which hides without Steam.
			mm.win = Child(mm.gameObject, "win");
			mm.ReviewParent = Child(mm.win, "ReviewParent");
			mm.btReview = Widget<UIButton>(mm.ReviewParent, "btReview");
			MainMenuScenario mms = Root("MainMenuScenario", typeof(MainMenuScenario)).GetComponent<MainMenuScenario>();
			mms.win = Child(mms.gameObject, "win");
			mms.choicePrefab = ScoreLabel(Resources.Load<ScenarioChoice>("ScenarioChoice"));
			mms.currentScenario = ScoreLabel(Child(mms.win, "currentScenario", typeof(ScenarioChoice), typeof(UIButton)).GetComponent<ScenarioChoice>());
			Settings();
			SaveLoad();
			CreditsControl cc = Root("CreditsControl", typeof(CreditsControl)).GetComponent<CreditsControl>();
			cc.win = Child(cc.gameObject, "win");
			cc.content = Text(cc.win, "content", "credits_text").GetComponent<UILabel>();
			FreeGame();
			Lobby();
		}

		// The network lobby: host or join on one panel; the players, the host's setup and the chat on
		// the other. The network manager spawns the lobby prefab for each player.
		static void Lobby()
		{
			NetworkCreateWindow nw = Root("NetworkCreateWindow", typeof(NetworkCreateWindow)).GetComponent<NetworkCreateWindow>();
			nw.win = Child(nw.gameObject, "win");
			nw.connectPanel = Child(nw.win, "connectPanel");
			nw.inpName = Widget<UIInput>(nw.connectPanel, "inpName");
			nw.inpAddress = Widget<UIInput>(nw.connectPanel, "inpAddress");
			nw.btHost = Widget<UIButton>(nw.connectPanel, "btHost");
			nw.btJoin = Widget<UIButton>(nw.connectPanel, "btJoin");
			GameObject lp = nw.lobbyPanel = Child(nw.win, "lobbyPanel");
			nw.lblPlayers = Widget<UILabel>(lp, "lblPlayers");
			nw.btReady = Widget<UIButton>(lp, "btReady");
			nw.btStart = Widget<UIButton>(lp, "btStart");
			nw.btLeave = Widget<UIButton>(lp, "btLeave");
			nw.btKick = new UIButton[4];
			for (int i = 0; i < nw.btKick.Length; i++) nw.btKick[i] = Widget<UIButton>(lp, "btKick" + i);
			nw.setup = SetupSwitches(lp);
			nw.goals.msGoalAccount = Switch(lp, "msGoalAccount");
			nw.goals.msGoalStorage = Switch(lp, "msGoalStorage");
			nw.goals.msGoalGametime = Switch(lp, "msGoalGametime");
			nw.goals.msGoalFields = Switch(lp, "msGoalFields");
			nw.goals.msGoalRegions = Switch(lp, "msGoalRegions");
			nw.chattbl = Widget<UITable>(lp, "chattbl");
			nw.chatInput = Widget<UIInput>(lp, "chatInput");
			nw.btSendMessage = Widget<UIButton>(lp, "btSendMessage");
			nw.linePrefab = Resources.Load<ChatLine>("ChatLine");
			DormeZaNetworkManager nm = Root("NetworkManager", typeof(DormeZaNetworkManager)).GetComponent<DormeZaNetworkManager>();
			GameObject lobby = Resources.Load<GameObject>("LobbyPlayer");
			if (lobby.GetComponents<LobbyPlayer>().Length == 0)
				foreach (Type t in new[] { typeof(NetworkIdentity), typeof(LobbyPlayer), typeof(SimpleChatRoom), typeof(GamePlayer), typeof(IngameChat) }) lobby.AddComponent(t);
			lobby.GetComponent<SimpleChatRoom>().player = lobby.GetComponent<LobbyPlayer>();
			nm.LobbyPrefab = nm.playerPrefab = lobby;
		}

		// A scenario tile's score label, which shows the best score.
		static ScenarioChoice ScoreLabel(ScenarioChoice tile)
		{
			if (tile.lblScore == null) tile.lblScore = Child(tile.gameObject, "lblScore", typeof(UILabel), typeof(Translate)).GetComponent<Translate>();
			tile.lblScore.langkey = "schoice_score";
			return tile;
		}

		// The free game's window; its setup switches' choices are set in the scene.
		static void FreeGame()
		{
			FreeGameControl fgc = Root("FreeGameControl", typeof(FreeGameControl)).GetComponent<FreeGameControl>();
			fgc.win = Child(fgc.gameObject, "win");
			fgc.setup = SetupSwitches(fgc.win);
		}

		static FreeGameControl.SetupUI SetupSwitches(GameObject parent)
		{
			FreeGameControl.SetupUI setup;
			setup.msSetupResources = Switch(parent, "msSetupResources", "freegame_res_high", "freegame_res_medium", "freegame_res_low");
			setup.msSetupBank = Switch(parent, "msSetupBank", "freegame_bank_lenient", "freegame_bank_normal", "freegame_bank_strict");
			setup.msSetupDeposit = Switch(parent, "msSetupDeposit", "freegame_deposit_endless", "freegame_deposit_large", "freegame_deposit_normal", "freegame_deposit_small");
			setup.msSetupYield = Switch(parent, "msSetupYield", "freegame_yield_high", "freegame_yield_normal", "freegame_yield_low");
			return setup;
		}

		// The settings window; its switches' choices are set in the scene (resolutions and languages
		// come from the code).
		static GameObject Settings()
		{
			SettingsWindow sw = Root("SettingsWindow", typeof(SettingsWindow)).GetComponent<SettingsWindow>();
			sw.win = Child(sw.gameObject, "win");
			string[] vol = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" }, onoff = { "settings_off", "settings_on" };
			sw.msVolOverall = Switch(sw.win, "msVolOverall", vol);
			sw.msVolMusic = Switch(sw.win, "msVolMusic", vol);
			sw.msVolSound = Switch(sw.win, "msVolSound", vol);
			sw.msVidFullscreen = Switch(sw.win, "msVidFullscreen", onoff);
			sw.msVidQuality = Switch(sw.win, "msVidQuality", "settings_quality0", "settings_quality1", "settings_quality2", "settings_quality3", "settings_quality4", "settings_quality5");
			sw.msVidAA = Switch(sw.win, "msVidAA", "settings_off", "2x AA", "4x AA", "8x AA");
			sw.msVidFramelimit = Switch(sw.win, "msVidFramelimit", "settings_off", "30 fps", "60 fps");
			sw.msVidVSync = Switch(sw.win, "msVidVSync", onoff);
			sw.msVidDoF = Switch(sw.win, "msVidDoF", onoff);
			sw.msVidAutoqual = Switch(sw.win, "msVidAutoqual", onoff);
			sw.msGenApStorage = Switch(sw.win, "msGenApStorage", onoff);
			sw.msGenApBreakdown = Switch(sw.win, "msGenApBreakdown", onoff);
			sw.msGenApBank = Switch(sw.win, "msGenApBank", onoff);
			sw.msGenNormalspeed = Switch(sw.win, "msGenNormalspeed", "0.5 h/s", "1 h/s", "2 h/s", "3 h/s", "4 h/s");
			sw.msGenFastspeed = Switch(sw.win, "msGenFastspeed", "6 h/s", "12 h/s", "24 h/s", "48 h/s");
			sw.msGenHeatmap = Switch(sw.win, "msGenHeatmap", "settings_heatmap0", "settings_heatmap1", "settings_heatmap2", "settings_heatmap3");
			return sw.gameObject;
		}

		// The list of saves (a save's row with its info line); the row with the name input shows in
		// save mode.
		static GameObject SaveLoad()
		{
			SaveLoadWindow sl = Root("SaveLoadWindow", typeof(SaveLoadWindow)).GetComponent<SaveLoadWindow>();
			sl.win = Child(sl.gameObject, "win");
			SaveGameEntry row = Resources.Load<SaveGameEntry>("SaveGameEntry");
			if (row.tInfo == null) row.tInfo = Text(row.gameObject, "tInfo", "saveload_info");
			sl.entryPrefab = row.gameObject;
			sl.saveRow = Child(sl.win, "saveRow");
			sl.inpName = Child(sl.saveRow, "inpName", typeof(UIInput), typeof(BoxCollider)).GetComponent<UIInput>();
			// With a pad, the name is typed on the on-screen keyboard.
			sl.inpName.gameObject.AddComponent<UIKeyNavigation>().startsSelected = true;
			sl.inpName.gameObject.AddComponent<ShowOnscreenKeyboard>().target = sl.inpName;
			return sl.gameObject;
		}

		static UIMultiSwitch Switch(GameObject parent, string name, params string[] elements)
		{
			UIMultiSwitch ms = Widget<UIMultiSwitch>(parent, name);
			ms.elements = elements;
			return ms;
		}

		// The game's UI: the MCP object with its controllers, and the objects found through statics. All
		// stay while the field scenes load.
		static void MainUI()
		{
			GameObject ui = Keep(Root("UI Root", typeof(UIRoot)));
			UICamera cam = Keep(Root("Camera", typeof(UICamera))).GetComponent<UICamera>();
			Keep(Root("InputControl", typeof(InputControl)));
			Keep(Dialogs());
			GameObject mcp = Keep(Root("MCP", typeof(MCP)));
			foreach (Type t in new[] { typeof(CompanyController), typeof(TimeController), typeof(MessageControl), typeof(MiscController), typeof(WindowMCP), typeof(SceneManager) })
				Child(mcp, t.Name, t);
			MiscController misc = mcp.GetComponentInChildren<MiscController>();
			misc.paperSerious = Newspaper(ui, "paperSerious");
			// Only the fun paper has the fun sentences.
			Engine.LeaveUnset(misc.paperSerious, "lblFunBig", "lblFunMed", "lblFunSmall");
			misc.paperFun = Newspaper(ui, "paperFun");
			// The HUD (the game over hides it): the speed buttons, the company's bars, the message feed,
			// the pause menu's button and the navigation.
			GameObject hud = Keep(Root("HUD", typeof(TimeSpeedController)));
			CompanyHud(mcp.GetComponentInChildren<CompanyController>(), hud);
			// Its message feed: the newest message with its priority's colour, the latest ones in their
			// scroll view, the button to the history.
			MessageControl msgs = mcp.GetComponentInChildren<MessageControl>();
			msgs.lblMainMessage = Child(hud, "lblMainMessage", typeof(UILabel), typeof(Translate)).GetComponent<Translate>();
			msgs.spMessageColor = Widget<UISprite>(hud, "spMessageColor");
			msgs.scrollView = Widget<UIScrollView>(hud, "scrollView");
			msgs.orderMessages = Child(msgs.scrollView.gameObject, "orderMessages");
			msgs.btFullHistory = Widget<UIButton>(hud, "btFullHistory");
			Widget<PauseMenuBtController>(hud, "pauseMenu");
			SceneManager sm = mcp.GetComponentInChildren<SceneManager>(true);
			Engine.LeaveUnset(sm, "hqscene", "cscene", "camControl");
			// The camera input: its camera comes with the scene shown.
			Engine.LeaveUnset(sm.scci = Widget<SceneCamControllerInput>(sm.gameObject, "scci"), "scc");
			GameOver().alwaysThere = hud;
			foreach (Type t in new[] { typeof(CraftyConsole), typeof(LogoGenerator) })
				Keep(Root(t.Name, t));
			Popup<EventMessage>();
			Popup<EventMessageBig>();
			NetworkHud();
			UnitWindows();
			Market();
			Contracts();
			CompanyWindows();
			mcp.GetComponent<MCP>().mainNavigation = Navigation(hud);
			Tutorial();
			WorldMap();
			Regions();
			Help();
			RadialMenu(cam);
			Keyboard();
			PauseMenu();
			FieldList();
			Keep(Settings());
			Keep(SaveLoad());
			// The windows whose widgets the engine fills in.
			foreach (string f in new[] { "otherOverview", "unitview", "scenario", "sms", "sscore", "msghist", "achwin", "oilfieldinfo" })
				Keep(Root(f, typeof(WindowMCP).GetField(f).FieldType));
			// The HUD and the windows are under the UI root, which the free camera and the vehicle hide.
			foreach (DontDestroy d in UnityEngine.Object.FindObjectsOfType<DontDestroy>())
				if (Array.IndexOf(new[] { "UI Root", "Camera", "InputControl", "MCP", "LogoGenerator", "BuildMode" }, d.name) < 0)
					d.transform.SetParent(ui.transform, false);
		}

		// The company's HUD: the opinions with their effects, maintenance and safety with their help, the
		// bars' buttons, the mission time left, the units out of order, and the company bar (its name,
		// region, production and storage, income and credits; all but the income open a window).
		static void CompanyHud(CompanyController cc, GameObject hud)
		{
			cc.barOpinionPub = OpinionBar(hud, "barOpinionPub", "pr_effect_pub");
			cc.barOpinionMarket = OpinionBar(hud, "barOpinionMarket", "pr_effect_market");
			cc.barOpinionGov = OpinionBar(hud, "barOpinionGov", "pr_effect_gov");
			cc.barMaint = Widget<UIColorProgressBar>(hud, "barMaint");
			cc.barSafety = Widget<UIColorProgressBar>(hud, "barSafety");
			cc.maintHelp = Child(hud, "maintHelp", typeof(UILabel), typeof(Translate)).GetComponent<Translate>();
			cc.safetyHelp = Child(hud, "safetyHelp", typeof(UILabel), typeof(Translate)).GetComponent<Translate>();
			cc.btOpinionPub = Widget<UIButton>(hud, "btOpinionPub");
			cc.btOpinionMarket = Widget<UIButton>(hud, "btOpinionMarket");
			cc.btOpinionGov = Widget<UIButton>(hud, "btOpinionGov");
			cc.btMaint = Widget<UIButton>(hud, "btMaint");
			cc.btSafety = Widget<UIButton>(hud, "btSafety");
			cc.missionTimeLeft = Text(hud, "missionTimeLeft", "hud_missiontimeleft", 1);
			cc.inopGrid = Widget<UIGrid>(hud, "inopGrid");
			CompanyControllerCC bar = Widget<CompanyControllerCC>(hud, "companyBar");
			bar.lblProduction = Text(bar.gameObject, "lblProduction", "hud_production", 2);
			bar.lblStorage = Text(bar.gameObject, "lblStorage", "hud_storage", 2);
			Engine.LeaveUnset(bar, "btIncome", "pbStorage");
			cc.commonData = new[] { bar };
		}

		static PosNegBar OpinionBar(GameObject parent, string name, string effect)
		{
			PosNegBar bar = Widget<PosNegBar>(parent, name);
			bar.effect = Text(bar.gameObject, "effect", effect);
			return bar;
		}

		// The help window: the directory's two columns, the page, the search's results (the directory
		// shows first).
		static void Help()
		{
			HelpWindow hw = Keep(Root("HelpWindow", typeof(HelpWindow))).GetComponent<HelpWindow>();
			hw.win = Child(hw.gameObject, "win");
			hw.dirParent = Child(hw.win, "dirParent");
			hw.dirCol1 = Child(hw.dirParent, "dirCol1");
			hw.dirCol2 = Child(hw.dirParent, "dirCol2");
			hw.viewParent = Child(hw.win, "viewParent");
			hw.headline = Child(hw.viewParent, "headline", typeof(UILabel), typeof(Translate)).GetComponent<Translate>();
			hw.content = Widget<UILabel>(hw.viewParent, "content");
			hw.viewParent.SetActive(false);
			hw.searchParent = Widget<UIGrid>(hw.win, "searchParent");
			hw.searchParent.gameObject.SetActive(false);
			hw.resPrefab = Resources.Load<HelpResultEntry>("HelpResultEntry");
		}

		// The pad's quick menu: a window for each of the eight stick directions, clockwise from the top.
		static void RadialMenu(UICamera cam)
		{
			RadialMenuControl rm = Keep(Root("RadialMenu", typeof(RadialMenuControl))).GetComponent<RadialMenuControl>();
			rm.maincam = cam;
			rm.baseObj = Child(rm.gameObject, "baseObj");
			rm.caption = Widget<UILabel>(rm.baseObj, "caption");
			string[] wins = { "scenario", "market", "contracts", "buyunits", "viewmap", "viewhq", "viewfield", "help" };
			rm.button = new RadialMenuControl.RadialButton[wins.Length];
			for (int i = 0; i < wins.Length; i++)
				rm.button[i] = new RadialMenuControl.RadialButton { function = wins[i], caption = "menu_" + wins[i], bt = Widget<UIButton>(rm.baseObj, "radial_" + wins[i]) };
		}

		// The on-screen keyboard for a pad: a key per letter and digit, named after it.
		static void Keyboard()
		{
			OnscreenKeyboard kb = Keep(Root("OnscreenKeyboard", typeof(OnscreenKeyboard))).GetComponent<OnscreenKeyboard>();
			kb.keys = Child(kb.gameObject, "keys").transform;
			foreach (char c in "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789")
				Widget<UIButton>(kb.keys.gameObject, c.ToString());
		}

		// The pause menu: each entry's name gives its action after two digits of order; it holds
		// the entry's button.
		static void PauseMenu()
		{
			PauseWindow pw = Keep(Root("PauseWindow", typeof(PauseWindow))).GetComponent<PauseWindow>();
			pw.win = Child(pw.gameObject, "win");
			string[] entries = { "Continue", "End", "Save", "Load", "Settings", "CompanyData" };
			pw.bts = new UIButton[entries.Length];
			for (int i = 0; i < entries.Length; i++)
				pw.bts[i] = Button(Child(pw.win, (i + 1).ToString("D2") + entries[i]), "bt");
		}

		// The list of the fields, with the unit of its cost column.
		static void FieldList()
		{
			CompanyListWindow fl = Keep(Root("CompanyListWindow", typeof(CompanyListWindow))).GetComponent<CompanyListWindow>();
			fl.win = Child(fl.gameObject, "win");
			fl.tCostPerUnit = Text(fl.win, "tCostPerUnit", "fieldlist_costperunit", 1);
		}

		// The game over screen: its window with the headline, a row per target and game over
		// condition, and the buttons.
		static GameOverControl GameOver()
		{
			GameOverControl go = Keep(Root("GameOverControl", typeof(GameOverControl))).GetComponent<GameOverControl>();
			go.gameoverPressanykey = Text(go.gameObject, "gameoverPressanykey", "gameover_pressanykey").gameObject;
			GameObject win = go.gameoverWindow = Child(go.gameObject, "gameoverWindow");
			go.headline = Child(win, "headline", typeof(UILabel), typeof(Translate)).GetComponent<Translate>();
			go.gameoverTargets = Widget<UITable>(win, "gameoverTargets");
			go.targetEntries = new ScenarioTargetGameoverEntry[6];
			for (int i = 0; i < go.targetEntries.Length; i++)
				go.targetEntries[i] = Widget<ScenarioTargetGameoverEntry>(go.gameoverTargets.gameObject, "target" + i);
			go.tableYPadding = new int[go.targetEntries.Length + 1];
			go.gameoverButtons = Widget<UIGrid>(win, "gameoverButtons");
			go.btShowTradeaccounts = Button(go.gameoverButtons.gameObject, "btShowTradeaccounts");
			go.btRestart = Button(go.gameoverButtons.gameObject, "btRestart");
			go.btClose = Button(go.gameoverButtons.gameObject, "btClose");
			return go;
		}

		// A network game's chat panel (it hides itself in other games), open or closed, with the rank
		// (its long form: "network_rank") and the scoreboard's button; the scoreboard.
		static void NetworkHud()
		{
			ChatWindowController chat = Keep(Root("ChatWindowController", typeof(ChatWindowController))).GetComponent<ChatWindowController>();
			chat.linePrefab = Resources.Load<ChatLine>("ChatLine");
			chat.expanded = Child(chat.gameObject, "expanded");
			chat.chattbl = Widget<UITable>(chat.expanded, "chattbl");
			chat.chatInput = Widget<UIInput>(chat.expanded, "chatInput");
			chat.btSendMessage = Widget<UIButton>(chat.expanded, "btSendMessage");
			chat.btClose = Widget<UIButton>(chat.expanded, "btClose");
			chat.collapsed = Child(chat.gameObject, "collapsed");
			chat.unreadParent = Child(chat.collapsed, "unreadParent");
			chat.unreadCount = Widget<UILabel>(chat.unreadParent, "unreadCount");
			chat.btBig = Widget<UIButton>(chat.collapsed, "btBig");
			NetworkRankControl rank = Widget<NetworkRankControl>(chat.gameObject, "rank");
			rank.rankLong = Text(rank.gameObject, "rankLong", "network_rank", 2);
			chat.btScoreboard = rank.btScoreboard = Widget<UIButton>(rank.gameObject, "btScoreboard");
			Keep(Root("ScoreboardWindow", typeof(ScoreboardWindow))).GetComponent<ScoreboardWindow>().linePrefab = Resources.Load<ScoreboardLine>("ScoreboardLine");
		}

		// The game's menu: a button per window (menu_<window>).
		static GameObject Navigation(GameObject hud)
		{
			IngameMainMenuController imm = Child(hud, "Navigation", typeof(IngameMainMenuController)).GetComponent<IngameMainMenuController>();
			string[] wins = { "viewmap", "viewhq", "viewfield", "buyunits", "ownunits", "market", "contracts", "productionoverview", "otheroverview", "pr", "tradeaccounts", "costanalysis", "company", "scenario", "sscore", "msghist", "help" };
			imm.bts = new IngameMainMenuController.MenuButton[wins.Length];
			for (int i = 0; i < wins.Length; i++)
			{
				imm.bts[i].win = wins[i];
				imm.bts[i].bt = Button(imm.gameObject, "menu_" + wins[i]);
			}
			return imm.gameObject;
		}

		// The tutorial's steps in order, and the popups shown once: a text and a background to click.
		static void Tutorial()
		{
			TutorialControl tc = Keep(Root("TutorialControl", typeof(TutorialControl))).GetComponent<TutorialControl>();
			TutorialControl.TutStep[] steps = {
				TutorialControl.TutStep.Welcome, TutorialControl.TutStep.TestDrill, TutorialControl.TutStep.PlaceTestDrill,
				TutorialControl.TutStep.TimeControl, TutorialControl.TutStep.Pump, TutorialControl.TutStep.PlacePump,
				TutorialControl.TutStep.PlaceOtherProd, TutorialControl.TutStep.SafetyMaint, TutorialControl.TutStep.Cash,
				TutorialControl.TutStep.Cash2, TutorialControl.TutStep.WorldMarket, TutorialControl.TutStep.SellOil,
				TutorialControl.TutStep.Contracts, TutorialControl.TutStep.EverythingElse };
			tc.tutwins = Array.ConvertAll(steps, st => TutStep(tc.gameObject, st));
			// These steps go on when clicked; the others wait for what they ask, a click only hides them.
			TutorialControl.TutStep[] read = { TutorialControl.TutStep.Welcome, TutorialControl.TutStep.PlaceOtherProd, TutorialControl.TutStep.Cash, TutorialControl.TutStep.EverythingElse };
			foreach (TutorialControl.TutWindow w in tc.tutwins) w.el.continueOnClick = Array.IndexOf(read, w.step) >= 0;
			tc.tutOnce = new[] { TutStep(tc.gameObject, TutorialControl.TutStep.WorldMap), TutStep(tc.gameObject, TutorialControl.TutStep.HQ) };
			foreach (TutorialControl.TutWindow w in tc.tutOnce) w.el.gameObject.SetActive(false);
		}

		static TutorialControl.TutWindow TutStep(GameObject parent, TutorialControl.TutStep step)
		{
			TutorialElement el = Widget<TutorialElement>(parent, step.ToString());
			el.lblContent = Text(el.gameObject, "lblContent", "tut_" + step.ToString().ToLowerInvariant()).GetComponent<UILabel>();
			return new TutorialControl.TutWindow { step = step, el = el };
		}

		// The world map: a button per region of the data, named after it.
		static void WorldMap()
		{
			WorldMapControl wm = Keep(Root("WorldMapControl", typeof(WorldMapControl))).GetComponent<WorldMapControl>();
			wm.worldMap = Child(wm.gameObject, "worldMap");
			wm.worldMap.SetActive(false);
			var buttons = new System.Collections.Generic.List<WorldMapButton>();
			foreach (string region in IndustryModel.Setup.BaseGameData.inst.regdef.Keys)
			{
				WorldMapButton b = Child(wm.worldMap, region, typeof(UIButton), typeof(WorldMapButton)).GetComponent<WorldMapButton>();
				b.bt = b.GetComponent<UIButton>();
				buttons.Add(b);
			}
			wm.mapButton = buttons.ToArray();
		}

		// The build mode that the buy windows and the scenes share; the own units' list with its sort
		// headers, the production overview's yield line and the unit trader, with its rows (one per
		// offered unit).
		static void UnitWindows()
		{
			// Its placement comes with the scene shown.
			Engine.LeaveUnset(Keep(Root("BuildMode", typeof(BuildMode))).GetComponent<BuildMode>(), "bp");
			UnitScreen uo = UnitScreen("UnitOverview", typeof(UnitOverview));
			uo.headline.langkey = "win_headline_ownunits";
			uo.sortHeadlines = Array.ConvertAll(new[] { "LabelType", "LabelCaption", "LabelCapacity", "LabelCost", "LabelDelivery", "LabelState" }, h => Button(uo.win, h));
			ProductionOverview po = Keep(Root("ProductionOverview", typeof(ProductionOverview))).GetComponent<ProductionOverview>();
			po.win = Child(po.gameObject, "win");
			po.yieldInfo = Text(po.win, "yieldInfo", "productionoverview_yield");
			UnitTraderBig ut = (UnitTraderBig)UnitScreen("UnitTrader", typeof(UnitTraderBig));
			ut.shortDisplayList = new UnitTraderBigEntry[4];
			for (int i = 0; i < ut.shortDisplayList.Length; i++)
				ut.shortDisplayList[i] = Widget<UnitTraderBigEntry>(ut.win, "unit" + i);
		}

		// A unit list: its type switch's choices, the production switch (filled by the code), headline.
		static UnitScreen UnitScreen(string name, Type type)
		{
			UnitScreen w = (UnitScreen)Keep(Root(name, type)).GetComponent(type);
			w.win = Child(w.gameObject, "win");
			w.msUnitType = Switch(w.win, "msUnitType", "switch_area_all", "unittype_vehicle", "unittype_machine", "unittype_building");
			w.msProductionType = Switch(w.win, "msProductionType");
			w.headline = Child(w.win, "headline", typeof(UILabel), typeof(Translate)).GetComponent<Translate>();
			return w;
		}

		// The region window: a button per site (named 00, 01 ...) and the four region infos.
		static void Regions()
		{
			RegionWindow rw = Keep(Root("RegionWindow", typeof(RegionWindow))).GetComponent<RegionWindow>();
			rw.win = Child(rw.gameObject, "win");
			// A button per site: a region has six.
			rw.btSite = new RegionButton[6];
			for (int i = 0; i < rw.btSite.Length; i++)
			{
				rw.btSite[i] = Child(rw.win, i.ToString("D2"), typeof(UIButton), typeof(RegionButton)).GetComponent<RegionButton>();
				rw.btSite[i].bt = rw.btSite[i].GetComponent<UIButton>();
			}
			rw.info = new RegionInfoElement[4];
			for (int i = 0; i < rw.info.Length; i++)
				rw.info[i] = Widget<RegionInfoElement>(rw.win, "info" + i);
			// The licence offer, and the buttons for the chosen site (hidden while choosing a start).
			rw.accessRegion = Child(rw.win, "accessRegion");
			rw.btAccessRegion = Button(rw.accessRegion, "btAccessRegion");
			rw.accessRegionCost = Text(rw.accessRegion, "accessRegionCost", "region_accesscost", 1);
			rw.thisSiteButtons = Child(rw.win, "thisSiteButtons");
			rw.btSurvey = Button(rw.thisSiteButtons, "btSurvey");
			rw.btBuy = Button(rw.thisSiteButtons, "btBuy");
			rw.btVisit = Button(rw.thisSiteButtons, "btVisit");
			// A network game's claimed start, and who still chooses.
			rw.StartPosDone = Child(rw.win, "StartPosDone");
			rw.StartPosDone.SetActive(false);
			rw.StartPosTrans = Text(rw.StartPosDone, "lblStartPos", "region_startposclaimed", 2);
		}

		// The 3D view of the HQ or a field: its camera control (tagged BackSceneControl, with the keys
		// for the free camera and the vehicle) with the building placement over the valid area and the
		// ground, a field's obstacles, the company logo.
		static BuildingPlacement Site(GameObject root, bool field)
		{
			BuildingPlacement bp = Widget<BuildingPlacement>(root, "BuildingPlacement");
			BoxCollider area = Widget<BoxCollider>(root, "validArea");
			area.size = new Vector3(400f, 10f, 400f);
			bp.obstacleValidArea = area;
			GameObject cam = Child(root, "SceneCam", typeof(SceneCamControl), typeof(FreeCameraActivation), typeof(JustFun));
			cam.tag = "BackSceneControl";
			Engine.LeaveUnset(cam.GetComponent<FreeCameraActivation>(), "dacam", "ui");
			SceneCamControl scc = cam.GetComponent<SceneCamControl>();
			scc.bp = bp;
			// The camera looks down on the ground from 100 above its pivot, which moves within the area.
			GameObject tilt = Child(cam, "tilt");
			tilt.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
			GameObject view = Child(tilt, "cam", typeof(Camera));
			view.transform.localPosition = new Vector3(0f, 0f, -100f);
			scc.cam = view.transform;
			bp.cam = view.GetComponent<Camera>();
			scc.moveLimit = scc.controllerMoveLimit = area;
			// Its top speed across the ground (x, z) and the easing rate of its zoom (y), which stays
			// between 30 and 200 from the pivot.
			scc.maxSpeed = new Vector3(50f, 5f, 50f);
			scc.zoomLimits = new SceneCamControl.Limit { min = -200f, max = -30f };
			// The ground: a flat terrain around the origin on its own layer, where buildings may stand.
			GameObject ground = Child(root, field ? "Terrain" : "HQTerrain", typeof(Terrain), typeof(TerrainCollider));
			ground.tag = "Terrain";
			ground.layer = 8;
			ground.transform.localPosition = new Vector3(-500f, 0f, -500f);
			bp.terrcoll = ground.GetComponent<TerrainCollider>();
			bp.terrcoll.terrainData = ground.GetComponent<Terrain>().terrainData = new TerrainData();
			bp.validTerrain = 1 << ground.layer;
			// A field's obstacles: a big and a small one, their models placeholders like the units'.
			if (field)
				bp.varObstacles = new[] {
					new BuildingPlacement.BldObstacle { caption = "obstacle_big", prefab = Resources.Load<GameObject>("Obstacles/obstacle_big"), isBig = true },
					new BuildingPlacement.BldObstacle { caption = "obstacle_small", prefab = Resources.Load<GameObject>("Obstacles/obstacle_small") } };
			GameObject logo = Child(root, "logo", typeof(MeshRenderer));
			logo.tag = "firmenlogo";
			logo.GetComponent<MeshRenderer>().sharedMaterial = new Material();
			return bp;
		}

		// A message popup: its window with the close button.
		static void Popup<T>() where T : EventMessageBase
		{
			T p = Keep(Root(typeof(T).Name, typeof(T))).GetComponent<T>();
			p.window = Child(p.gameObject, "window");
			p.btClose = new[] { Widget<UIButton>(p.window, "btClose") };
		}

		// A newspaper: its window flies in (the first tween).
		static NewspaperControl Newspaper(GameObject parent, string name)
		{
			NewspaperControl paper = Widget<NewspaperControl>(parent, name);
			paper.win = Child(paper.gameObject, "win", typeof(TweenPosition));
			return paper;
		}

		// The modal dialog, hidden; its buttons bt0..bt2 (the name gives the result).
		static GameObject Dialogs()
		{
			Dialog d = Root("Dialog", typeof(Dialog)).GetComponent<Dialog>();
			d.window = Child(d.gameObject, "window");
			d.window.SetActive(false);
			d.buttons = new Dialog.SButton[3];
			for (int i = 0; i < d.buttons.Length; i++)
			{
				GameObject bt = Child(d.window, "bt" + i, typeof(UIButton), typeof(BoxCollider), typeof(UILabel), typeof(Translate));
				d.buttons[i].bt = bt.GetComponent<UIButton>();
				d.buttons[i].cap = bt.GetComponent<Translate>();
			}
			return d.gameObject;
		}

		// The loading screen: a panel that fades in over the menu.
		static UIPanel Loading()
		{
			UIPanel p = Root("Loading", typeof(UIPanel), typeof(LoadScreenController)).GetComponent<UIPanel>();
			p.alpha = 0f;
			return p;
		}

		// The market window: its headline, the month labels along the price curve (a point every
		// third day) and the trend texts by volatility.
		static void Market()
		{
			MarketWindow mw = Keep(Root("MarketWindow", typeof(MarketWindow))).GetComponent<MarketWindow>();
			mw.win = Child(mw.gameObject, "win");
			mw.headline = Text(mw.win, "headline", "market_headline", 1);
			mw.logCapacity = Text(mw.win, "logCapacity", "market_logavail", 2);
			mw.priceCurvePos = new UILabel[12];
			for (int i = 0; i < mw.priceCurvePos.Length; i++) mw.priceCurvePos[i] = Widget<UILabel>(mw.win, "month" + i);
			mw.drawEvery = 3;
			mw.trends = new[] {
				new MarketWindow.TrendSetting { LangKey = "market_trend_calm", TrendAtOrBelow = 0.3f },
				new MarketWindow.TrendSetting { LangKey = "market_trend_moving", TrendAtOrBelow = 0.6f },
				new MarketWindow.TrendSetting { LangKey = "market_trend_wild", TrendAtOrBelow = 1f } };
		}

		// The contract lists with their sort headers and their row (a collider to click, five stars
		// each way, the tooltip's needed market opinion) and their planner (a bar per contract, a
		// storage bar per week), and the contract view: its values in their order and the main button
		// with its caption.
		static void Contracts()
		{
			ContractListEntry row = Resources.Load<ContractListEntry>("ContractListEntry");
			if (row.posStar == null || row.posStar.Length == 0)
			{
				row.gameObject.AddComponent<BoxCollider>();
				row.posStar = new GameObject[5];
				row.negStar = new GameObject[5];
				for (int i = 0; i < 5; i++) { row.posStar[i] = Child(row.gameObject, "posStar" + i); row.negStar[i] = Child(row.gameObject, "negStar" + i); }
				row.ttMinmarketCheck = Text(row.gameObject, "ttMinmarketCheck", "contract_minmarketop", 1);
			}
			ContractPlannerEntry bar = Resources.Load<ContractPlannerEntry>("contract");
			if (bar.description == null) bar.description = Text(bar.gameObject, "description", "contractplanner_entry");
			foreach (Type t in new[] { typeof(OpenContracts), typeof(ActiveContracts) })
			{
				ContractScreen cs = (ContractScreen)Keep(Root(t.Name, t)).GetComponent(t);
				cs.win = Child(cs.gameObject, "win");
				cs.contractPrefab = row.gameObject;
				cs.sortHeadlines = Array.ConvertAll(new[] { "btLabelCLevel", "btLabelDailyAmount", "btLabelPrice", "btLabelDuration", "btLabelStart", "btLabelContractsum", "btLabelPrereq" }, h => Button(cs.win, h));
				cs.planner = Widget<ContractScreenContractplanner>(cs.win, "planner");
				cs.planner.weekEntry = Widget<GOPool>(cs.planner.gameObject, "weekEntry");
				cs.planner.weekEntry.prefab = Resources.Load<ContractPlannerWeek>("week").gameObject;
				cs.planner.contractEntry = Widget<GOPool>(cs.planner.gameObject, "contractEntry");
				cs.planner.contractEntry.prefab = bar.gameObject;
			}
			ContractView cv = Keep(Root("ContractView", typeof(ContractView))).GetComponent<ContractView>();
			cv.win = Child(cv.gameObject, "win");
			cv.lblHeadline = Text(cv.win, "lblHeadline", "contractview_headline");
			cv.values = Array.ConvertAll(new[] { "partner", "start", "duration", "amount", "price", "revenue", "penalty", "total" }, v => Widget<UILabel>(cv.win, v));
			cv.lblBtMain = Text(cv.win, "btMainAction", "caption_sign");
			cv.btMainAction = cv.lblBtMain.gameObject.AddComponent<UIButton>();
		}

		// PR (a row per opinion: points, need and effect), the company name and logo (the logo's
		// three parts and background, shown and edited), the trade accounts (income and expenses open
		// to their parts) and the cost analysis (a row per running cost).
		static void CompanyWindows()
		{
			PublicRelations pr = Keep(Root("PublicRelations", typeof(PublicRelations))).GetComponent<PublicRelations>();
			pr.win = Child(pr.gameObject, "win");
			pr.actPub = PRRow(pr.win, "actPub", "pr_effect_pub");
			pr.actMarket = PRRow(pr.win, "actMarket", "pr_effect_market");
			pr.actGov = PRRow(pr.win, "actGov", "pr_effect_gov");

			CompanyData cd = Keep(Root("CompanyData", typeof(CompanyData))).GetComponent<CompanyData>();
			cd.win = Child(cd.gameObject, "win");
			cd.spShow = new UISprite[4];
			cd.spEdit = new UISprite[4];
			for (int i = 0; i < 4; i++) { cd.spShow[i] = Widget<UISprite>(cd.win, "logo" + i); cd.spEdit[i] = Widget<UISprite>(cd.win, "logoEdit" + i); }
			cd.msElement = Switch(cd.win, "msElement", "logodesign_part1", "logodesign_part2", "logodesign_part3", "logodesign_bg");

			TradeAccounts ta = Keep(Root("TradeAccounts", typeof(TradeAccounts))).GetComponent<TradeAccounts>();
			ta.win = Child(ta.gameObject, "win");
			ta.lblCaption = Text(ta.win, "lblCaption", "tradeaccounts_caption");
			ta.msView = Switch(ta.win, "msView", "tradeaccounts_ledger", "tradeaccounts_graph");
			ta.detail = Child(ta.win, "detail");
			Account<AccountsEntry>(ta.detail, ReportGroup.overallIncome, FinancialReport.INCOME);
			Account<AccountsEntry>(ta.detail, ReportGroup.overallExpense, ReportGroup.overallExpenseProduction,
				ReportGroup.overallExpenseAdministration, ReportGroup.overallExpenseSpecial);
			Account<AccountsEntry>(ta.detail, ReportGroup.overallResult);

			CostAnalysisWindow ca = Keep(Root("CostAnalysisWindow", typeof(CostAnalysisWindow))).GetComponent<CostAnalysisWindow>();
			ca.win = Child(ca.gameObject, "win");
			ca.lblHeadline = Text(ca.win, "lblHeadline", "costanalysis_headline", 1);
			ca.lblProduction = Text(ca.win, "lblProduction", "costanalysis_production", 1);
			ca.msType = Switch(ca.win, "msType", "costanalysis_yearly", "costanalysis_monthly");
			ca.entries = Array.ConvertAll(FinancialReport.EXPENSEUSUAL, rg => Account<CostAnalysisEntry>(ca.win, rg));
		}

		static PRActionControl PRRow(GameObject parent, string name, string effect)
		{
			PRActionControl row = Widget<PRActionControl>(parent, name);
			row.minValue = Text(row.gameObject, "minValue", "pr_minvalue");
			row.effectData = Text(row.gameObject, "effectData", effect);
			return row;
		}

		// An account row with its caption; with parts, it opens to a panel of their rows.
		static T Account<T>(GameObject parent, ReportGroup account, params ReportGroup[] parts) where T : AccountsEntryBase
		{
			T row = Widget<T>(parent, account.ToString());
			row.account = account;
			row.lblCaption = Text(row.gameObject, "lblCaption", "rg_" + account);
			Engine.LeaveUnset(row, "tPanel", "tParentAccount");
			if (parts.Length == 0) return row;
			row.tPanel = Child(row.gameObject, "tPanel", typeof(UIPanel), typeof(TweenPanel)).GetComponent<TweenPanel>();
			row.tPanel.gameObject.SetActive(false);
			foreach (ReportGroup part in parts) Account<T>(row.tPanel.gameObject, part).tParentAccount = row;
			return row;
		}

		// A label translated from its key, with room for the parameters that the code sets by index.
		static Translate Text(GameObject parent, string name, string key, int parameters = 0)
		{
			Translate t = Child(parent, name, typeof(UILabel), typeof(Translate)).GetComponent<Translate>();
			t.langkey = key;
			t.param = new string[parameters];
			return t;
		}

		// A button with its collider: disabled, the collider is off and the button takes no clicks.
		static UIButton Button(GameObject parent, string name)
		{
			return Child(parent, name, typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
		}

		static T Widget<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name, typeof(T)).GetComponent<T>();
		}

		static GameObject Keep(GameObject go)
		{
			go.AddComponent<DontDestroy>();
			return go;
		}

		static GameObject Root(string name, params Type[] components)
		{
			return new GameObject(name, components);
		}

		static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.SetParent(parent.transform, false);
			return go;
		}
	}
}
