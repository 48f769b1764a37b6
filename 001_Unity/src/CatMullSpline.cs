using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Catmull-Rom path over a node list whose first and last entries act only as tangent controls, so
/// the curve runs from the second node to the second-to-last.
/// </summary>
public class CatMullSpline : GoSplineCatmullRomSolver {

	protected Vector3[] nodeslist;
	
	public CatMullSpline(List<Vector3> nodes, bool addNodes = true):base(null)
	{
		_nodes = new List<Vector3>(nodes.Count);
		_nodes.AddRange(nodes);
		// add control points
		if (_nodes[0] != _nodes[1] && addNodes)
		{	//Add an extra node.
			_nodes.Insert(0, _nodes[0]);
			//Use the last real node as end node
			_nodes.Add(_nodes[_nodes.Count-1]);
			
		}
		
		// Array copy used by getPoint so each sample indexes without going through the list.
		nodeslist = _nodes.ToArray();
		
		// now build the path
		buildPath();
	}
	
	public float length {
		get{ return _pathLength; }
	}
	
	float[] timings;
	float[] lengths;
	/// <summary>
	/// Flattens the time-to-distance table into parallel arrays once, so getPointOnPath can scan
	/// them without enumerating the dictionary on every call.
	/// </summary>
	void initSegmentOpt() {
		timings = new float[_segmentTimeForDistance.Count];
		lengths = new float[_segmentTimeForDistance.Count];
		// Reuses the shared field i, which getPointOnPath also uses as its loop counter.
		i = 0;
		foreach ( KeyValuePair<float, float> kv in _segmentTimeForDistance ) {
			timings[i] = kv.Key;
			lengths[i] = kv.Value;
			i++;
		}
	}
	
	public void DumpSegmentTimes() {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendLine("Nodes:");
		foreach ( Vector3 node in _nodes) {
			sb.AppendLine(node.ToString());
		}
		sb.AppendLine("Timings");
		foreach ( KeyValuePair<float, float> kv in _segmentTimeForDistance ) {
			sb.AppendFormat("[{0}]: {1}\n", kv.Key, kv.Value );
		}
		Debug.Log (sb.ToString());
	}

	//Replace the getPoint
	Vector3 a, b, c, d;
	int numSections, currentNode;
	float u;
	
	/// <summary>
	/// Uniform-parameter sample with t in [0,1] spread evenly over nodes.Count-3 sections. Example:
	/// 7 nodes give 4 sections, so t=0.6 is section 2 with u=0.4.
	/// </summary>
	public override Vector3 getPoint(float t)
	{
		
		numSections = _nodes.Count - 3;
		// Clamping to the last section keeps t=1 on section numSections-1 with u=1 instead of
		// reading past the array.
		currentNode = Mathf.Min(Mathf.FloorToInt(t * (float)numSections), numSections - 1);
		u = t * (float)numSections - (float)currentNode;
		
		a = nodeslist[currentNode];
		b = nodeslist[currentNode + 1];
		c = nodeslist[currentNode + 2];
		d = nodeslist[currentNode + 3];
		
		return 0.5f *((-a + 3f*b - 3f*c + d)* (u*u*u)
		              + (2f*a - 5f*b + 4f*c - d) * (u*u)
		              + (-a + c) * u
		              + 2f * b);
	}
	
	/**
	 * Gets the point on the path at a percentage specified. t = [0,1]. 0.5 would be half way across the path.
	 */
	float targetDistance,previousNodeTime, previousNodeLength, nextNodeTime, nextNodeLength,segmentTime,segmentLength,distanceIntoSegment;
	int i;
	
	/// <summary>
	/// Arc-length sample: t is a fraction of path length, mapped back to a curve parameter by
	/// interpolating between the neighbouring table entries.
	/// </summary>
	public override Vector3 getPointOnPath(float t)
	{
		if ( timings == null ) {
			initSegmentOpt();
		}
		
		// translate t into a distance along the path
		targetDistance = _pathLength*t;
		previousNodeTime = 0.0f; previousNodeLength = 0.0f;
		nextNodeTime = 0.0f; nextNodeLength = 0.0f;
		
		for (i = 0; i < lengths.Length; ++i )
		{
			if (lengths[i] >= targetDistance)
			{
				// set our new control points
				nextNodeTime = timings[i];
				nextNodeLength = lengths[i];
				
				// A previous time of 0 is the path start, whose length stays 0, so only later
				// entries are looked up.
				if (previousNodeTime > 0)
					previousNodeLength = _segmentTimeForDistance[previousNodeTime];
				
				break;
			}
			else
			{
				previousNodeTime = timings[i];
			}
		}
		
		segmentTime = (nextNodeTime - previousNodeTime);
		segmentLength = (nextNodeLength - previousNodeLength);
		
		distanceIntoSegment = targetDistance - previousNodeLength;
		
		// modify our t passed in for the subsegment
		t = previousNodeTime + (distanceIntoSegment/segmentLength) * segmentTime;
		
		return getPoint(t);
	}


}
