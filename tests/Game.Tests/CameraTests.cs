using OilPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The field's extra views: the minimap, the free camera and the vehicle.
	/// </summary>
	public class CameraTests
	{
		[Fact]
		public void MapIconMovesTheCameraFreeCameraAndVehicleReplaceTheUI()
		{
			Play.Career();
			Play.Run("click menu_buyunits", "click unit1/btBuy", "wait 0.1", "click drill_rig/eventTrigger", "click bt0");
			Vector3 rig = Host.Find("placementParent/drill_rig").transform.position;
			Transform cam = SceneManager._i.camControl.transform;
			// W and D pan north and east; a right click probes the ground.
			Vector3 start = cam.position;
			Play.Run("key W", "key D", "wait 1", "key Mouse1", "wait 0.1");
			Assert.True(cam.position.z > start.z + 1f && cam.position.x > start.x + 1f);
			Assert.True(Vector3.Distance(cam.position, rig) > 50f);
			Play.Run("click drill_rig/mapicon", "wait 2");
			Assert.True(Vector3.Distance(cam.position, rig) < 0.5f);

			foreach (string mode in new[] { "Hash FreeCamera", "Plus Vehicle" })
			{
				string key = mode.Split(' ')[0], prefab = mode.Split(' ')[1] + "(Clone)";
				Play.Run("key " + key);
				Assert.NotNull(Host.Find(prefab));
				Assert.Null(Host.Find("UI Root"));
				Assert.Null(Host.Find("menu_viewmap"));
				Assert.Null(Host.Find("BuildingPlacement"));
				Play.Run("key " + key, "wait 0.1");
				Assert.Null(Host.Find(prefab));
				Assert.NotNull(Host.Find("UI Root"));
				Assert.NotNull(Host.Find("menu_viewmap"));
				Assert.NotNull(Host.Find("BuildingPlacement"));
			}

			// The free camera's model carries its flight control: a right click turns on mouse look,
			// which locks and hides the cursor; leaving the free camera gives the cursor back to the UI.
			Resources.Load<GameObject>("FreeCamera").AddComponent<FreeFlightCameraControl>();
			Play.Run("key Hash", "key Mouse1");
			Assert.False(Cursor.visible);
			Play.Run("key Hash", "wait 0.1");
			Assert.True(Cursor.visible);
			Assert.Equal(CursorLockMode.None, Cursor.lockState);
		}
	}
}
