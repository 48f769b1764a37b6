using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Playing with a pad: the quick menu on the right trigger, the on-screen keyboard, turning a unit
	/// being placed.
	/// </summary>
	public class ControllerTests
	{
		[Fact]
		public void QuickMenuOpensAWindowKeyboardTypesASaveName()
		{
			Play.Career();
			// Saving, the pad picked up: the name field takes the on-screen keyboard.
			Play.Run("key Escape", "click 03Save/bt", "key Joystick1Button0", "wait 0.1");
			Assert.Contains("keys", Play.Show());
			Play.Run("click btClear", "click keys/M", "click keys/Y", "click keys/1", "click keys/2", "click btBackspace", "click btDone");
			string named = Play.Show();
			Assert.Contains("inpName [input \"MY1\"]", named);
			Assert.DoesNotContain("keys", named);
			Play.Run("click btAction", "wait 0.1");
			Assert.True(File.Exists(Path.Combine(Play.Saves, "MY1.igame")));

			// The trigger opens the quick menu; released with the pad pushed up, the top entry's window
			// opens.
			string menu = Play.Run("key Joy1 Axis 10+", "show");
			Assert.Contains("radial_scenario [button]", menu);
			Assert.Contains("radial_help [button]", menu);
			string goals = Play.Run("key Joy1 Axis 7+", "wait 0.1", "show");
			Assert.Contains("lblCaption \"Own 2 fields\"", goals);
			Assert.DoesNotContain("radial_", goals);

			// X turns the unit being placed once, by 90 degrees, with the field's obstacle standing too.
			Play.Run("click menu_buyunits", "click unit1/btBuy", "wait 0.1", "key Joystick1Button2", "click drill_rig/eventTrigger");
			Assert.Equal(90, Play.Game.CurrentCompany.units.Single().rotation);
		}
	}
}
