using System;
using System.IO;
using IndustryModel.Tool;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Time control in a running game: pause and the speeds by button and key, the monthly autosave.
	/// </summary>
	public class TimeControlTests
	{
		[Fact]
		public void ButtonsAndKeysSetTheSpeedAndTheFirstOfAMonthAutosaves()
		{
			Play.Career();
			// No random event's popup stops the clock.
			Play.Game.econt.eventChance = 0f;
			TimeControl tc = Play.Game.tc;
			DateTime t = tc.CurrentTime;
			Play.Run("click btPause", "wait 2");
			Assert.True(tc.Paused);
			Assert.Equal(t, tc.CurrentTime);
			Play.Run("click btFF", "wait 5");
			Assert.Equal(43200f, tc.Factor);
			Assert.InRange((tc.CurrentTime - t).TotalHours, 60, 61);
			Assert.Contains("lblDate \"03 Jan 2014\"", Play.Show());
			Play.Run("click btNormal");
			Assert.Equal(7200f, tc.Factor);

			// Space cycles normal, fast, pause; 0, 1 and 2 set the speed; the toggle button cycles too.
			Play.Run("key Space");
			Assert.Equal(2, TimeController.inst.Speed);
			Play.Run("key Space");
			Assert.True(tc.Paused);
			Play.Run("key Space");
			Assert.False(tc.Paused);
			Assert.Equal(7200f, tc.Factor);
			Play.Run("key Alpha2");
			Assert.Equal(43200f, tc.Factor);
			Play.Run("key Alpha0");
			Assert.True(tc.Paused);
			Play.Run("key Alpha1");
			Assert.Equal(1, TimeController.inst.Speed);
			Play.Run("click btToggle", "click btToggle");
			Assert.True(tc.Paused);

			// The last evening of January: the first of February saves to the autosave, keeping the caption.
			tc.CurrentTime = new DateTime(2014, 1, 31, 22, 0, 0);
			Play.Run("key Alpha2", "wait 1");
			Assert.True(File.Exists(Path.Combine(Play.Saves, "autosave.igame")));
			Assert.Equal("career01", Play.Game.caption);
			Assert.Contains("lblCaption \"Autosave\"", Play.Run("key Escape", "click 04Load/bt", "show"));
		}
	}
}
