/*
 * Walks a character around its CraftyPath nodes in a loop. Each frame it measures the signed
 * horizontal angle to the current node and turns toward it. It walks forward through
 * CharacterMotor only while within 60 degrees of the node, and moves to the next node, wrapping to
 * the first, once it is within one unit.
 */
using UnityEngine;

public class WorkerMecanim : MonoBehaviour {

	public CraftyPath pt;
	
	private Animator an;
	private CharacterMotor cm;
	
	public Vector3 currentDestination;
	private int currentWP;
	public bool initialized;
	public float movePerSecond = 5f;
	public float turnPerSecond = 45f;
	// Use this for initialization
	void Start () {
		pt = GetComponent<CraftyPath>();
		an = GetComponent<Animator>();
		cm = GetComponent<CharacterMotor>();
	}
	
	// Update is called once per frame
	void Update () {
		//Hotfix for unstable deserialization during prefab play mode
		if ( pt == null) {
			Start();
		}
		// If the components still cannot be found, the script disables itself so Update stops
		// running.
		if ( pt == null) {
			enabled = false;
			return;
		}
		currentDestination = pt.nodes[currentWP]; 
		float angle = facingToDestination(pt.nodes[currentWP]); 
		
		float sign = Mathf.Sign(angle);
		angle = Mathf.Abs(angle);
		if ( angle > 2f)
		{
			transform.Rotate (Vector3.up , sign * Mathf.Min(turnPerSecond, angle) * Time.deltaTime);
		}
		if ( angle > 60f)
		{
			an.SetFloat("Speed",0);	
			cm.inputMoveDirection = Vector3.zero;
			
		}else{
			an.SetFloat("Speed",1);
			cm.inputMoveDirection = transform.rotation * Vector3.forward;
		}
		checkWaypointReached();
	}

	/// <summary>
	/// Returns a signed yaw in degrees: readings below 180 are negated and the rest become 360
	/// minus the reading, so 30 gives -30 and 330 gives 30.
	/// </summary>
	float facingToDestination(Vector3 dest) {
		Vector3 forward = transform.rotation * Vector3.forward * -1.0f;
		Vector3 targetDir = transform.position  -new Vector3(dest.x * 1.0f , transform.position.y, dest.z * 1.0f);
		Quaternion quat = Quaternion.identity;
		quat.SetFromToRotation(targetDir,forward);
		float eulY = quat.eulerAngles.y;
		if ( eulY < 180f ) {
			return -eulY;
		}
		return 360f -eulY;
	}
	
	void checkWaypointReached() {
		Vector3 waypoint = new Vector3(pt.nodes[currentWP].x,transform.position.y, pt.nodes[currentWP].z);
		Vector3 distanceV3 = transform.position - waypoint;
		// sqrMagnitude under 1 means a horizontal distance under one unit, checked without a
		// square root.
		if ( distanceV3.sqrMagnitude < 1f) {
			currentWP++;
		}
		if ( currentWP >= pt.nodes.Count) {
			currentWP = 0;
		}
	}

}
