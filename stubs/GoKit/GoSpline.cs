// Stand-in for GoKit's spline solvers (Prime31's tween library): the nodes and the arc-length table
// (curve parameter -> length of the path up to it) that buildPath measures from getPoint. The game's
// own solver subclass gives the curve (getPoint) and the point at a fraction of the length
// (getPointOnPath).
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGoSplineSolver
{
	// Curve samples per section between two nodes when the path is measured.
	protected const int SamplesPerSection = 16;

	protected List<Vector3> _nodes;
	// Curve parameter t -> path length from the start up to t, in rising t (t = 0 not included).
	protected Dictionary<float, float> _segmentTimeForDistance;
	protected float _pathLength;

	// The point at curve parameter t in [0, 1].
	public abstract Vector3 getPoint(float t);

	// Measures the path: samples the curve and stores the length run up to each sample.
	public virtual void buildPath()
	{
		int sections = Mathf.Max(1, _nodes.Count - 3);
		int samples = sections * SamplesPerSection;
		_segmentTimeForDistance = new Dictionary<float, float>(samples);
		_pathLength = 0f;
		Vector3 last = getPoint(0f);
		for (int i = 1; i <= samples; i++)
		{
			float t = (float)i / samples;
			Vector3 p = getPoint(t);
			_pathLength += Vector3.Distance(last, p);
			_segmentTimeForDistance[t] = _pathLength;
			last = p;
		}
	}

	// The point at fraction t of the path's length.
	public abstract Vector3 getPointOnPath(float t);
}

public abstract class GoSplineCatmullRomSolver : AbstractGoSplineSolver
{
	// The nodes are used as given (the path is measured by buildPath).
	public GoSplineCatmullRomSolver(List<Vector3> nodes) { _nodes = nodes; }
}
