using System;
using System.Linq;
using IndustryModel.Scenario;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Game over: the lost screen with its score and goals, the score kept, retry, back to the menu.
	/// </summary>
	public class GameOverTests
	{
		// The scenario's time runs out on the last evening of 2016 (no random event's popup stops the clock).
		static string LoseOnTime()
		{
			Play.Game.econt.eventChance = 0f;
			Play.Game.tc.CurrentTime = new DateTime(2016, 12, 31, 22, 0, 0);
			Play.Run("key Alpha2", "wait 3");
			Assert.True(GameOverControl.inst.gameover);
			Assert.Equal("oil_lostwon", Application.loadedLevelName);
			Assert.Contains("gameoverPressanykey \"Press any key\"", Play.Show());
			return Play.Run("key Return", "show");
		}

		[Fact]
		public void LostScenarioShowsItsScoreRetryStartsAnewAndTheBestScoreIsKept()
		{
			Play.Career();
			// A second field meets the goal "Own 2 fields": 100 points.
			Play.Run("click menu_viewmap", "click am_texas", "click 01", "click btBuy", "click bt1", "key Escape");
			string screen = LoseOnTime();
			Assert.Contains("headline \"You failed. Score: 100\"", screen);
			Assert.Contains("lblCaption \"Own 2 fields\"", screen);
			Assert.Contains("lblCaption \"Time limit: 3 years\"", screen);
			Assert.Contains("btRestart [button]", screen);
			// The HUD is gone.
			Assert.DoesNotContain("btNormal", screen);
			Assert.DoesNotContain("menu_viewmap", screen);
			Assert.Equal(100, PersistentDataController.score.store["career01"]);
			// The game can't go on.
			Assert.Contains("01Continue\n        bt [button disabled]", Play.Run("key Escape", "show"));

			Play.Run("click btRestart", "wait 2");
			Assert.Equal(new DateTime(2014, 1, 1), Play.Game.tc.CurrentTime);
			Assert.Empty(Play.Game.HQ.children);
			Assert.False(GameOverControl.inst.gameover);
			Play.Run("click am_texas", "click btStartPos", "wait 5");
			Assert.Contains("headline \"You failed. Score: 0\"", LoseOnTime());
			Assert.Equal(100, PersistentDataController.score.store["career01"]);

			Play.Run("click btClose", "wait 1");
			Assert.Equal("mainmenu", Application.loadedLevelName);
			string tiles = Play.Run("click btCarreer", "click 02_career01", "show");
			Assert.Contains("lblScore \"Best score: 100\"", tiles);
			Assert.Contains("lblScore \"Not played yet\"", tiles);
		}

		[Fact]
		public void WonFreeGameShowsItsHeadlineAndNoRetry()
		{
			Play.Start();
			// The only goal: keep going for two years.
			Play.Run("click btStart", "click msGoalAccount/btPrev", "click msGoalStorage/btPrev", "click msGoalFields/btPrev", "click msGoalRegions/btPrev",
				"click btCreate", "wait 1", "click am_texas", "click btStartPos", "wait 5");
			TimeElapsed survive = (TimeElapsed)Play.Game.HQ.targets.Single();
			Play.Game.econt.eventChance = 0f;
			Play.Game.tc.CurrentTime = survive.by.AddHours(-2);
			Play.Run("key Alpha2", "wait 3", "key Return");
			Assert.True(GameOverControl.inst.won);
			string screen = Play.Show();
			Assert.Contains("headline \"You made it!\"", screen);
			Assert.DoesNotContain("btRestart", screen);
			Assert.Contains("btClose [button]", screen);
		}
	}
}
