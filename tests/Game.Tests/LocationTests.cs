using IndustryModel.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Moving between the world map, the HQ and the fields; buying and visiting a field; the field list.
	/// </summary>
	public class LocationTests
	{
		[Fact]
		public void MapHQAndFieldsAndTheFieldList()
		{
			Play.Career();
			MainCompany hq = Play.Game.HQ;
			Company dryCreek = hq.children[0];
			Play.Run("click menu_viewhq", "wait 5");
			Assert.Same(hq, Play.Game.CurrentCompany);
			Assert.True(SceneManager._i.hqscene.gameObject.activeSelf);
			// The HQ's trader sells offices that serve every field.
			Assert.Contains("value \"+10 % pumping in all fields\"", Play.Run("click menu_buyunits", "show"));
			// With one field, the field button goes straight to it.
			Play.Run("click menu_viewfield", "wait 5");
			Assert.Same(dryCreek, Play.Game.CurrentCompany);
			Assert.False(SceneManager._i.hqscene.gameObject.activeSelf);

			Assert.Contains("lblCount \"1\"", Play.Run("click menu_viewmap", "show"));
			string win = Play.Run("click am_texas", "click 01", "click btBuy", "click bt1", "show");
			Assert.Contains("stateField \"your field\"", win);
			Assert.Contains("btVisit [button]", win);
			Assert.Equal(2500000, hq.AccountBalance);
			Play.Run("click btVisit", "wait 5");
			Company redMesa = hq.children[1];
			Assert.Same(redMesa, Play.Game.CurrentCompany);
			Assert.Equal("oil_desert_02", Application.loadedLevelName);

			string list = Play.Run("click menu_viewfield", "show");
			Assert.Contains("companyName \"Dry Creek\"", list);
			Assert.Contains("companyName \"Red Mesa\"", list);
			Assert.Contains("region \"Texas\"", list);
			Assert.Contains("tCostPerUnit \"Cost per bbl\"", list);
			Play.Run("click btJump", "wait 5");
			Assert.Same(dryCreek, Play.Game.CurrentCompany);
			Assert.Equal("oil_desert_01", Application.loadedLevelName);
			Play.Run("click menu_viewfield", "click listEntryPrefab[2]/btJump", "wait 5");
			Assert.Same(redMesa, Play.Game.CurrentCompany);
		}
	}
}
