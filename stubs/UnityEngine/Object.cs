// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object, with Unity's
// null semantics (a destroyed object == null), Instantiate, Destroy and the Find functions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal bool m_Destroyed;
		int m_Id = ++s_NextId;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o)
		{
			if (o == null) return !this;
			// A destroyed Object passed to a different destroyed Object's Equals gives false here,
			// while Unity compares both as null and gives true.
			return ReferenceEquals(this, o);
		}
		public override int GetHashCode() { return m_Id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- Instantiate
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, null, false, position, rotation);
		}
		public static T Instantiate<T>(T original, Transform parent, bool worldSpace) where T : Object
		{
			return (T)Clone(original, parent, worldSpace, null, null);
		}

		static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcGo == null && srcComp != null) srcGo = srcComp.gameObject;
			if (srcGo == null)
			{
				// An Object that is neither a GameObject nor a Component is copied by
				// MemberwiseClone, so arrays and other referenced fields stay shared with the
				// original, unlike Unity, which copies serialized fields deeply.
				Object copy = (Object)original.MemberwiseCloneObject();
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			GameObject clone = Cloning.CloneTree(srcGo, parent, worldSpace, position, rotation);
			if (srcComp == null) return clone;
			int index = srcGo.m_Components.IndexOf(srcComp);
			return clone.m_Components[index];
		}
		internal virtual object MemberwiseCloneObject()
		{
			Object o = (Object)MemberwiseClone();
			o.m_Id = ++s_NextId;
			o.m_Destroyed = false;
			return o;
		}

		// ---- Destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!obj) return;
			if (obj is GameObject || obj is Component) Engine.QueueDestroy(obj, t);
			else obj.m_Destroyed = true;
		}
		public static void DestroyImmediate(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null) Engine.DestroyGameObject(go);
			else if (c != null) Engine.DestroyComponent(c);
			else obj.m_Destroyed = true;
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			go.transform.root.gameObject.m_DontDestroy = true;
		}

		// ---- Find: active objects of the loaded scenes only (as Unity)
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object o in Engine.FindAll(typeof(T), false)) return (T)o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> r = new List<T>();
			foreach (Object o in Engine.FindAll(typeof(T), false)) r.Add((T)o);
			return r.ToArray();
		}
	}

}
