using System.Linq;
using IndustryModel.Data;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Achievements without Steam: the stats go through the empty backend, which keeps nothing and
	/// counts every achievement as unlocked, so none is announced twice (or at all); an announced one
	/// shows in the achievement window.
	/// </summary>
	public class AchievementTests
	{
		[Fact]
		public void WithoutSteamNoneIsAnnouncedAnAnnouncedOneShowsItsWindow()
		{
			Play.Career();
			Play.Game.econt.eventChance = 0f; // no event popup in the way
			Play.Run("click menu_viewmap", "click eur_north", "click btAccessRegion", "click bt1", "click RegionWindow/win/btClose", "key Alpha2", "wait 5");
			Assert.True(Play.Game.HQ.hasRegionAccess("eur_north"));
			Assert.DoesNotContain(Play.Game.globalmsg.queue, m => m.area == Message.Area.achievement);
			Assert.DoesNotContain("AchName", Play.Show());

			// What the stats post for an unlocked achievement.
			Message ach = new Message(Play.Game.tc.CurrentTime, 1, "msg_achievementunlocked", Message.Area.achievement, 180);
			ach.data = new object[] { "ach_region_eur_north_name" };
			ach.detail = "region_eur_north";
			Play.Game.globalmsg.AddMessage(Play.Game.tc.CurrentTime, ach, true);
			string win = Play.Show();
			Assert.Contains("AchName \"Cold waters\"", win);
			Assert.Contains("AchDescription \"Buy the licence for the North Sea.\"", win);
			Assert.Contains("text \"Achievement: Cold waters\"", win);
			Assert.True(Play.Game.tc.Paused);
			Assert.DoesNotContain("AchName", Play.Run("click achwin/win/btClose", "show"));
		}
	}
}
