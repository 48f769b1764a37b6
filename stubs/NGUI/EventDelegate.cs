// Stand-in for NGUI (Tasharen Entertainment's UI asset): EventDelegate, the callback lists that
// widgets run on click, change, submit and tween end; and BetterList<T>, NGUI's list with an open
// buffer.
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	// The handler; a clone of a widget gets it pointing at the clone's components (Instantiate copies it).
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public bool Execute()
	{
		if (mCallback == null) return false;
		UnityEngine.Object target = mCallback.Target as UnityEngine.Object;
		// A handler whose object was destroyed is skipped, as Unity's null objects are.
		if (!ReferenceEquals(target, null) && !target) return false;
		mCallback();
		return true;
	}

	// Runs every handler of the list in order; a handler added or removed meanwhile counts from the next run.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || !list.Contains(del)) continue;
			try { del.Execute(); }
			catch (Exception e) { UnityEngine.Debug.LogException(e); }
		}
	}

	// Adds the callback unless the list has it already; returns its entry.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.mCallback == callback) return d;
		EventDelegate e = new EventDelegate(callback);
		list.Add(e);
		return e;
	}

	// Replaces the list's handlers by this one.
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		EventDelegate e = new EventDelegate(callback);
		list.Add(e);
		return e;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++)
			if (list[i] != null && list[i].mCallback == callback) { list.RemoveAt(i); return true; }
		return false;
	}
}

// A list whose backing array is public: `buffer` holds `size` items, the rest are default.
public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer = new T[0];
	public int size;

	public void Add(T item)
	{
		if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, buffer.Length * 2));
		buffer[size++] = item;
	}

	public bool Remove(T item)
	{
		int i = Array.IndexOf(buffer, item, 0, size);
		if (i < 0) return false;
		size--;
		Array.Copy(buffer, i + 1, buffer, i, size - i);
		buffer[size] = default(T);
		return true;
	}

	public void Clear() { Array.Clear(buffer, 0, buffer.Length); size = 0; }

	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
