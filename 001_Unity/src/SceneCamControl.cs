/*
 * Moves a camera rig across the ground plane, turns it about the vertical axis and zooms a child
 * camera along its local z axis, easing each motion every frame. Another component writes input
 * into ciControl, and Update turns it into smoothed values in moveSpeed: x and z are planar
 * velocities, and y is the target camera distance. Minimap clicks, subscribed in Start, call
 * MoveToGlobalTarget, which overrides manual motion until the rig comes within 0.2 units of a
 * clamped point. Manual motion is eased back inside one of two box colliders, chosen by whether a
 * controller is active.
 */
using UnityEngine;
public class SceneCamControl : MonoBehaviour {

	[System.Serializable]
	public class Control {
		public float zoomAmount;
		public float moveNorthSouth;
		public float moveEastWest;
		public float rotate;
		/// <summary>
		/// True when either planar axis is non-zero; rotate and zoom do not count.
		/// </summary>
		public bool move { get { return moveNorthSouth != 0 || moveEastWest != 0; } }
	}

	[System.Serializable]
	public class Limit {
		public float min;
		public float max;
	}


	public Control ciControl;
	public Transform cam;
	public BoxCollider moveLimit;
	public BoxCollider controllerMoveLimit;
	/// <summary>
	/// The bounds are read again on every access, so changing the input mode switches the clamp box
	/// on the next use.
	/// </summary>
	Bounds CurrentLimit {
		get { return InputControl.ControllerActive ? controllerMoveLimit.bounds : moveLimit.bounds; }
	}
	public Vector3 maxSpeed;
	public Limit zoomLimits;
	public float moveAccelFactor = 2f;
	public float translateFactor = 8f;
	public float moveDecelFactor = 4f;
	public float zoomAccelFactor = 10f;
	public float rotAccelFactor = 5f;
	public float rotDecelFactor = 3f;
	public float rotationPerSecond = 30f;
	/// <summary>
	/// Holds mixed values: x is the east-west speed, z is the north-south speed, and y is the
	/// target local z of the camera rather than a speed.
	/// </summary>
	public Vector3 moveSpeed;

	public Vector3 moveTarget;

	public bool moveToTargetActive;
	private Transform ct;
	private float crotFactor;
	public Vector3 delta;

	public BuildingPlacement bp;

	void Start() {
		ct = transform;
		moveSpeed = Vector3.zero;
		// Seeds the zoom target with the camera's current distance, so the zoom lerp in Update
		// starts at rest.
		moveSpeed.y = cam.localPosition.z;
		moveTarget = Vector3.zero;
		moveToTargetActive = false;
		if (bp.minimap != null) {
			bp.minimap.EventClickedOnMinimap += MinimapClick;
			bp.minimap.EventMouseMapIconClicked += MinimapIconClick;
		}
	}

	public void MoveToGlobalTarget(Vector3 t) {
		moveToTargetActive = true;
		moveTarget = t;
		// Only x and z are clamped; t.y is kept, so the lerp in Update also moves the rig's height
		// toward it.
		moveTarget.x = Mathf.Clamp(moveTarget.x, CurrentLimit.min.x, CurrentLimit.max.x);
		moveTarget.z = Mathf.Clamp(moveTarget.z, CurrentLimit.min.z, CurrentLimit.max.z);
	}

	void MinimapIconClick(object theSender, System.EventArgs theArgs) {
		KGFMarkerEventArgs myArgs = (KGFMarkerEventArgs)theArgs;
		MoveToGlobalTarget(myArgs.itsMarker.GetTransform().position);
	}

	void MinimapClick(object theSender, System.EventArgs theArgs) {
		KGFClickEventArgs myArgs = (KGFClickEventArgs)theArgs;
		MoveToGlobalTarget( myArgs.itsPosition);
	}

	/// <summary>
	/// Eases ms toward +max while plus is held (plus wins if both are held), toward -max while
	/// minus is held, and otherwise toward zero, snapping to 0 below 0.01. Example: ms 0, max 10,
	/// deltaTime 0.02, accfactor 2 gives a lerp fraction of 0.04, so ms becomes 0.4.
	/// </summary>
	float ModifySpeed(float ms, float max, bool plus, bool minus, float accfactor, float decfactor) {
		if (plus) {
			return Mathf.Lerp(ms, max, Time.deltaTime*accfactor);
		} else if (minus) {
			return Mathf.Lerp(ms, -max, Time.deltaTime*accfactor);
		} else {
			if (Mathf.Abs(ms) < 0.01f) {
				return 0;
			} else {
				if (ms != 0f) {
					return Mathf.Lerp(ms, 0, Time.deltaTime*decfactor);
				} else return ms;
			}
		}
	}
	/// <summary>
	/// Pulls the point back gradually rather than clamping it: each frame it covers 10*deltaTime of
	/// the overshoot, about 17% at 60 fps. Bounds.Contains tests y as well, so a rig height outside
	/// the box also triggers the pull on x and z.
	/// </summary>
	Vector3 ContainPosition(Vector3 newpos) {
		if (CurrentLimit.Contains(newpos) == false) {
			newpos.x = Mathf.Lerp(newpos.x, Mathf.Clamp(newpos.x, CurrentLimit.min.x, CurrentLimit.max.x), Time.deltaTime*10f);
			newpos.z = Mathf.Lerp(newpos.z, Mathf.Clamp(newpos.z, CurrentLimit.min.z, CurrentLimit.max.z), Time.deltaTime*10f);
		}
		return newpos;
	}
	/// <summary>
	/// Applies a one-off offset in rig-local axes (input y maps to forward z) and zeroes only the
	/// planar speeds, because moveSpeed.y holds the zoom target.
	/// </summary>
	public void MoveDirect(Vector2 xdelta) {
		moveSpeed.x = moveSpeed.z = 0f;
		Vector3 newpos = ct.position;

		Vector3 dd = new Vector3(xdelta.x, 0, xdelta.y);

		delta = ct.rotation*dd;

		newpos = ContainPosition(newpos+delta);
		ct.position = newpos;
	}
	
	void Update () {
		// Analog input scales the top speed, so half deflection aims at half of maxSpeed.x; with
		// no input, the value only feeds the decay branch of ModifySpeed, which ignores it.
		float maxx = ciControl.moveEastWest != 0f ? Mathf.Abs(ciControl.moveEastWest)*maxSpeed.x : maxSpeed.x;
		float maxy = ciControl.moveNorthSouth != 0f ? Mathf.Abs(ciControl.moveNorthSouth)*maxSpeed.z : maxSpeed.z;

		moveSpeed.x = ModifySpeed(moveSpeed.x, maxx, ciControl.moveEastWest > 0, ciControl.moveEastWest < 0, moveAccelFactor, moveDecelFactor);
		moveSpeed.z = ModifySpeed(moveSpeed.z, maxy, ciControl.moveNorthSouth > 0, ciControl.moveNorthSouth < 0, moveAccelFactor, moveDecelFactor);

		// While flying to a target, containment is skipped, and moveSpeed still takes input but is
		// not applied until arrival.
		if (moveToTargetActive) {
			ct.position = Vector3.Lerp(ct.position, moveTarget, Time.deltaTime*translateFactor);
			// A squared distance of 0.04 means the rig stops within 0.2 units.
			if ((ct.position - moveTarget).sqrMagnitude < 0.04f) {
				moveToTargetActive = false;
				moveTarget = Vector3.zero;
			}
		} else {
			Vector3 newpos = ct.position;
			// Rotating all of moveSpeed also carries its zoom value in y, so delta.y is zeroed to
			// keep that value from moving the rig vertically.
			delta = (ct.rotation*moveSpeed)*Time.deltaTime;
			delta.y = 0;
			
			newpos = ContainPosition(newpos+delta);
			ct.position = newpos;
		}
		
		if (ciControl.zoomAmount != 0f  && !UICamera.inputHasFocus) {
			float d = ciControl.zoomAmount;
			if (d != 0f) {
				// Steps the zoom target once per frame without deltaTime. Example: zoomAmount 0.1
				// times factor 10 moves it by 1, within zoomLimits.
				moveSpeed.y = Mathf.Clamp(moveSpeed.y + d*zoomAccelFactor, zoomLimits.min, zoomLimits.max);
			}
		}

		if (ciControl.rotate != 0f  && !UICamera.inputHasFocus) {
			// Eases toward the input while held and then decays geometrically; unlike ModifySpeed,
			// it never snaps to zero.
			crotFactor = Mathf.Lerp(crotFactor, ciControl.rotate, Time.deltaTime*rotAccelFactor);
		} else if (crotFactor != 0f) {
			crotFactor = Mathf.Lerp(crotFactor, 0f, Time.deltaTime*rotDecelFactor);
		}
		if (crotFactor != 0f) {
			// Full input of 1 with the default factor turns the rig 30 degrees per second.
			ct.Rotate(Vector3.up, crotFactor*rotationPerSecond*Time.deltaTime);
		}

		if (cam.localPosition.z != moveSpeed.y) {
			// maxSpeed.y serves as the zoom easing rate, and the camera's local x and y are reset
			// to 0.
			float z = Mathf.Lerp(cam.localPosition.z, moveSpeed.y, Time.deltaTime*maxSpeed.y);
			cam.localPosition = Vector3.forward*z;
		}
	}
}
