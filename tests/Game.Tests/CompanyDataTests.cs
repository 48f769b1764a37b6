using IndustryModel.Data;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The company window: the names of the field and the company, and the logo editor.
	/// </summary>
	public class CompanyDataTests
	{
		[Fact]
		public void NamesAndLogoAreEditedAndAccepted()
		{
			Play.Career();
			MainCompany hq = Play.Game.HQ;
			Company field = Play.Game.CurrentCompany;
			int set = int.Parse(hq.logo.part1.Substring(6)), colour = hq.logo.part2col;
			string win = Play.Run("click menu_company", "show");
			Assert.Contains("inpName [input \"" + field.name + "\"]", win);
			Assert.Contains("inpMainCompName [input \"" + hq.name + "\"]", win);
			Assert.Contains("label \"Symbol\"", win);

			string erase = "type " + new string('\b', 40);
			string edit = Play.Run("click inpName", erase + "North Well", "click inpMainCompName", erase + "Gulf Oil",
				"click btNextOption", "click msElement/btNext", "click msColor/btNext", "show");
			Assert.Contains("label \"Frame\"", edit);
			Play.Run("click btAccept", "wait 0.1");
			Assert.Equal("North Well", field.name);
			Assert.Equal("Gulf Oil", hq.name);
			Assert.Equal(string.Format("logo2_{0:D2}", set % 13 + 1), hq.logo.part2);
			Assert.Equal((colour + 1) % 16, hq.logo.part2col);
			// The company's logo is drawn for the scenes.
			Assert.Equal(hq.logo.part2, MCP.i.logogen.s2.spriteName);
		}
	}
}
