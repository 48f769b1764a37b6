// Stand-in for the Unity engine (UnityEngine): the engine loop. `Engine` is the stand-in's own control
// surface (no Unity type). The player program and tests: set Application.dataPath and SceneBuilder,
// load a scene with Application.LoadLevel (at once outside a frame), then Frame/RunSeconds;
// LeaveUnset for inspector fields that a scene leaves empty (the fill skips them);
// input through Input.PressKey/SetAxis/TypeText (felt in the next frame); PlayerPrefs.FilePath for
// the prefs file; Reset between tests (keeps SceneBuilder, Application.dataPath and
// PlayerPrefs.FilePath; prefs are read again).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		// Engine time of one frame (Time.deltaTime).
		internal const float FrameTime = 0.05f;

		// Builds a scene's root objects in code when Application.LoadLevel* loads it (name of the scene).
		// While it runs, Awake/OnEnable wait; when it returns, inspector fields are filled, then
		// Awake/OnEnable run for all new objects, and Start before their first Update.
		public static Action<string> SceneBuilder;

		// For the scene builder: these inspector fields of the component stay unset (the scene leaves them
		// empty; the code sets them at run time), see Inspector in Serialization.cs.
		public static void LeaveUnset(Component c, params string[] fields) { c.m_Unset = fields; }

		// Set by Application.Quit (unless OnApplicationQuit cancelled it).
		public static bool QuitRequested { get; internal set; }

		public static void RunSeconds(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / FrameTime - 1e-4f));
			for (int i = 0; i < frames; i++) Frame();
		}

		// Destroys all objects (no messages), clears the engine's statics (and NGUI's and cInput's),
		// time back to 0.
		public static void Reset()
		{
			MarkDestroyed(s_Objects);
			s_Objects.Clear();
			s_Pending.Clear();
			s_Batch = 0;
			s_Destroys.Clear();
			s_Loads.Clear();
			s_InFrame = false;
			QuitRequested = false;
			Coroutine.s_All.Clear();
			AsyncOperation.s_Running.Clear();
			Time.ResetState();
			Input.ResetState();
			Application.ResetState();
			Resources.ResetState();
			PlayerPrefs.ResetState();
			Screen.ResetState();
			QualitySettings.ResetState();
			Cursor.ResetState();
			Random.InitState(0);
			Networking.NetworkManager.ResetState();
			// The other stand-ins' statics: NGUI's and cInput's.
			UICamera.ResetState();
			cInput.ResetState();
		}

		// ---- One frame: Start, FixedUpdate, Update, network messages, coroutines, async loads, LateUpdate,
		// end of frame coroutines, destroys, pending scene loads.
		internal static bool s_InFrame;
		public static void Frame()
		{
			if (s_InFrame) throw new InvalidOperationException("Engine.Frame called inside a frame");
			s_InFrame = true;
			try
			{
				Time.Advance(FrameTime);
				Input.BeginFrame();
				List<MonoBehaviour> all = Behaviours();
				foreach (MonoBehaviour mb in all)
					if (mb && mb.m_Running && !mb.m_Started) { mb.m_Started = true; Messages.Lifecycle(mb, "Start"); }
				while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
				{
					Time.fixedTime += Time.fixedDeltaTime;
					Send(all, "FixedUpdate");
				}
				Send(all, "Update");
				Networking.Network.Tick();
				Coroutine.ResumeAll(false);
				AsyncOperation.TickAll();
				Send(all, "LateUpdate");
				Coroutine.ResumeAll(true);
				ProcessDestroys();
				while (s_Loads.Count > 0)
				{
					string l = s_Loads[0];
					s_Loads.RemoveAt(0);
					LoadScene(l, false);
				}
			}
			finally { s_InFrame = false; }
		}

		static void Send(List<MonoBehaviour> all, string message)
		{
			foreach (MonoBehaviour mb in all)
				if (mb && mb.m_Running && mb.m_Started && Messages.Has(mb.GetType(), message)) Messages.Lifecycle(mb, message);
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> r = new List<MonoBehaviour>();
			foreach (GameObject g in s_Objects.ToArray())
				foreach (Component c in g.m_Components) { MonoBehaviour mb = c as MonoBehaviour; if (mb != null) r.Add(mb); }
			return r;
		}

		// ---- Objects
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static void Register(GameObject go) { s_Objects.Add(go); }

		// Live objects of the loaded scenes (not prefab assets), active or not.
		internal static IEnumerable<GameObject> Objects()
		{
			foreach (GameObject g in s_Objects.ToArray()) if (g.InScene) yield return g;
		}

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			foreach (GameObject g in Objects())
			{
				if (!includeInactive && !g.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) { yield return g; continue; }
				foreach (Component c in g.m_Components.ToArray())
					if (c && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static bool ActiveUpTo(GameObject g)
		{
			for (Transform t = g.m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_Active) return false;
			return true;
		}

		// The objects of a subtree, pre-order; inactive branches skipped unless asked (prefab assets count
		// as active here).
		internal static IEnumerable<GameObject> WalkObjects(GameObject root, bool includeInactive)
		{
			if (!includeInactive && !ActiveUpTo(root)) yield break;
			Stack<Transform> st = new Stack<Transform>();
			st.Push(root.m_Transform);
			while (st.Count > 0)
			{
				Transform t = st.Pop();
				if (!t.m_GameObject || (!includeInactive && !t.m_GameObject.m_Active)) continue;
				yield return t.m_GameObject;
				for (int i = t.m_Children.Count - 1; i >= 0; i--) st.Push(t.m_Children[i]);
			}
		}

		internal static IEnumerable<Component> Walk(GameObject root, bool includeInactive)
		{
			foreach (GameObject g in WalkObjects(root, includeInactive))
				foreach (Component c in g.m_Components.ToArray()) if (c) yield return c;
		}

		// ---- Adding components, construction batches
		static readonly List<Component> s_Pending = new List<Component>();
		static int s_Batch;

		internal static void BeginBatch() { s_Batch++; }

		// At the end of the outermost batch: fill the new components' inspector fields (the components the
		// fill adds wait too), then Awake/OnEnable for all of them in order.
		internal static void EndBatch()
		{
			if (s_Batch > 1) { s_Batch--; return; }
			for (int i = 0; i < s_Pending.Count; i++)
			{
				Component c = s_Pending[i];
				if (c && c.m_WantsFill) { c.m_WantsFill = false; Inspector.Fill(c); }
			}
			Component[] list = s_Pending.ToArray();
			s_Pending.Clear();
			s_Batch = 0;
			foreach (Component c in list) c.m_Pending = false;
			foreach (Component c in list) { MonoBehaviour mb = c as MonoBehaviour; if (mb) Refresh(mb); }
		}

		internal static void AddPending(Component c) { c.m_Pending = true; s_Pending.Add(c); }

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (!go) throw new NullReferenceException("The object of type 'GameObject' has been destroyed.");
			if (type == typeof(Transform)) return go.m_Transform;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + type + " is not a component type that can be added.");
				return null;
			}
			BeginBatch();
			try
			{
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (go.GetComponents(rc.m_Type0).Length == 0) AddComponent(go, rc.m_Type0);
				Component c;
				try { c = (Component)Activator.CreateInstance(type, true); }
				catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
				c.m_GameObject = go;
				go.m_Components.Add(c);
				c.m_WantsFill = true;
				AddPending(c);
				return c;
			}
			finally { EndBatch(); }
		}

		// ---- Lifecycle: brings a behaviour's Awake/OnEnable/OnDisable up to its state.
		internal static void Refresh(MonoBehaviour mb)
		{
			if (!mb || mb.m_Pending) return;
			bool live = mb.m_GameObject.activeInHierarchy;
			if (live && !mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Lifecycle(mb, "Awake");
				if (!mb) return;
				live = mb.m_GameObject.activeInHierarchy;
			}
			bool run = live && mb.m_Enabled;
			if (run && !mb.m_Running) { mb.m_Running = true; Messages.Lifecycle(mb, "OnEnable"); }
			else if (!run && mb.m_Running) { mb.m_Running = false; Messages.Lifecycle(mb, "OnDisable"); }
			if (!live) Coroutine.StopAll(mb);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (GameObject g in WalkObjects(go, true))
				foreach (Component c in g.m_Components.ToArray()) { MonoBehaviour mb = c as MonoBehaviour; if (mb != null) Refresh(mb); }
		}

		// ---- Destroying
		struct Doomed { public Object obj; public float time; }
		static readonly List<Doomed> s_Destroys = new List<Doomed>();

		internal static void QueueDestroy(Object obj, float delay) { s_Destroys.Add(new Doomed { obj = obj, time = Time.time + delay }); }

		static void ProcessDestroys()
		{
			List<Doomed> due = s_Destroys.FindAll(d => d.time <= Time.time + 1e-5f);
			s_Destroys.RemoveAll(d => d.time <= Time.time + 1e-5f);
			foreach (Doomed d in due) Object.DestroyImmediate(d.obj);
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (!go) return;
			List<GameObject> tree = new List<GameObject>(WalkObjects(go, true));
			foreach (GameObject g in tree)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Running) { mb.m_Running = false; Messages.Lifecycle(mb, "OnDisable"); }
				}
			foreach (GameObject g in tree)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Awoken && !mb.m_Destroyed) Messages.Lifecycle(mb, "OnDestroy");
				}
			Transform p = go.m_Transform.m_Parent;
			if (p != null) p.m_Children.Remove(go.m_Transform);
			go.m_Transform.m_Parent = null;
			MarkDestroyed(tree);
			s_Objects.RemoveAll(g => g.m_Destroyed);
		}

		static void MarkDestroyed(List<GameObject> objects)
		{
			foreach (GameObject g in objects)
			{
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components) c.m_Destroyed = true;
			}
		}

		internal static void DestroyComponent(Component c)
		{
			if (!c) return;
			if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_Running) { mb.m_Running = false; Messages.Lifecycle(mb, "OnDisable"); }
				if (mb.m_Awoken) Messages.Lifecycle(mb, "OnDestroy");
				Coroutine.StopAll(mb);
			}
			c.m_Destroyed = true;
			c.m_GameObject.m_Components.Remove(c);
		}

		// ---- Scenes
		static readonly List<string> s_Loads = new List<string>();

		// Inside a frame a load waits for the frame's end (as in Unity); outside it loads at once, after
		// the destroys that the frame's end would have done.
		internal static void RequestLoad(string name)
		{
			if (s_InFrame) s_Loads.Add(name);
			else LoadScene(name, false);
		}

		internal static void LoadScene(string name, bool additive)
		{
			if (!additive)
			{
				ProcessDestroys();
				foreach (GameObject g in Objects())
					if (g.m_Transform.m_Parent == null && !g.m_DontDestroy) DestroyGameObject(g);
				Application.SetLoadedLevel(name);
			}
			BeginBatch();
			try { if (SceneBuilder != null) SceneBuilder(name); }
			finally { EndBatch(); }
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour mb in Behaviours()) if (mb && mb.m_Awoken) Messages.Lifecycle(mb, "OnApplicationQuit");
			if (Application.s_QuitCancelled) { Application.s_QuitCancelled = false; return; }
			PlayerPrefs.Save();
			QuitRequested = true;
		}
	}
}
