// Stand-in for NGUI (Tasharen Entertainment's UI asset): UIGrid, UITable and UIScrollView. Nothing is
// laid out or scrolled on screen here: tables and scroll views keep their children as they are. GetChildList
// gives a grid's active children in its sort order; a grid's Reposition (at Start, and at the Update
// after repositionNow is set) puts them in that order among its children, as they would stand on screen.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Sorting { None, Custom }

	public Sorting sorting = Sorting.None;
	public float cellHeight = 200f;
	public bool animateSmoothly;
	public Comparison<Transform> onCustomSort;

	[SerializeField] bool mReposition;

	// Set to have the grid reposition at its next Update.
	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start() { Reposition(); }

	protected virtual void Update()
	{
		if (mReposition)
		{
			mReposition = false;
			Reposition();
		}
	}

	// The active children, in the grid's sort order.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (c.gameObject.activeSelf) list.Add(c);
		}
		if (sorting == Sorting.Custom && onCustomSort != null) StableSort(list, onCustomSort);
		return list;
	}

	public virtual void Reposition()
	{
		mReposition = false;
		foreach (Transform c in GetChildList()) c.SetSiblingIndex(transform.childCount);
	}

	// Sorted with ties in child order (List.Sort is not stable).
	static void StableSort(List<Transform> list, Comparison<Transform> cmp)
	{
		List<KeyValuePair<int, Transform>> keyed = new List<KeyValuePair<int, Transform>>();
		for (int i = 0; i < list.Count; i++) keyed.Add(new KeyValuePair<int, Transform>(i, list[i]));
		keyed.Sort((x, y) => { int c = cmp(x.Value, y.Value); return c != 0 ? c : x.Key.CompareTo(y.Key); });
		for (int i = 0; i < list.Count; i++) list[i] = keyed[i].Value;
	}
}

// Repositioning a table places nothing here.
public class UITable : MonoBehaviour
{
	public Vector2 padding = Vector2.zero;

	public bool repositionNow { set { } }

	public void Reposition() { }
}

// No content bounds are measured here, so the content always fits and never needs to move.
public class UIScrollView : MonoBehaviour
{
	public bool shouldMoveVertically { get { return false; } }

	public void ResetPosition() { }
	public void UpdatePosition() { }
	public void UpdateScrollbars(bool recalculateBounds) { }
	public void SetDragAmount(float x, float y, bool updateScrollbars) { }
	public void Scroll(float delta) { }
}
