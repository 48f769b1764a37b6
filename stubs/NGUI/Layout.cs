// Stand-in for NGUI (Tasharen Entertainment's UI asset): UIGrid, UITable and UIScrollView. Nothing is
// laid out or scrolled on screen here: the containers keep their children where they are. GetChildList
// gives a grid's children in its sort order; Reposition (at Start, and at the Update after
// repositionNow is set) places nothing and reports through onReposition.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Sorting sorting = Sorting.None;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly;
	public bool hideInactive = true;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	[SerializeField] bool mReposition;
	protected bool mInitDone;

	// Set to have the grid reposition at its next Update.
	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Init() { mInitDone = true; }

	protected virtual void Start()
	{
		if (!mInitDone) Init();
		Reposition();
	}

	protected virtual void Update()
	{
		if (mReposition)
		{
			mReposition = false;
			Reposition();
		}
	}

	// The children (active ones only when hideInactive), in the grid's sort order.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		if (sorting != Sorting.None)
		{
			if (sorting == Sorting.Alphabetic) StableSort(list, SortByName);
			else if (sorting == Sorting.Horizontal) StableSort(list, SortHorizontal);
			else if (sorting == Sorting.Vertical) StableSort(list, SortVertical);
			else if (onCustomSort != null) StableSort(list, onCustomSort);
			else Sort(list);
		}
		return list;
	}

	// Custom sorting without onCustomSort: subclasses order the list here.
	protected virtual void Sort(List<Transform> list) { }

	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		if (!mInitDone) Init();
		mReposition = false;
		if (onReposition != null) onReposition();
	}

	public static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }
	public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
	public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	// Sorted with ties in child order (List.Sort is not stable).
	static void StableSort(List<Transform> list, Comparison<Transform> cmp)
	{
		List<KeyValuePair<int, Transform>> keyed = new List<KeyValuePair<int, Transform>>();
		for (int i = 0; i < list.Count; i++) keyed.Add(new KeyValuePair<int, Transform>(i, list[i]));
		keyed.Sort((x, y) => { int c = cmp(x.Value, y.Value); return c != 0 ? c : x.Key.CompareTo(y.Key); });
		for (int i = 0; i < list.Count; i++) list[i] = keyed[i].Value;
	}
}

public class UITable : UIWidgetContainer
{
	public delegate void OnReposition();

	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	public OnReposition onReposition;

	[SerializeField] bool mReposition;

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

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform c = transform.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		return list;
	}

	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		mReposition = false;
		if (onReposition != null) onReposition();
	}
}

// No content bounds are measured here, so the content always fits and never needs to move.
public class UIScrollView : MonoBehaviour
{
	public bool shouldMoveVertically { get { return false; } }
	public bool shouldMoveHorizontally { get { return false; } }

	public void ResetPosition() { }
	public void UpdatePosition() { }
	public void UpdateScrollbars() { }
	public void UpdateScrollbars(bool recalculateBounds) { }
	public void SetDragAmount(float x, float y, bool updateScrollbars) { }
	public void Scroll(float delta) { }
}
