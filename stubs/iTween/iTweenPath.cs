// Stand-in for iTween's path component (the Visual Path Editor add-on): a list of nodes. No path is
// named here, so `paths`, the enabled paths by name, stays empty.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

	public List<Vector3> nodes = new List<Vector3>();
}
