/*
 * Tests the main menu's ways into a game: choosing a career scenario, setting up a free game, the
 * tutorial, continuing and loading saves, the settings, the forum button, the credits and
 * quitting. Each test begins with Play.Start in a fresh home, clicks or types by object name, and
 * asserts on the printed UI tree or on the game state behind it. Tests that pass restart keep the
 * same home, so saves and settings written earlier are still there in the next run.
 */
using System;
using System.IO;
using System.Linq;
using IndustryModel;
using IndustryModel.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The start: the main menu and the ways into a game.
	/// </summary>
	public class MenuTests
	{
		[Fact]
		public void CareerScenarioIsChosenLoadsItsStartFileAndShowsItsGoals()
		{
			Play.Start();
			string tiles = Play.Run("click btCarreer", "show");
			Assert.Contains("01_tutorial [button]", tiles);
			Assert.Contains("lblName \"Texas Tea\"", tiles);
			// the tutorial's image number makes it easy
			Assert.Matches("01_tutorial \\[button\\](.|\n)*lblDifficulty \"Difficulty: easy\"(.|\n)*02_career01", tiles);
			// Start stays disabled until a scenario tile is selected; the next click on career01
			// enables it.
			Assert.Contains("btStart [button disabled]", tiles);
			Assert.Contains("btStart [button]", Play.Run("click 02_career01", "show"));
			// After the wait, the loaded game holds the chosen scenario and a player named Player.
			Play.Run("click btStart", "wait 2");
			Assert.Equal("career01", Play.Game.scenario.CurrentScenario.id);
			Assert.Equal("Player", Play.Game.CurrentPlayer.name);
			// The goals are checked only after a start field has been taken on the map. The
			// scenario window shows their numbers with thousands separators.
			Play.Run("click am_texas", "click btStartPos", "wait 5", "click menu_scenario");
			string goals = Play.Show();
			Assert.Contains("headline \"Texas Tea\"", goals);
			Assert.Contains("lblCaption \"Reach a balance of 8,000,000 credits\"", goals);
			Assert.Contains("lblCaption \"Own 2 fields\"", goals);
		}

		[Fact]
		public void FreeGameStartsOnTheMapAndRunsFromTheChosenField()
		{
			Play.Start();
			// Each Next click moves its switch one step. The bank switch goes from 0 to 1 of its 3
			// values, shown as Normal, and the game time shows 5 years.
			string win = Play.Run("click btStart", "click msSetupBank/btNext", "click msGoalGametime/btNext", "show");
			Assert.Contains("msSetupBank [switch 1/3]", win);
			Assert.Contains("label \"Normal\"", win);
			Assert.Contains("label \"5 years\"", win);
			Play.Run("click btCreate", "wait 1");
			Assert.Equal("mainui", Application.loadedLevelName);
			// A free game starts on the map with no field, in start mode. That flag is cleared
			// further down, once a start position has been taken.
			Assert.True(Play.Game.IsFreeGame && MCP.i.FreegameStartmode);
			Assert.Equal(-500000f, Play.Game.scenario.CurrentScenario.AccountBankShutdown);
			Assert.Contains("freegame_sctarget_survive", Play.Game.scenario.CurrentScenario.target.Select(t => t.langkey));
			Assert.Contains("am_texas [button]", Play.Show());
			// Every region of the world is on the map, with 90 sites in all; a far one opens with its six.
			Assert.Equal(IndustryModel.Tool.GlobalTools.worldregions.OrderBy(r => r), Play.Game.scenario.worldmap.Keys.OrderBy(r => r));
			Assert.Equal(90, Play.Game.scenario.worldmap.Values.Sum(r => r.sites.Length));
			Assert.Matches("05 \\[button\\](.|\n)*capRegion \"Australia\"", Play.Run("click aus", "show"));
			Play.Run("click RegionWindow/win/btClose");
			// Settings saved on the map, before any field's scene is shown.
			Assert.DoesNotContain("btOk", Play.Run("key Escape", "click 05Settings/bt", "click btOk", "show"));
			// This second Escape leaves the pause menu before the map is used again.
			Play.Run("key Escape");

			Assert.Contains("btStartPos [button]", Play.Run("click am_texas", "show"));
			Play.Run("click btStartPos", "wait 5");
			// Single takes the only child and also fails if the HQ has more than one field.
			Company field = Play.Game.HQ.children.Single();
			Assert.Same(field, Play.Game.CurrentCompany);
			Assert.Equal(field.site.Scene, Application.loadedLevelName);
			Assert.False(MCP.i.FreegameStartmode);
			DateTime day = Play.Game.tc.CurrentTime;
			// Alpha1 lets time run. After wait 5, the game clock must be more than five hours past
			// the stored time.
			Play.Run("key Alpha1", "wait 5");
			Assert.True(Play.Game.tc.CurrentTime > day.AddHours(5));
			Assert.Contains("menu_market [button]", Play.Show());
		}

		[Fact]
		public void TutorialRunsFromItsFirstStepToTheScenarioWindow()
		{
			Play.Start();
			// a double click on the tile starts it
			Play.Run("click btCarreer", "click 01_tutorial", "click 01_tutorial", "wait 5");
			// Both the game's tutorial flag and TutorialControl's static flag must be set.
			Assert.True(Play.Game.IsTutorial && TutorialControl.tutorialActive);
			Assert.Equal("oil_desert_01", Application.loadedLevelName);
			Assert.Contains("Welcome to your first oil field!", Play.Show());
			// Clicking the step's background moves on to the next step and removes the welcome
			// text.
			string next = Play.Run("click btBackground", "show");
			Assert.Contains("First find the oil", next);
			Assert.DoesNotContain("Welcome", next);
			// Show-again on a shown step keeps that step.
			Assert.Contains("First find the oil", Play.Run("click btShowAgain", "show"));

			// The trader's test drill and pump are put down; a click on a step that asks for something hides it.
			Assert.Contains("Place the test drill", Play.Run("click menu_buyunits", "click unit0/btBuy", "wait 0.1", "show"));
			// The drill is placed by clicking the prospect site's trigger and confirming with bt0;
			// the tutorial then asks for time to run.
			Assert.Contains("Let time run", Play.Run("click PlaceTestDrill/btBackground", "click prospect_min/eventTrigger", "click bt0", "show"));
			// Alpha2 runs time faster, and after wait 10 the tutorial asks for a pump.
			Assert.Contains("Now buy a pump", Play.Run("click TimeControl/btBackground", "key Alpha2", "wait 10", "show"));
			Assert.Contains("Place the pump", Play.Run("click menu_buyunits", "click unit0/btBuy", "wait 0.1", "show"));
			Play.Run("click PlacePump/btBackground", "click pumpe_pferd/eventTrigger", "click bt0", "click PlaceOtherProd/btBackground");
			// The storage step shown again still moves on just once, at 300 barrels.
			Play.Run("click SafetyMaint/btBackground", "click menu_otheroverview", "click Cash/btBackground", "click Cash2/btBackground", "click btShowAgain", "click Cash2/btBackground", "key Escape", "key Alpha2", "wait 20");
			Assert.Contains("Open the world market.", Play.Show());
			// Selling oil on the market and opening the contracts window end the tutorial, which
			// turns tutorialActive off and leaves the scenario window showing its goal.
			Play.Run("click menu_market", "click SellOil/btBackground", "click btExecute", "key Escape", "click Contracts/btBackground", "click menu_contracts", "click EverythingElse/btBackground");
			Assert.False(TutorialControl.tutorialActive);
			Assert.Contains("lblCaption \"Reach a balance of 5,000,000 credits\"", Play.Show());
			// The world map's hint shows the first time it opens.
			Assert.Contains("The world map: buy licences", Play.Run("click menu_viewmap", "show"));
		}

		[Fact]
		public void ContinueOnlyWithASaveLoadsTheNewestLoadListsThemDeleteAsks()
		{
			// Start returns the first dump, so the menu is checked without a separate show.
			string menu = Play.Start();
			Assert.Contains("btContinue [button disabled]", menu);
			Assert.DoesNotContain("btReview", menu); // no Steam, no review
			// Play.Save loads a scenario's start file, writes it as a save and sets its file time.
			// These times make "newer" the most recent save, and Continue loads that one.
			Play.Save("career01", "older", DateTime.Now.AddDays(-1));
			string newer = Play.Save("tutorial", "newer", DateTime.Now);
			// A restart keeps the same home, so the new run finds both saves.
			Play.Start(restart: true);
			Play.Run("click btContinue", "wait 5");
			Assert.Equal("newer", Play.Game.caption);
			// The tutorial save opens directly on oil_desert_01.
			Assert.Equal("oil_desert_01", Application.loadedLevelName);

			Play.Start(restart: true);
			string list = Play.Run("click btLoad", "show");
			Assert.Contains("lblCaption \"newer\"", list);
			Assert.Contains("lblCaption \"older\"", list);
			// a row's info: when saved, the company, the game's month and the wealth
			Assert.Matches(@"tInfo ""Saved \S+ .+: .+, Jan 2014, wealth 5,000,000 credits""", list);
			// a double click on the row loads it
			Play.Run("click SaveGame 001", "click SaveGame 001", "wait 2");
			// Row 001 here holds the older save.
			Assert.Equal("older", Play.Game.caption);
			// saved before a field was chosen: back on the map to choose one
			Assert.True(MCP.i.FreegameStartmode);
			// The loading screen is hidden again once the load has finished.
			Assert.False(MCP.i.Loading.gameObject.activeSelf);

			Play.Start(restart: true);
			// Delete only asks first: the file is still on disk until bt1 confirms.
			Assert.Contains("lblText \"Delete this save?\"", Play.Run("click btLoad", "click btDelete", "show"));
			Assert.True(File.Exists(newer));
			// After confirming, the row leaves the list and the file is gone.
			Assert.DoesNotContain("lblCaption \"newer\"", Play.Run("click bt1", "show"));
			Assert.False(File.Exists(newer));
		}

		[Fact]
		public void SettingsAreAppliedAndKeptAcrossARestart()
		{
			Play.Start();
			// Each switch moves one step from its start value. keyentry_01's main key is rebound
			// to F5, which becomes ToggleGamespeed's binding.
			Play.Run("click btSettings", "click msVolOverall/btPrev", "click msVidQuality/btPrev", "click msGenNormalspeed/btNext",
				"click msVidFullscreen/btPrev", "click msVidResolution/btPrev", "click keyentry_01/btMain", "key F5", "click btOk");
			// OK applies the changes at once: master volume 0.9, quality level 2 and the new key.
			Assert.Equal(0.9f, DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel, 3);
			Assert.Equal(2, QualitySettings.GetQualityLevel());
			Assert.Equal("F5", cInput.GetText("ToggleGamespeed", 1));

			Play.Start(restart: true);
			// After the restart, the values come back from the stored settings, both in the engine
			// and in the settings window's switches and labels.
			Assert.Equal(0.9f, DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel, 3);
			Assert.Equal(2, PersistentDataController.video.quality);
			string win = Play.Run("click btSettings", "show");
			Assert.Contains("msVolOverall [switch 9/11]", win);
			Assert.Contains("label \"3 h/s\"", win);
			Assert.Contains("label \"English\"", win);
			Assert.Contains("lblMain \"F5\"", win);
			Assert.Matches("msVidFullscreen \\[switch 0/2\\]\\s+label \"Off\"", win);
			Assert.Contains("label \"1600x900\"", win);
		}

		[Fact]
		public void ForumButtonOpensTheForum()
		{
			Play.Start();
			string log = "";
			// The handler collects every log line, so the test can see the OpenURL message that
			// the button's click leaves in the log.
			Application.logMessageReceived += (text, stack, type) => log += text + "\n";
			Play.Run("click btForum");
			Assert.Contains("OpenURL http://forum.oilgame.example", log);
		}

		[Fact]
		public void CreditsRunAndQuitAsksFirst()
		{
			Play.Start();
			Assert.Contains("Thanks for playing!", Play.Run("click btCredits", "show"));
			// After wait 30 the credits are over and the main menu's credits button shows again.
			Assert.Contains("btCredits [button]", Play.Run("wait 30", "show"));

			// Quitting during a game does not quit at once: QuitRequested stays false and a
			// confirmation dialog shows instead.
			Play.Run("click btCarreer", "click 02_career01", "click btStart", "wait 2", "quit");
			Assert.False(Engine.QuitRequested);
			Assert.Contains("lblText \"Quit the game?\"", Play.Show());
			// bt0 closes the dialog.
			Play.Run("click bt0");
			Assert.DoesNotContain("Quit the game?", Play.Show());
		}
	}
}
