/*
 * Runs a career game through each pause-menu entry: continue, save under a new name, change the
 * normal speed, load that save back and leave for the main menu, where Continue is then enabled.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The pause menu: continue, save, load, settings, quit to the menu.
	/// </summary>
	public class PauseMenuTests
	{
		[Fact]
		public void PauseMenuContinuesSavesLoadsOpensSettingsAndQuits()
		{
			Play.Career();
			// No random event's popup takes the Escape key.
			Play.Game.econt.eventChance = 0f;
			Play.Run("key Alpha1");
			// Opening the pause menu pauses the clock, and Continue runs it again.
			Assert.Contains("01Continue", Play.Run("click btPauseMenu", "show"));
			Assert.True(Play.Game.tc.Paused);
			Play.Run("click 01Continue/bt");
			Assert.False(Play.Game.tc.Paused);
			Assert.DoesNotContain("01Continue", Play.Show());

			Assert.Contains("inpName [input \"career01\"]", Play.Run("key Escape", "click 03Save/bt", "show"));
			// The typed text is added after the default name "career01", so the save is written as
			// career01Ranch.igame.
			Play.Run("click inpName", "type Ranch", "click btAction");
			string path = Path.Combine(Play.Saves, "career01Ranch.igame");
			Assert.True(File.Exists(path));
			DateTime saved = Play.Game.tc.CurrentTime;

			Assert.Contains("msGenNormalspeed [switch 2/5]", Play.Run("key Escape", "click 05Settings/bt", "show"));
			Play.Run("click msGenNormalspeed/btNext", "click btOk");
			// One Next click moves the speed switch from 2 to 3 of its 5 values, and allSpeeds[1]
			// becomes 10800.
			Assert.Equal(10800f, TimeController.inst.allSpeeds[1]);

			Play.Run("key Alpha2", "wait 5");
			Assert.Contains("lblCaption \"career01Ranch\"", Play.Run("key Escape", "click 04Load/bt", "show"));
			// Loading restores the saved clock, even though time has run since the save.
			Play.Run("click SaveGame 000", "click btAction", "wait 5");
			Assert.Equal("career01Ranch", Play.Game.caption);
			Assert.Equal(saved, Play.Game.tc.CurrentTime);

			Assert.Contains("lblText \"Leave this game?\"", Play.Run("key Escape", "click 02End/bt", "show"));
			// bt1 confirms leaving the game.
			Play.Run("click bt1", "wait 1");
			Assert.Equal("mainmenu", Application.loadedLevelName);
			Assert.Contains("btContinue [button]", Play.Show());
		}
	}
}
