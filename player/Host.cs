using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace OilPlayer
{
	/// <summary>
	/// The engine host's part: starts the engine on the game's first scene and runs the player's
	/// commands (click, rclick, key, type, wait, show, quit) as frames of the engine stand-in.
	/// </summary>
	public static class Host
	{
		/// <summary>
		/// The first scene: the intro, which hands over to the main menu.
		/// </summary>
		public const string FirstScene = "intro";

		// The last click: its object, touch id and engine time.
		static GameObject s_LastClicked;
		static int s_LastTouch;
		static float s_LastClickTime;

		/// <summary>
		/// Fresh engine, data folder `dataPath` (the folder holding _gamedata), first scene loaded; `log`
		/// hears the engine's log from the start.
		/// </summary>
		public static void Start(string dataPath, Application.LogCallback log = null)
		{
			Engine.Reset();
			if (log != null) Application.logMessageReceived += log;
			// The game keeps its saves under the user's documents folder (MCP.GetPersonalPath).
			Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
			Application.dataPath = dataPath;
			Engine.SceneBuilder = Scenes.Build;
			Application.LoadLevel(FirstScene);
			Engine.Frame();
		}

		/// <summary>
		/// Runs one command line; returns what it prints (show, or a complaint).
		/// </summary>
		public static string Run(string line)
		{
			line = line.Trim();
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			switch (cmd)
			{
				case "": return "";
				case "click":
				case "rclick":
					GameObject go = Find(arg);
					if (go == null) return "no active object " + arg + "\n";
					UICamera.currentTouchID = cmd == "click" ? -1 : -2;
					go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					// As in NGUI, the same object clicked with the same button again within 0.35 s: a double click.
					if (go == s_LastClicked && UICamera.currentTouchID == s_LastTouch && Time.time < s_LastClickTime + 0.35f)
						go.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
					s_LastClicked = go;
					s_LastTouch = UICamera.currentTouchID;
					s_LastClickTime = Time.time;
					Engine.Frame();
					return "";
				case "key":
					KeyCode key;
					// A pad's axis pushed one way, named as cInput names it ("Joy1 Axis 10+").
					if (arg.StartsWith("Joy") && arg.Contains(" Axis ") && (arg.EndsWith("+") || arg.EndsWith("-")))
					{
						string axis = arg.Substring(0, arg.Length - 1);
						Input.SetAxis(axis, arg.EndsWith("+") ? 1f : -1f);
						Engine.Frame();
						Input.SetAxis(axis, 0f);
						return "";
					}
					if (!Enum.TryParse(arg, true, out key)) return "no key " + arg + "\n";
					Input.PressKey(key);
					Engine.Frame();
					return "";
				case "type":
					Input.TypeText(arg);
					Engine.Frame();
					return "";
				case "wait":
					float s;
					if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s)) return "no time " + arg + "\n";
					Engine.RunSeconds(s);
					return "";
				case "show": return Show();
				case "quit":
					Application.Quit();
					Engine.Frame();
					return "";
			}
			return "unknown command " + cmd + "\n";
		}

		/// <summary>
		/// The active object of that name (or path a/b/c) that takes clicks: its collider, if any, is on.
		/// A name "row[N]" is the Nth active object of that name among its siblings.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			{
				if (!Is(t, name)) continue;
				Collider c = Get<Collider>(t.gameObject);
				if (c == null || c.enabled) return t.gameObject;
			}
			return null;
		}

		static bool Is(Transform t, string path)
		{
			int cut = path.LastIndexOf('/'), nth = 0;
			string name = path.Substring(cut + 1);
			int open = name.LastIndexOf('[');
			if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out nth)) name = name.Substring(0, open);
			if (t == null || t.name != name || (nth > 0 && Position(t) != nth)) return false;
			return cut < 0 || Is(t.parent, path.Substring(0, cut));
		}

		// Its place among the active siblings of its name, from 1.
		static int Position(Transform t)
		{
			int n = 1;
			for (int i = 0; t.parent != null && t.parent.GetChild(i) != t; i++)
				if (t.parent.GetChild(i).name == t.name && t.parent.GetChild(i).gameObject.activeSelf) n++;
			return n;
		}

		/// <summary>
		/// The active UI: each active object with a label, button, toggle, input, switch or bar, under its
		/// ancestors, indented by depth, with its text and state. Hidden panels (alpha 0) are left out.
		/// </summary>
		static string Show()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
				if (t.parent == null) Show(t, 0, sb);
			return sb.ToString();
		}

		static bool Show(Transform t, int depth, StringBuilder sb)
		{
			UIPanel panel = Get<UIPanel>(t.gameObject);
			if (!t.gameObject.activeSelf || (panel != null && panel.alpha == 0f)) return false;
			string what = Describe(t.gameObject);
			StringBuilder below = new StringBuilder();
			bool any = false;
			for (int i = 0; i < t.childCount; i++) any |= Show(t.GetChild(i), depth + 1, below);
			if (what == null && !any) return false;
			sb.Append(' ', depth * 2).Append(t.name).Append(what ?? "").Append('\n').Append(below);
			return true;
		}

		static string Describe(GameObject go)
		{
			string r = "";
			UIMultiSwitch ms = Get<UIMultiSwitch>(go);
			if (ms != null) r += " [switch " + ms.Value + "/" + ms.elements.Length + (ms.IsEnabled ? "" : ", disabled") + "]";
			UIInput inp = Get<UIInput>(go);
			if (inp != null) r += " [input \"" + inp.value + "\"" + (inp.isSelected ? ", focused" : "") + "]";
			UIToggle tg = Get<UIToggle>(go);
			if (tg != null) r += " [toggle " + (tg.value ? "on" : "off") + "]";
			UIButton bt = Get<UIButton>(go);
			if (bt != null) r += bt.isEnabled ? " [button]" : " [button disabled]";
			UIProgressBar bar = Get<UIProgressBar>(go);
			if (bar != null && bar.alpha > 0f) r += " [bar " + bar.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "]";
			UILabel lb = Get<UILabel>(go);
			if (lb != null) r += " \"" + lb.text.Replace("\n", "\\n") + "\"";
			return r.Length > 0 ? r : null;
		}

		static T Get<T>(GameObject go) where T : Component
		{
			T[] all = go.GetComponents<T>();
			return all.Length > 0 ? all[0] : null;
		}
	}
}
