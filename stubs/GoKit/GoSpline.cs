// Stand-in for GoKit's spline solvers (Prime31's tween library): a Catmull-Rom curve through nodes
// whose first and last entries only steer the ends, and the arc-length table that maps a fraction
// of the path's length to a point on it.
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

	public List<Vector3> nodes { get { return _nodes; } }
	public float pathLength { get { return _pathLength; } }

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

	// The point at fraction t of the path's length: the curve parameter is interpolated between the
	// two samples around that length.
	public virtual Vector3 getPointOnPath(float t)
	{
		float target = _pathLength * Mathf.Clamp01(t);
		float prevTime = 0f, prevLength = 0f, nextTime = 1f, nextLength = _pathLength;
		foreach (KeyValuePair<float, float> kv in _segmentTimeForDistance)
		{
			if (kv.Value >= target) { nextTime = kv.Key; nextLength = kv.Value; break; }
			prevTime = kv.Key;
			prevLength = kv.Value;
		}
		float segment = nextLength - prevLength;
		float u = segment > 0f ? (target - prevLength) / segment : 0f;
		return getPoint(prevTime + u * (nextTime - prevTime));
	}
}

public class GoSplineCatmullRomSolver : AbstractGoSplineSolver
{
	// The nodes are used as given (the path is measured by buildPath).
	public GoSplineCatmullRomSolver(List<Vector3> nodes) { _nodes = nodes; }

	// Uniform Catmull-Rom: t spread evenly over the Count-3 sections; section i runs from node i+1 to
	// node i+2, with nodes i and i+3 as the tangent controls.
	public override Vector3 getPoint(float t)
	{
		int sections = _nodes.Count - 3;
		int i = Mathf.Clamp(Mathf.FloorToInt(t * sections), 0, sections - 1);
		float u = t * sections - i;
		Vector3 a = _nodes[i], b = _nodes[i + 1], c = _nodes[i + 2], d = _nodes[i + 3];
		return 0.5f * ((2f * b) + (c - a) * u + (2f * a - 5f * b + 4f * c - d) * (u * u) + (3f * b - a - 3f * c + d) * (u * u * u));
	}
}
