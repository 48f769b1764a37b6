// Stand-in for the Unity engine (UnityEngine): messages (Awake, Update, SendMessage, ...) called by
// name through reflection, public or private, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// The methods of that name, the most derived declaration first.
		static MethodInfo[] Find(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Cache.TryGetValue(type, out byName)) s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] r;
			if (byName.TryGetValue(name, out r)) return r;
			List<MethodInfo> l = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) l.Add(m);
			byName[name] = r = l.ToArray();
			return r;
		}

		internal static bool Has(Type type, string name)
		{
			foreach (MethodInfo m in Find(type, name)) if (m.GetParameters().Length == 0) return true;
			return false;
		}

		static MethodInfo Pick(Type type, string name, object value, out bool withArg)
		{
			MethodInfo none = null;
			withArg = false;
			foreach (MethodInfo m in Find(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; continue; }
				Type pt = ps[0].ParameterType;
				if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) { withArg = true; return m; }
			}
			return none;
		}

		static object Invoke(Component c, MethodInfo m, object[] args)
		{
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, c); }
			return null;
		}

		// A message to every MonoBehaviour of the object; true if one had the method.
		internal static bool Send(GameObject go, string name, object value)
		{
			bool got = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || !c) continue;
				bool withArg;
				MethodInfo m = Pick(c.GetType(), name, value, out withArg);
				if (m == null) continue;
				got = true;
				object r = Invoke(c, m, withArg ? new object[] { value } : null);
				if (r is IEnumerator && ((MonoBehaviour)c).gameObject.activeInHierarchy) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
			}
			return got;
		}

		// A lifecycle message (Awake, Start, Update, ...); an IEnumerator Start runs as a coroutine.
		internal static void Lifecycle(MonoBehaviour mb, string name)
		{
			foreach (MethodInfo m in Find(mb.GetType(), name))
			{
				if (m.GetParameters().Length != 0) continue;
				object r = Invoke(mb, m, null);
				if (r is IEnumerator && mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine((IEnumerator)r);
				return;
			}
		}
	}
}
