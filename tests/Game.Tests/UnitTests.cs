/*
 * Drives the running game through Play.Run scripts of clicks, keys and waits, then checks the text
 * dump that "show" returns against the model behind it. The tests cover buying a unit in the
 * trader and putting it down, the bank's refusal and warning before a purchase, the own units'
 * list with its filter, repair, sale and sort order, and where obstacles stand and how they are
 * removed. Each test first sets up a game with Play.Career, Play.Producing or Play.Start and reads
 * Play.Game only after that.
 */
using System.Linq;
using System.Text.RegularExpressions;
using IndustryModel.Data;
using IndustryModel.Unit;
using OilPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The field's units: the unit trader and the placement of what it sells, the own units' list,
	/// the removal of obstacles.
	/// </summary>
	public class UnitTests
	{
		/// <summary>
		/// The trader opens on its first production type, drilling, where unit1 is the drill rig at
		/// 900,000.
		/// </summary>
		[Fact]
		public void TraderSellsAMachineThatIsPutDownWhereTheMouseIs()
		{
			Play.Career();
			string trader = Play.Run("click menu_buyunits", "show");
			Assert.Contains("headline \"Buy units\"", trader);
			Assert.Contains("msProductionType [switch 0/", trader);
			Assert.Contains("label \"Drilling\"", trader);
			Assert.Contains("value \"Drill rig\"", trader);
			Assert.Contains("value \"900,000\"", trader);
			// The \s+ gaps make the delivery label, its value and the tooltip have to follow each
			// other in the dump.
			Assert.Matches("delay \"Delivery time\"\\s+value \"2 weeks\"\\s+ttText \"Time until ready\"", trader);

			// The model follows the mouse over the ground; a right click on it turns it, a click puts it down.
			Play.Run("click unit1/btBuy", "wait 0.1");
			// Buying closes the trader and starts placement mode; the short wait before this lets
			// a frame run.
			Assert.True(BuildingPlacement.bp.placementActive);
			Assert.DoesNotContain("Buy units", Play.Show());
			// After one right click the rig's rotation is 90, and the left click ends placement
			// and places the order.
			Play.Run("rclick drill_rig/eventTrigger", "click drill_rig/eventTrigger");
			Assert.False(BuildingPlacement.bp.placementActive);
			Assert.Contains("lblText \"Ordered. Delivery in 2 weeks.\"", Play.Show());
			// Single fails if placing made no unit or more than one.
			SingleUnit rig = Play.Game.CurrentCompany.units.Single();
			Assert.Equal("drill_rig", rig.UnitID);
			Assert.True(rig.IsBeingDelivered);
			Assert.Equal(90, rig.rotation);
			// The price comes off when the order is placed, while the rig is still being
			// delivered.
			Assert.Equal(5000000 - 900000, Play.Game.HQ.AccountBalance);
			Assert.Contains("lblCredits \"4,100,000\"", Play.Show());
			// Only x and z of the scene model are compared with the unit's position.
			PlacedBuilding model = (PlacedBuilding)rig.placedModel;
			Assert.Same(model.gameObject, Host.Find("placementParent/drill_rig"));
			Assert.Equal(model.transform.position.x, rig.position.x);
			Assert.Equal(model.transform.position.z, rig.position.z);
		}

		/// <summary>
		/// With the limit at -1,000,000, the 900,000 rig is refused from -400,000, since that would
		/// leave -1,300,000.
		/// </summary>
		[Fact]
		public void TraderRefusesPastTheBankLimitAsksNearTheWarningLimitAndEscapeCancelsThePlacement()
		{
			// career01: the bank stops at -1,000,000 and warns below 0.
			Play.Career();
			Play.Game.HQ.AccountBalance = -400000;
			string refused = Play.Run("click menu_buyunits", "click unit1/btBuy", "show");
			Assert.Contains("lblSmallertext \"The bank will not let your balance fall to -1,000,000.\"", refused);
			Assert.Contains("headline \"Buy units\"", refused);
			Assert.False(BuildingPlacement.bp.placementActive);
			Assert.Empty(Play.Game.CurrentCompany.units);

			Play.Game.HQ.AccountBalance = 500000;
			// bt0 closes the refusal. From 500,000 the rig would leave -400,000: inside the limit
			// but below 0, so a warning is asked.
			string asked = Play.Run("click bt0", "click unit1/btBuy", "show");
			Assert.Contains("lblText \"Buy Drill rig for 900,000 credits?\\nCareful: your balance will fall below 0.\"", asked);
			// bt1 accepts the warning, and Escape ends placement before the click that orders.
			Play.Run("click bt1", "wait 0.1", "key Escape", "wait 0.1");
			Assert.False(BuildingPlacement.bp.placementActive);
			Assert.Null(Host.Find("placementParent/drill_rig"));
			Assert.Empty(Play.Game.CurrentCompany.units);
			Assert.Contains("headline \"Buy units\"", Play.Show());

			// Confirmed and put down this time, the balance ends at -400,000, so the earlier
			// cancelled placement took no money.
			Play.Run("click unit1/btBuy", "click bt1", "wait 0.1", "click drill_rig/eventTrigger");
			Assert.Equal("drill_rig", Play.Game.CurrentCompany.units.Single().UnitID);
			Assert.Equal(-400000, Play.Game.HQ.AccountBalance);
		}

		[Fact]
		public void OwnUnitsAreFilteredRepairedAndSold()
		{
			Play.Career();
			// bt0 closes the "Ordered" message; the 15 days that follow are longer than the
			// two-week delivery.
			Play.Run("click menu_buyunits", "click unit1/btBuy", "wait 0.1", "click drill_rig/eventTrigger", "click bt0");
			Play.Days(15);
			SingleUnit rig = Play.Game.CurrentCompany.units.Single();
			Assert.True(rig.IsOperational);

			Assert.Contains("lblCaption \"Drill rig\"", Play.Run("click menu_ownunits", "show"));
			// Three steps on from the first filter reach Buildings, and one back reaches Machines.
			string buildings = Play.Run("click msUnitType/btNext", "click msUnitType/btNext", "click msUnitType/btNext", "show");
			Assert.Contains("label \"Buildings\"", buildings);
			Assert.DoesNotContain("lblCaption \"Drill rig\"", buildings);
			string machines = Play.Run("click msUnitType/btPrev", "show");
			Assert.Contains("label \"Machines\"", machines);
			Assert.Contains("lblCaption \"Drill rig\"", machines);
			// The cost column gives what the unit cost to buy, not its upkeep of 27,000 a month.
			Assert.Contains("lblCost \"900,000\"", machines);

			// The details view shows the listed unit, with Sell as its main action and an extra
			// action for repair.
			string view = Play.Run("click btDetails", "show");
			Assert.Contains("lblHeadline \"DRILL RIG BY CRUDE TOOLS\"", view);
			Assert.Contains("lblBtMain \"Sell\"", view);
			Assert.Contains("btAddAction [button]", view);
			double balance = Play.Game.HQ.AccountBalance;
			Assert.Contains("lblText \"Repair for 180,000 credits?\"", Play.Run("click btAddAction", "show"));
			Assert.Contains("lblRemark \"Note: This unit is being repaired.\"", Play.Run("click bt1", "show"));
			// Once confirmed, the repair shows as the unit's inoperational action and its cost is
			// paid at once.
			Assert.Equal("repair", rig.InoperationalState.Action);
			Assert.Equal(balance - 180000, Play.Game.HQ.AccountBalance);

			Assert.Contains("lblText \"Sell this machine for", Play.Run("click btMainAction", "show"));
			Assert.Contains("lblText \"The machine is sold.\"", Play.Run("click bt1", "show"));
			Assert.Empty(Play.Game.CurrentCompany.units);
			// The sale pays more into the balance than the balance held before the repair.
			Assert.True(Play.Game.HQ.AccountBalance > balance);
			// The wait lets a frame pass before the rig's scene model is checked to be gone.
			Play.Run("wait 0.1");
			Assert.Null(Host.Find("placementParent/drill_rig"));
		}

		[Fact]
		public void OwnUnitsAreSortedByTheClickedHeaderAndAgainTheOtherWay()
		{
			// Producing gives a company with several units; the expected order uses the default
			// string comparer.
			Play.Producing();
			string[] captions = Play.Game.CurrentCompany.units.Select(u => u.Caption).OrderBy(c => c).ToArray();
			Assert.Equal(captions, Rows(Play.Run("click menu_ownunits", "click LabelCaption", "show")));
			// A second click on the same header shows the same rows in reverse.
			Assert.Equal(captions.Reverse(), Rows(Play.Run("click LabelCaption", "show")));
		}

		// The units' captions in the order the list shows its rows.
		static string[] Rows(string show)
		{
			// Multiline lets ^ and $ match each line, the spaces allow the dump's indentation, and
			// the greedy group reads up to the last quote.
			return Regex.Matches(show, "^ *lblCaption \"(.*)\"$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
		}

		[Fact]
		public void ObstacleStandsOnTheGroundWhereItsCollidersAre()
		{
			// Obstacle models whose colliders sit 500 east of their pivot, as far as the ground reaches
			// from the middle: a new field puts its obstacle where the ground under its colliders is free.
			Play.Start();
			// The prefabs are changed before the career starts, so the field's obstacles are made
			// from the moved colliders.
			foreach (string art in new[] { "Obstacles/obstacle_big", "Obstacles/obstacle_small" })
				Resources.Load<GameObject>(art).GetComponent<PlacedBuilding>().colliderParent.AddComponent<BoxCollider>().center = new Vector3(500f, 0f, 0f);
			// Starts career01 at the Texas start position; the waits let the scenes load.
			Play.Run("click btCarreer", "click 02_career01", "click btStart", "wait 2", "click am_texas", "click btStartPos", "wait 5");
			CompanySite.Obstacle o = Play.Game.CurrentCompany.site.obstacles.Single();
			// The obstacle's scene object is named by its type followed by " #01".
			PlacedBuilding model = Host.Find("placementParent/" + o.type + " #01").GetComponent<PlacedBuilding>();
			Vector3 under = model.colliderParent.GetComponent<BoxCollider>().bounds.center;
			// A ray from 15 above the collider's centre, reaching 30 down, must hit the layers
			// placement counts as valid ground.
			Assert.True(Physics.Raycast(new Ray(under + Vector3.up * 15f, Vector3.down), 30f, BuildingPlacement.bp.validTerrain));
		}

		[Fact]
		public void ObstacleIsRemovedForAPrice()
		{
			Play.Career();
			CompanySite site = Play.Game.CurrentCompany.site;
			CompanySite.Obstacle o = site.obstacles.Single();
			// The removal crane's model name depends on whether the obstacle is big.
			string obstacle = o.type + " #01", crane = "placementParent/removeobstacle_" + (o.IsBig ? "big" : "small");
			double balance = Play.Game.HQ.AccountBalance;
			Assert.Contains("lblText \"Remove the obstacle? It takes", Play.Run("click " + obstacle + "/eventTrigger", "show"));
			Play.Run("click bt1");
			// The removal runs as a unit whose inoperational action is "removal", and it is the
			// company's only unit.
			Assert.Equal("removal", Play.Game.CurrentCompany.units.Single().InoperationalState.Action);
			Assert.NotNull(Host.Find(crane));
			Assert.True(Play.Game.HQ.AccountBalance < balance);
			Assert.Contains("already being removed", Play.Run("click " + obstacle + "/eventTrigger", "show"));

			// bt0 closes the "already being removed" notice; four days then end the removal.
			Play.Run("click bt0");
			Play.Days(4);
			Assert.Empty(site.obstacles);
			Assert.Empty(Play.Game.CurrentCompany.units);
			Assert.Null(Host.Find(obstacle));
			Assert.Null(Host.Find(crane));
			Assert.Contains("text \"The obstacle is gone.\"", Play.Show());
		}
	}
}
