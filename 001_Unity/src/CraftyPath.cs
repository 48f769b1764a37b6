using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A path set in the scene as a list of world positions. AnimateCraftyPath runs a CatMullSpline
/// through the nodes, the worker scripts walk them one by one.
/// </summary>
public class CraftyPath : MonoBehaviour {
	/// <summary>
	/// The path's points in world space, in walking order.
	/// </summary>
	public List<Vector3> nodes = new List<Vector3>();
}
