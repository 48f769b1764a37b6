/*
 * Moves an object along a spline built from a path's nodes, with speed ramping up to a cap or down
 * to zero. FixedUpdate changes the speed first and then advances a 0..1 position along the spline
 * by the distance covered. At the end in the travel direction, that position wraps to the other
 * end, and the object faces a point ahead. Update turns the wheels by the angle that matches the
 * distance covered. In DebugMode, OnValidate places the object in the editor.
 */
using UnityEngine;

public class CarAI : MonoBehaviour {

	public Wheels wheels;

	public iTweenPath path;
	public int id;

	public float speed;
	[Range(0.0f, 1.0f)]
	public float percpos;
	private CatMullSpline _solver;
	public float dir = 1.0f;
	public float lookAheadDistance = 4.0f;

	public float maxSpeed = 15.0f;
	public float accel = 3.0f;
	public float decel = 6.0f;

	public float raycastDistance;
	public LayerMask mask;
	public Collider lasthit;
	public bool DebugMode;
	public bool DebugUpdate;
	/// <summary>
	/// An indicator bool to disable updates.
	/// </summary>
	private bool isactive = true;
	private MovementType move;

	public float minpos;
	public float maxpos;
	private float circumfence;
	private float dist, deg;
	private float deltaPos;
	private float lookaheadPerc;

	private Vector3 vecdir;
	private RaycastHit hit;
	public float cdist;

	// Use this for initialization
	void Start () 
	{
		if(path != null)
		{
			_solver = new CatMullSpline(path.nodes, false);
		}
		// Starting at zero makes the car accelerate from rest.
		speed = 0;
		
		if(path != null)
		{
			minpos = 0;
			maxpos = _solver.length;
		}

		// This value is cached here and recomputed each frame only in DebugMode, so inspector
		// edits to the wheel radius are picked up while debugging.
		circumfence = wheels.wheelRadius * 2.0f * Mathf.PI;

		move = MovementType.accel;

		cdist = raycastDistance;
	}
	

	// Update is called once per frame
	void Update () 
	{
		if(isactive == false)
		{
			return;
		}

		if(DebugMode)
		{
			circumfence = wheels.wheelRadius * 2.0f * Mathf.PI;
		}

		dist = speed*Time.deltaTime;
		// Converts distance into wheel degrees, e.g. radius 0.5 gives a circumference of about
		// 3.14, so 0.5 units of travel turns the wheels about 57.3 degrees.
		deg = (dist / circumfence) *360;

		wheels.AddRotation(deg);
	}

	void OnValidate()
	{
		if(DebugMode)
		{

			// The spline is rebuilt when none exists or DebugUpdate is ticked, and DebugUpdate is
			// cleared below, so each tick rebuilds once.
			if(_solver == null || DebugUpdate)
			{
				if(path != null)
				{
					_solver = new CatMullSpline(path.nodes, false);
				}
				else
				{
					return;
				}
			}

			if(_solver != null)
			{
				transform.position = _solver.getPointOnPath(percpos);
				// Converts the look-ahead distance to a fraction of the path, e.g. 4 / 200 = 0.02.
				lookaheadPerc = lookAheadDistance / _solver.length;
				// Faces a point lookAheadDistance further along in the travel direction. The
				// clamp to 0..1 stops it past either end of the path.
				transform.LookAt(_solver.getPointOnPath(Mathf.Clamp01(percpos+((dir)*lookaheadPerc))));
			}

			DebugUpdate = false;
		}
	}


	void FixedUpdate() 
	{	
		ModifySpeed();
		if(_solver != null) ModifyPosition();
	}


	void ModifySpeed()
	{
		if(move == MovementType.accel)
		{
			// Speed rises by accel per second up to maxSpeed, or falls by decel per second but
			// never below zero.
			speed = Mathf.Min(maxSpeed, speed+(Time.fixedDeltaTime*accel));
		}
		else
		{
			speed = Mathf.Max(0.0f, speed-(Time.fixedDeltaTime*decel));
		}
	}

	void ModifyPosition()
	{
		// For example, speed 10, fixedDeltaTime 0.02 and spline length 200 give 0.2 / 200 = 0.001
		// per step.
		deltaPos = (speed*Time.fixedDeltaTime)/_solver.length; //a percentage of the spline route.

		percpos += deltaPos*dir;

		// Wrapping applies only when dir is exactly 1 or -1.
		if(percpos >= 1.0f && dir == 1.0f)
		{
			percpos = 0.0f;
		}
		if(percpos <= 0.0f && dir == -1.0f)
		{
			percpos = 1.0f;
		}


		if(_solver != null)
		{
			transform.position = _solver.getPointOnPath(percpos);
			lookaheadPerc = lookAheadDistance / _solver.length;
			transform.LookAt(_solver.getPointOnPath(Mathf.Clamp01(percpos+((dir)*lookaheadPerc))));
		}
	}

	private enum MovementType
	{
		decel,
		accel,
	}

	[System.Serializable]
	public class Wheels
	{
		public Transform frontNormal;
		public Transform frontReverse;
		public Transform[] addNormal;
		public Transform[] addReverse;
		public float wheelRadius;


		public enum RotationAxis
		{
			xAxis,
			yAxis,
			zAxis,
		}
		public RotationAxis axis = RotationAxis.zAxis;
	
		/// <summary>
		/// Transforms that are not null in the Normal fields turn by delta, and those in the
		/// Reverse fields turn by -delta, about the same chosen axis.
		/// </summary>
		public void AddRotation(float delta)
		{
			//rotate front
			if(frontNormal != null)
			{
				switch(axis)
				{
					case RotationAxis.xAxis:
						frontNormal.Rotate(delta, 0.0f, 0.0f);
						break;
					case RotationAxis.yAxis:
						frontNormal.Rotate(0.0f, delta, 0.0f);
						break;
					case RotationAxis.zAxis:
						frontNormal.Rotate(0.0f, 0.0f, delta);
						break;
				}
			}

			if(frontReverse != null)
			{
				switch(axis)
				{
					case RotationAxis.xAxis:
						frontReverse.Rotate(-delta, 0.0f, 0.0f);
						break;
					case RotationAxis.yAxis:
						frontReverse.Rotate(0.0f, -delta, 0.0f);
						break;
					case RotationAxis.zAxis:
						frontReverse.Rotate(0.0f, 0.0f, -delta);
						break;
				}
			}

			//also the extra tires
			if(addNormal != null && addNormal.Length > 0)
			{
				foreach(var ad in addNormal)
				{
					switch(axis)
					{
						case RotationAxis.xAxis:
							ad.Rotate(delta, 0.0f, 0.0f);
							break;
						case RotationAxis.yAxis:
							ad.Rotate(0.0f, delta, 0.0f);
							break;
						case RotationAxis.zAxis:
							ad.Rotate(0.0f, 0.0f, delta);
							break;
					}
				}
			}

			if(addReverse != null && addReverse.Length > 0)
			{
				foreach(var ad in addReverse)
				{
					switch(axis)
					{
						case RotationAxis.xAxis:
							ad.Rotate(-delta, 0.0f, 0.0f);
							break;
						case RotationAxis.yAxis:
							ad.Rotate(0.0f, -delta, 0.0f);
							break;
						case RotationAxis.zAxis:
							ad.Rotate(0.0f, 0.0f, -delta);
							break;
					}
				}
			}
		}
	}
}
