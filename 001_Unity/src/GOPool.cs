using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A pool of GameObjects cloned from one prefab under this object. An active element is in use, an
/// inactive one is free; freed elements are kept and handed out again instead of new clones.
/// </summary>
public class GOPool : MonoBehaviour {
	/// <summary>
	/// The object every element is cloned from.
	/// </summary>
	public GameObject prefab;

	private List<GameObject> elements = new List<GameObject>();

	/// <summary>
	/// Returns a free element, active; a new clone when none is free.
	/// </summary>
	public GameObject GetSingleElement() {
		GameObject go = null;
		for (int i = 0; i < elements.Count && go == null; i++) {
			// Elements destroyed together with their scene leave the list.
			if (elements[i] == null) {
				elements.RemoveAt(i--);
			} else if (!elements[i].activeSelf) {
				go = elements[i];
			}
		}
		if (go == null) {
			go = NGUITools.AddChild(gameObject, prefab);
			go.name = prefab.name + " " + elements.Count;
			elements.Add(go);
		}
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Returns n free elements, all active.
	/// </summary>
	public GameObject[] GetElements(int n) {
		GameObject[] ret = new GameObject[n];
		for (int i = 0; i < n; i++) {
			ret[i] = GetSingleElement();
		}
		return ret;
	}

	/// <summary>
	/// Frees every element.
	/// </summary>
	public void DeactivateAll() {
		foreach (GameObject go in elements) {
			if (go != null) {
				go.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Frees one element taken from this pool.
	/// </summary>
	public void DeactivateSingleElement(GameObject g) {
		g.SetActive(false);
	}
}
