// Stand-in for the Unity engine (UnityEngine): GameObject, its components, tags, layer and active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true;
		internal bool m_DontDestroy;
		// A prefab asset (from Resources.Load, or a placeholder once used as a prefab): outside the scene.
		internal bool m_IsAsset;
		// A blank object made by the stand-in: asking it (or a clone of it) for a component adds one.
		internal bool m_Placeholder;
		internal GameObject m_PlaceholderSource;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.Register(this);
			if (components != null) foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		public string tag
		{
			get { return m_Tag; }
			// Any non-empty string is taken as the tag here, where Unity throws for a tag not
			// defined in the project.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					GameObject g = t.m_GameObject;
					if (!g.m_Active) return false;
					if (t.m_Parent == null && g.m_IsAsset) return false;
				}
				return true;
			}
		}
		internal bool InScene { get { return !m_Destroyed && !m_Transform.root.m_GameObject.m_IsAsset; } }

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			Engine.RefreshTree(this);
		}

		// ---- Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (c && type.IsInstanceOfType(c)) return c;
			// A type that is not found gives null only on ordinary objects; on a placeholder or a
			// clone of one it is added and returned, where Unity always gives null.
			return PlaceholderAdd(type);
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components) if (c && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> r = new List<T>();
			foreach (Component c in m_Components) if (c && c is T) r.Add((T)(object)c);
			return r.ToArray();
		}
		public Component[] GetComponents(Type type)
		{
			List<Component> r = new List<Component>();
			foreach (Component c in m_Components) if (c && type.IsInstanceOfType(c)) r.Add(c);
			return r.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (Component c in Engine.Walk(this, includeInactive)) if (c is T) return (T)(object)c;
			return (T)(object)PlaceholderAdd(typeof(T));
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> r = new List<T>();
			foreach (Component c in Engine.Walk(this, includeInactive)) if (c is T) r.Add((T)(object)c);
			Component added = r.Count == 0 ? PlaceholderAdd(typeof(T)) : null;
			if (added != null) r.Add((T)(object)added);
			return r.ToArray();
		}

		// Placeholders (blank prefabs and inspector objects) get the component first asked of them
		// (GetComponent, GetComponentInChildren, or GetComponentsInChildren finding none);
		// a clone of one records it on its source too, so later clones have it.
		Component PlaceholderAdd(Type type)
		{
			if (!(m_Placeholder || m_PlaceholderSource != null) || m_Destroyed) return null;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			if (m_PlaceholderSource && m_PlaceholderSource.GetComponent(type) == null) m_PlaceholderSource.AddComponent(type);
			return AddComponent(type);
		}

		// ---- Messages
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool got = Messages.Send(this, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		// The game broadcasts with DontRequireReceiver only.
		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			foreach (GameObject g in Engine.WalkObjects(this, false)) Messages.Send(g, methodName, null);
		}

		// ---- Find (active scene objects only)
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An undefined tag just finds nothing here, while Unity throws for it.
			foreach (GameObject g in Engine.Objects()) if (g.m_Tag == tag && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject g in Engine.Objects()) if (g.m_Tag == tag && g.activeInHierarchy) r.Add(g);
			return r.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
