using UnityEngine;

[RequireComponent(typeof(CraftyPath))]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(Animator))]

public class WorkerMecanimLocomotion : MonoBehaviour {

	public CraftyPath pt;
	private Animator anim;
	
	private AnimatorStateInfo currentBaseState; // a reference to the current state of the animator, used for base layer
	
	public Vector3 currentDestination;
	private int currentWP;
	public bool initialized;
	
	public bool idleActive = true;
	public float I_Counter = 1f;
	public int I_Switcher = 1;
	public float animSpeed = 1.0f; // a public setting for overall animator animation speed2
	public float lookSmoother = 3f; // a smoothing setting for camera motion

	public float waypointSwitchDistance = 1f; //how far are we still away from the waypoint when we switch.
	
	public float waypointStopAngle = 60f; //Angle the debug was stopping
	public float waypointStraightTolerance = 2f; //Angle where debug straightens up
	
	// INTERNALS
	//compute a hash value for references to the named states and transitions
	
	static int idleState = Animator.StringToHash("Idle.idle"); 
	// Use this for initialization
	
	void Start () {
		pt = GetComponent<CraftyPath>();
		anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		if ( pt == null) {
			Start();
		}
		currentDestination = pt.nodes[currentWP]; 
		float angle = facingToDestination(pt.nodes[currentWP]); 
		
		float sign = Mathf.Sign(angle);
		angle = Mathf.Abs(angle);
		
		// Direction grows linearly with the angle and saturates at waypointStopAngle. Example: 30
		// degrees with a 60-degree stop gives 0.5 times sign.
		if ( angle > waypointStraightTolerance) {
			//Steeper the turn the more he turn
			anim.SetFloat("Direction",Mathf.Lerp(0.0f,sign,Mathf.Clamp01(angle/waypointStopAngle)));
		}
		//If NAVMeshAgent, we can just use path.remainingdistance or path.pathPending and compare against tolerance
		if ( angle > waypointStopAngle) { 
			//He needs to stop if he's too much off target
			anim.SetFloat("Speed",0);	
		}else{
			anim.SetFloat("Speed",1);
		}
		
		//Advance to the next waypoint
		checkWaypointReached();
		
		// I_Counter measures time spent in Idle.idle and resets whenever another state plays, so
		// the idle transitions only see continuous idle time.
		if (idleActive)
		{
			//sets the counter of idle animations to this script's I_Counter, which counts amount of time in idle
		    anim.SetFloat("IdleCounter", I_Counter);
			anim.speed = animSpeed;
			currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
			I_Counter += Time.deltaTime;
			if (idleActive && currentBaseState.fullPathHash != idleState)
			{
				//resets I_Counter and sets Idle Counter per AI Script Setting          
			   I_Counter = 0;
			   anim.SetFloat("IdleCounter", I_Counter);
			}
			// Every 5 seconds of idle, IdleSwitcher flips between 1 and 2 and the counter
			// restarts, letting the state machine alternate idle clips.
			if (currentBaseState.fullPathHash == idleState)
			{
				//counts back and forth animations in increments of 5 seconds, to pick a random animation as done in 
				//Animator State Machine transitions
				if (I_Switcher == 1 & I_Counter > 5f)
				{
			       I_Counter = 0;
				   anim.SetFloat("IdleCounter", I_Counter);
			       I_Switcher = 2;
				   anim.SetInteger("IdleSwitcher", I_Switcher);
				}
				else if (I_Switcher == 2 & I_Counter > 5f)
				{
					I_Counter = 0;
				    anim.SetFloat("IdleCounter", I_Counter);
			        I_Switcher = 1;
				    anim.SetInteger("IdleSwitcher", I_Switcher);
				}
			}
		}
	}
	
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

	float CheckWaypointDistance(){		
		Vector3 waypoint = new Vector3(pt.nodes[currentWP].x,transform.position.y, pt.nodes[currentWP].z);
		Vector3 distanceV3 = transform.position - waypoint;
		return distanceV3.magnitude;
	}
	
	/// <summary>
	/// Wraps to node 0 after the last node, so the walk loops.
	/// </summary>
	void checkWaypointReached() {
		if ( CheckWaypointDistance() < waypointSwitchDistance) {
			currentWP++;
		}
		if ( currentWP >= pt.nodes.Count) {
			currentWP = 0;
		}
	}
}
