// Stand-in for the Unity engine (UnityEngine): what Unity's serialization does for the scripts:
// Instantiate's copy of a GameObject tree, and the inspector fields a scene would have set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	internal static class Serialized
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		internal static readonly Assembly StandIns = typeof(Object).Assembly;

		// The fields Unity serializes: instance fields, public or [SerializeField], not [NonSerialized],
		// not readonly. For the stand-ins' own classes (not the game's scripts) every such field counts,
		// private ones too, as they stand in for the assets' serialized state.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] r;
			if (s_Fields.TryGetValue(type, out r)) return r;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == StandIns) l.Add(f);
				}
			s_Fields[type] = r = l.ToArray();
			return r;
		}

		// A plain class Unity serializes by value: [Serializable], not from the .NET libraries.
		internal static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly && (t.Namespace == null || !t.Namespace.StartsWith("System")) && !t.IsGenericType;
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
	}

	internal sealed class ByReference : IEqualityComparer<object>
	{
		internal static readonly ByReference Instance = new ByReference();
		public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
		public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
	}

	internal static class Cloning
	{
		static readonly object Skip = new object();

		internal static GameObject CloneTree(GameObject src, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			// A placeholder in the scene used as a prefab becomes a prefab asset: out of the scene.
			if (src.m_Placeholder && !src.m_IsAsset && src.InScene)
			{
				src.m_Transform.SetParent(null, false);
				src.m_IsAsset = true;
				Engine.RefreshTree(src);
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Engine.BeginBatch();
			try
			{
				GameObject root = CopyObjects(src, null, map);
				root.name = src.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
				{
					Component from = kv.Key as Component;
					if (from == null || from is Transform) continue;
					Component to = (Component)kv.Value;
					if (from is Behaviour) ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
					Dictionary<object, object> memo = new Dictionary<object, object>(ByReference.Instance);
					foreach (FieldInfo f in Serialized.Fields(from.GetType()))
					{
						object v = Copy(f.GetValue(from), map, memo, from.GetType().Assembly == Serialized.StandIns);
						if (v != Skip) f.SetValue(to, v);
					}
				}
				Transform rt = root.m_Transform;
				if (position.HasValue) { rt.localPosition = position.Value; rt.localRotation = rotation.Value; }
				if (parent != null) rt.SetParent(parent, worldSpace);
				return root;
			}
			finally { Engine.EndBatch(); }
		}

		static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name);
			map[src] = g;
			g.tag = src.tag;
			g.layer = src.layer;
			g.m_Active = src.m_Active;
			g.m_PlaceholderSource = src.m_Placeholder ? src : src.m_PlaceholderSource;
			Transform t = g.m_Transform, st = src.m_Transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || !c) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = g;
				g.m_Components.Add(n);
				Engine.AddPending(n);
				map[c] = n;
			}
			foreach (Transform ch in st.m_Children) CopyObjects(ch.m_GameObject, t, map);
			return g;
		}

		// Unity's copy of a serialized value: references into the cloned tree point into the clone,
		// arrays, lists and [Serializable] classes are copied; what Unity doesn't serialize is skipped.
		static object Copy(object v, Dictionary<Object, Object> map, Dictionary<object, object> memo, bool standIn)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			object done;
			if (memo.TryGetValue(v, out done)) return done;
			Array a = v as Array;
			if (a != null)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				memo[v] = n;
				for (int i = 0; i < a.Length; i++) { object e = Copy(a.GetValue(i), map, memo, standIn); n.SetValue(e == Skip ? null : e, i); }
				return n;
			}
			if (Serialized.IsList(t))
			{
				IList n = (IList)Activator.CreateInstance(t);
				memo[v] = n;
				foreach (object e in (IList)v) { object c = Copy(e, map, memo, standIn); n.Add(c == Skip ? null : c); }
				return n;
			}
			Delegate d = v as Delegate;
			if (d != null)
			{
				if (!standIn) return Skip;
				Delegate r = null;
				foreach (Delegate one in d.GetInvocationList())
				{
					Object target = one.Target as Object, m;
					if (target != null && map.TryGetValue(target, out m)) r = Delegate.Combine(r, Delegate.CreateDelegate(t, m, one.Method));
					else r = Delegate.Combine(r, one);
				}
				return r;
			}
			if (Serialized.IsPlainSerializable(t))
			{
				object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
				memo[v] = n;
				foreach (FieldInfo f in Serialized.Fields(t))
				{
					object c = Copy(f.GetValue(v), map, memo, standIn);
					if (c != Skip) f.SetValue(n, c);
				}
				return n;
			}
			return Skip;
		}
	}

	// Inspector references a loaded scene would have set, filled when a component is added (for a
	// scene's objects: after the scene builder returns; clones are copied, not filled). Rule, for each
	// serialized field (public or [SerializeField], not [NonSerialized], not static; [HideInInspector]
	// counts) declared in a game script (not in a stand-in) whose value is null, unless the scene
	// builder left it unset (Engine.LeaveUnset: the scene leaves it empty, the code sets it at run time):
	//  - string: ""; array: empty; List<T>: empty; [Serializable] plain class: a new instance;
	//    [Serializable] struct: the value it has; their fields filled alike, two levels deep.
	//  - Component type T: none for a field typed exactly Component, Behaviour or MonoBehaviour (any
	//    component would do, the scene's own choice is unknown) or for a NetworkBehaviour (spawned by
	//    the network, never a scene child). Else a shared instance if the loaded objects hold one:
	//    when T or a base of T is named ...Window, ...Control, ...Controller or ...Manager, the first
	//    such component (active or not); else, when T is a game type, the only component of exactly
	//    that type, if there is just one. Otherwise a child GameObject named after the field, with a
	//    T (its own fields filled alike, at most 4 levels, never a type already on that chain). A
	//    component is never given itself; objects this fill makes are not candidates for sharing.
	//  - GameObject: a child GameObject named after the field (used as a prefab by Instantiate, it
	//    leaves the scene and becomes a prefab asset).
	//  - other engine objects (Texture2D, Material, AudioClip ...): a blank one.
	// A component with a GameObject field named `win` or `window` is a window: the objects made for
	// its other fields are children of that window object (as a window's widgets are in a scene), so
	// hiding the window hides them.
	// Objects this fill makes are placeholders: asking one (or a clone of it) for a component it lacks
	// adds that component (to the clone's placeholder too, so later clones have it).
	internal static class Inspector
	{
		const int MaxDepth = 4;
		static readonly string[] SharedSuffixes = { "Window", "Control", "Controller", "Manager" };

		internal static void Fill(Component c)
		{
			int depth = 0;
			for (Component o = c.m_FillOwner; o != null; o = o.m_FillOwner) depth++;
			Transform under = c.transform;
			FieldInfo[] fields = Serialized.Fields(c.GetType());
			foreach (FieldInfo f in fields)
				if (f.FieldType == typeof(GameObject) && (f.Name == "win" || f.Name == "window") && f.DeclaringType.Assembly != Serialized.StandIns)
				{
					FillField(c, f, c, under, depth);
					GameObject w = f.GetValue(c) as GameObject;
					if (w) under = w.transform;
				}
			foreach (FieldInfo f in fields)
				if (f.DeclaringType.Assembly != Serialized.StandIns) FillField(c, f, c, under, depth);
		}

		static void FillField(object target, FieldInfo f, Component owner, Transform under, int depth)
		{
			if (owner.m_Unset != null && ReferenceEquals(target, owner) && Array.IndexOf(owner.m_Unset, f.Name) >= 0) return;
			object v = f.GetValue(target);
			if (IsPlainStruct(f.FieldType)) { f.SetValue(target, FillPlain(v, owner, under, depth, 0)); return; }
			if (v is Object ? (bool)(Object)v : v != null) return;
			object n = Make(f.FieldType, f.Name, owner, under, depth, 0);
			if (n != null) f.SetValue(target, n);
		}

		static bool IsPlainStruct(Type t)
		{
			return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.IsSerializable && t.Assembly != Serialized.StandIns
				&& t.Assembly != typeof(object).Assembly && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object FillPlain(object p, Component owner, Transform under, int depth, int plainDepth)
		{
			if (plainDepth >= 2) return p;
			foreach (FieldInfo f in Serialized.Fields(p.GetType()))
			{
				object v = f.GetValue(p);
				if (IsPlainStruct(f.FieldType)) { f.SetValue(p, FillPlain(v, owner, under, depth, plainDepth + 1)); continue; }
				if (v is Object ? (bool)(Object)v : v != null) continue;
				object n = Make(f.FieldType, f.Name, owner, under, depth, plainDepth + 1);
				if (n != null) f.SetValue(p, n);
			}
			return p;
		}

		static object Make(Type t, string fieldName, Component owner, Transform under, int depth, int plainDepth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (Serialized.IsList(t)) return Activator.CreateInstance(t);
			if (t == typeof(GameObject)) return depth < MaxDepth ? Child(under, fieldName).gameObject : null;
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || typeof(Networking.NetworkBehaviour).IsAssignableFrom(t)) return null;
				Component shared = Shared(t, owner);
				if (shared != null) return shared;
				if (depth >= MaxDepth) return null;
				if (t == typeof(Transform)) return Child(under, fieldName).transform;
				if (t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null) return null;
				for (Component o = owner; o != null; o = o.m_FillOwner) if (o.GetType() == t) return null;
				GameObject g = Child(under, fieldName);
				Component n = g.AddComponent(t);
				if (n != null) n.m_FillOwner = owner;
				return n;
			}
			if (typeof(Object).IsAssignableFrom(t)) return Resources.Blank(t, fieldName);
			if (Serialized.IsPlainSerializable(t) && plainDepth < 2 && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return FillPlain(Activator.CreateInstance(t, true), owner, under, depth, plainDepth);
			return null;
		}

		static GameObject Child(Transform parent, string name)
		{
			GameObject g = new GameObject(name);
			g.m_Placeholder = true;
			g.layer = parent.gameObject.layer;
			g.m_Transform.SetParent(parent, false);
			return g;
		}

		static bool IsPlaceholderTree(GameObject g)
		{
			for (Transform t = g.m_Transform; t != null; t = t.m_Parent) if (t.m_GameObject.m_Placeholder) return true;
			return false;
		}

		static Component Shared(Type t, Component owner)
		{
			bool named = false;
			for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Component); b = b.BaseType)
				foreach (string s in SharedSuffixes) if (b.Name.EndsWith(s)) named = true;
			bool game = t.Assembly != Serialized.StandIns;
			if (!named && !game) return null;
			Component found = null;
			int count = 0;
			foreach (Object o in Engine.FindAll(t, true))
			{
				Component c = (Component)o;
				if (c == owner || IsPlaceholderTree(c.gameObject)) continue;
				if (named) return c;
				if (c.GetType() != t) continue;
				found = c;
				count++;
			}
			return count == 1 ? found : null;
		}
	}
}
