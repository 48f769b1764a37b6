using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps its object alive over scene loads (the in-game UI stays while the field scenes load)
/// until ClearToDestroy lets all such objects go, before the game scene or the main menu loads
/// anew.
/// </summary>
public class DontDestroy : MonoBehaviour
{
	private static List<GameObject> kept = new List<GameObject>();

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		kept.Add(gameObject);
	}

	public static void ClearToDestroy()
	{
		foreach(GameObject go in kept)
		{
			if(go != null)
				Destroy(go);
		}
		kept.Clear();
	}
}
