/*
 * Checks the help window through Play's commands: opening it from the menu, following a directory
 * entry and a link inside a page, searching, and returning to the directory. It then closes the
 * window and opens help again with F1 and with a window's help button. Each step asserts on the UI
 * tree that show prints.
 */
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Help: the directory, a page and its links, the search, F1 and a window's help button.
	/// </summary>
	public class HelpTests
	{
		[Fact]
		public void DirectoryPagesLinksSearchF1AndAWindowsHelpButton()
		{
			Play.Career();
			string dir = Play.Run("click menu_help", "show");
			Assert.Contains("lblCaption \"Getting started\"", dir);
			Assert.Contains("lblCaption \"Selling oil\"", dir);
			// Clicking this directory entry opens the Money page. That page holds a market link,
			// and the next click on content follows it to the Selling oil page.
			string page = Play.Run("click dirCol2/HelpEntry_120/bt", "show");
			Assert.Contains("headline \"Money\"", page);
			Assert.Contains("[url=market]selling oil[/url]", page);
			Assert.Contains("headline \"Selling oil\"", Play.Run("click content", "show"));

			string found = Play.Run("click searchField", "type pum", "show");
			Assert.Contains("lblHeadline \"Production\"", found);
			// Searching for "pum" gives a single hit, Production, so the result list has no second
			// row.
			Assert.DoesNotContain("hrlist_1", found);
			Assert.Contains("headline \"Production\"", Play.Run("wait 0.1", "click hrlist_0/bt", "show"));
			Assert.Contains("lblCaption \"Getting started\"", Play.Run("click btDirectory", "show"));

			Play.Run("click HelpWindow/win/btClose");
			Assert.DoesNotContain("HelpWindow", Play.Show());
			// Once the window is closed, F1 opens help again with its directory button disabled.
			Assert.Contains("btDirectory [button disabled]", Play.Run("key F1", "show"));
			Play.Run("click HelpWindow/win/btClose", "click menu_viewmap", "click am_texas", "click btHelp");
			Assert.Contains("headline \"World map and regions\"", Play.Show());
		}
	}
}
