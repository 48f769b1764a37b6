// Stand-in for the Unity engine's networking (UnityEngine.Networking, UNET): SyncList<T> and
// SyncListStruct<T>, lists that keep their items. AddInternal, SerializeItem, DeserializeItem, GetItem
// and Count are public: the generated network code calls them from outside (the weaver widened them).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public abstract class SyncList<T> : IEnumerable<T>
	{
		public enum Operation { OP_ADD, OP_CLEAR, OP_SET }
		public delegate void SyncListChanged(Operation op, int itemIndex);

		readonly List<T> m_Objects = new List<T>();
		public SyncListChanged Callback;

		public abstract void SerializeItem(NetworkWriter writer, T item);
		public abstract T DeserializeItem(NetworkReader reader);

		public int Count { get { return m_Objects.Count; } }
		public T GetItem(int i) { return m_Objects[i]; }
		public void AddInternal(T item) { m_Objects.Add(item); }

		public T this[int i]
		{
			get { return m_Objects[i]; }
			set
			{
				bool changed = !EqualityComparer<T>.Default.Equals(m_Objects[i], value);
				m_Objects[i] = value;
				if (changed) Changed(Operation.OP_SET, i);
			}
		}
		public void Add(T item) { m_Objects.Add(item); Changed(Operation.OP_ADD, m_Objects.Count - 1); }
		public void Clear() { m_Objects.Clear(); Changed(Operation.OP_CLEAR, 0); }
		public IEnumerator<T> GetEnumerator() { return m_Objects.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return m_Objects.GetEnumerator(); }

		void Changed(Operation op, int index)
		{
			SyncListChanged cb = Callback;
			if (cb != null) cb(op, index);
		}
	}

	public abstract class SyncListStruct<T> : SyncList<T> where T : struct { }
}
