using System;
using UnityEngine;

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
				case "oil_hq": Site(Root(scene, typeof(HQSceneControl)), null); break;
				case "oil_lostwon": Root(scene, typeof(GameOverSceneControl)); break;
				// A field scene, named by the site's data.
				default: FieldSceneControl f = Root(scene, typeof(FieldSceneControl)).GetComponent<FieldSceneControl>(); f.bp = Site(f.gameObject, scene); break;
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
			Root("MainMenuScenario", typeof(MainMenuScenario));
			Settings();
			SaveLoadWindow sl = Root("SaveLoadWindow", typeof(SaveLoadWindow)).GetComponent<SaveLoadWindow>();
			sl.win = Child(sl.gameObject, "win");
			sl.saveRow = Child(sl.win, "saveRow");
			sl.inpName = Child(sl.saveRow, "inpName", typeof(UIInput), typeof(BoxCollider)).GetComponent<UIInput>();
			CreditsControl cc = Root("CreditsControl", typeof(CreditsControl)).GetComponent<CreditsControl>();
			cc.win = Child(cc.gameObject, "win");
			cc.content = Child(cc.win, "content", typeof(UILabel), typeof(Translate)).GetComponent<UILabel>();
			cc.content.GetComponent<Translate>().langkey = "credits_text";
			FreeGame();
			Root("NetworkCreateWindow", typeof(NetworkCreateWindow));
		}

		// The free game's window; its setup switches' choices are set in the scene.
		static void FreeGame()
		{
			FreeGameControl fgc = Root("FreeGameControl", typeof(FreeGameControl)).GetComponent<FreeGameControl>();
			fgc.win = Child(fgc.gameObject, "win");
			fgc.setup.msSetupResources = Switch(fgc.win, "msSetupResources", "freegame_res_high", "freegame_res_medium", "freegame_res_low");
			fgc.setup.msSetupBank = Switch(fgc.win, "msSetupBank", "freegame_bank_lenient", "freegame_bank_normal", "freegame_bank_strict");
			fgc.setup.msSetupDeposit = Switch(fgc.win, "msSetupDeposit", "freegame_deposit_endless", "freegame_deposit_large", "freegame_deposit_normal", "freegame_deposit_small");
			fgc.setup.msSetupYield = Switch(fgc.win, "msSetupYield", "freegame_yield_high", "freegame_yield_normal", "freegame_yield_low");
		}

		// The settings window; its switches' choices are set in the scene (resolutions and languages
		// come from the code).
		static void Settings()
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
		}

		static UIMultiSwitch Switch(GameObject parent, string name, params string[] elements)
		{
			UIMultiSwitch ms = Child(parent, name, typeof(UIMultiSwitch)).GetComponent<UIMultiSwitch>();
			ms.elements = elements;
			return ms;
		}

		// The game's UI: the MCP object with its controllers, and the objects found through statics. All
		// stay while the field scenes load.
		static void MainUI()
		{
			Keep(Root("UI Root", typeof(UIRoot)));
			Keep(Root("Camera", typeof(UICamera)));
			Keep(Root("InputControl", typeof(InputControl)));
			Keep(Dialogs());
			GameObject mcp = Keep(Root("MCP", typeof(MCP)));
			foreach (Type t in new[] { typeof(CompanyController), typeof(TimeController), typeof(MessageControl), typeof(MiscController), typeof(WindowMCP), typeof(SceneManager) })
				Child(mcp, t.Name, t);
			MiscController misc = mcp.GetComponentInChildren<MiscController>();
			misc.paperSerious = Newspaper(misc.gameObject, "paperSerious");
			misc.paperFun = Newspaper(misc.gameObject, "paperFun");
			Engine.LeaveUnset(mcp.GetComponentInChildren<SceneManager>(true), "hqscene", "cscene", "camControl");
			foreach (Type t in new[] { typeof(GameOverControl), typeof(EventMessage), typeof(EventMessageBig), typeof(CraftyConsole), typeof(LogoGenerator) })
				Keep(Root(t.Name, t));
			Keep(Root("HUD", typeof(TimeSpeedController)));
			mcp.GetComponent<MCP>().mainNavigation = Keep(Navigation());
			Tutorial();
			WorldMap();
			Regions();
		}

		// The game's menu: a button per window (menu_<window>).
		static GameObject Navigation()
		{
			IngameMainMenuController imm = Root("Navigation", typeof(IngameMainMenuController)).GetComponent<IngameMainMenuController>();
			string[] wins = { "viewmap", "viewhq", "viewfield", "buyunits", "ownunits", "market", "contracts", "productionoverview", "otheroverview", "pr", "tradeaccounts", "costanalysis", "company", "scenario", "msghist", "help" };
			imm.bts = new IngameMainMenuController.MenuButton[wins.Length];
			for (int i = 0; i < wins.Length; i++)
			{
				imm.bts[i].win = wins[i];
				imm.bts[i].bt = Child(imm.gameObject, "menu_" + wins[i], typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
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
			tc.tutOnce = new[] { TutStep(tc.gameObject, TutorialControl.TutStep.WorldMap), TutStep(tc.gameObject, TutorialControl.TutStep.HQ) };
			foreach (TutorialControl.TutWindow w in tc.tutOnce) w.el.gameObject.SetActive(false);
		}

		static TutorialControl.TutWindow TutStep(GameObject parent, TutorialControl.TutStep step)
		{
			TutorialElement el = Child(parent, step.ToString(), typeof(TutorialElement)).GetComponent<TutorialElement>();
			el.lblContent = Child(el.gameObject, "lblContent", typeof(UILabel), typeof(Translate)).GetComponent<UILabel>();
			el.GetComponentInChildren<Translate>().langkey = "tut_" + step.ToString().ToLowerInvariant();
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

		// The region window: a button per site (named 00, 01 ...) and the four region infos.
		static void Regions()
		{
			RegionWindow rw = Keep(Root("RegionWindow", typeof(RegionWindow))).GetComponent<RegionWindow>();
			rw.win = Child(rw.gameObject, "win");
			rw.btSite = new RegionButton[4];
			for (int i = 0; i < rw.btSite.Length; i++)
			{
				rw.btSite[i] = Child(rw.win, i.ToString("D2"), typeof(UIButton), typeof(RegionButton)).GetComponent<RegionButton>();
				rw.btSite[i].bt = rw.btSite[i].GetComponent<UIButton>();
			}
			rw.info = new RegionInfoElement[4];
			for (int i = 0; i < rw.info.Length; i++)
				rw.info[i] = Child(rw.win, "info" + i, typeof(RegionInfoElement)).GetComponent<RegionInfoElement>();
		}

		// The 3D view of the HQ or a field: its camera control (tagged BackSceneControl) with the
		// building placement over the valid area and the ground, the company logo.
		static BuildingPlacement Site(GameObject root, string field)
		{
			BuildingPlacement bp = Child(root, "BuildingPlacement", typeof(BuildingPlacement)).GetComponent<BuildingPlacement>();
			BoxCollider area = Child(root, "validArea", typeof(BoxCollider)).GetComponent<BoxCollider>();
			area.size = new Vector3(400f, 10f, 400f);
			bp.obstacleValidArea = area;
			GameObject cam = Child(root, "SceneCam", typeof(SceneCamControl));
			cam.tag = "BackSceneControl";
			cam.GetComponent<SceneCamControl>().bp = bp;
			// The ground: a flat terrain around the origin on its own layer, where buildings may stand.
			GameObject ground = Child(root, field == null ? "HQTerrain" : "Terrain", typeof(Terrain), typeof(TerrainCollider));
			ground.tag = "Terrain";
			ground.layer = 8;
			ground.transform.localPosition = new Vector3(-500f, 0f, -500f);
			bp.terrcoll = ground.GetComponent<TerrainCollider>();
			bp.terrcoll.terrainData = ground.GetComponent<Terrain>().terrainData = new TerrainData();
			bp.validTerrain = 1 << ground.layer;
			GameObject logo = Child(root, "logo", typeof(MeshRenderer));
			logo.tag = "firmenlogo";
			logo.GetComponent<MeshRenderer>().sharedMaterial = new Material();
			return bp;
		}

		// A newspaper: its window flies in (the first tween).
		static NewspaperControl Newspaper(GameObject parent, string name)
		{
			NewspaperControl paper = Child(parent, name, typeof(NewspaperControl)).GetComponent<NewspaperControl>();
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
