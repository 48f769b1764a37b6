// Stand-in for iTween's path component (the Visual Path Editor add-on): a named list of nodes; an
// enabled path is registered under its name in `paths`.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	void OnEnable()
	{
		if (!string.IsNullOrEmpty(pathName)) paths[pathName.ToLower()] = this;
	}

	void OnDisable()
	{
		iTweenPath p;
		if (!string.IsNullOrEmpty(pathName) && paths.TryGetValue(pathName.ToLower(), out p) && p == this) paths.Remove(pathName.ToLower());
	}
}
