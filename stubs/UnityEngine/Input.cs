// Stand-in for the Unity engine (UnityEngine): Input, reporting what the player's commands press.
// Stand-in-only API (no Unity members): PressKey, HoldKey, PressMouseButton, SetMousePosition, Scroll,
// SetAxis, TypeText. A press lasts the next frame: GetKeyDown/GetKey are true in it,
// GetKeyUp the frame after.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>(), s_Holds = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Vector3 s_Mouse, s_PrevMouse, s_MouseDelta;
		static float s_QueuedScroll, s_Scroll;
		static string s_QueuedText = "", s_Text = "";

		// ---- Stand-in-only: what the player presses
		public static void PressKey(KeyCode key) { s_Queued.Add(key); }
		public static void HoldKey(KeyCode key, bool held) { if (held) s_Holds.Add(key); else s_Holds.Remove(key); }
		public static void PressMouseButton(int button) { s_Queued.Add(KeyCode.Mouse0 + button); }
		public static void SetMousePosition(Vector3 position) { s_Mouse = position; }
		public static void Scroll(float delta) { s_QueuedScroll += delta; }
		public static void SetAxis(string axisName, float value) { if (value == 0f) s_Axes.Remove(axisName); else s_Axes[axisName] = value; }
		public static void TypeText(string text) { s_QueuedText += text; }

		internal static void BeginFrame()
		{
			HashSet<KeyCode> held = new HashSet<KeyCode>(s_Holds);
			held.UnionWith(s_Queued);
			s_Down = new HashSet<KeyCode>(held);
			s_Down.ExceptWith(s_Held);
			s_Down.UnionWith(s_Queued);
			s_Up = new HashSet<KeyCode>(s_Held);
			s_Up.ExceptWith(held);
			s_Held = held;
			s_Queued.Clear();
			s_Scroll = s_QueuedScroll;
			s_QueuedScroll = 0f;
			s_Text = s_QueuedText;
			s_QueuedText = "";
			s_MouseDelta = s_Mouse - s_PrevMouse;
			s_PrevMouse = s_Mouse;
		}

		internal static void ResetState()
		{
			s_Queued.Clear(); s_Holds.Clear(); s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Axes.Clear();
			s_Mouse = s_PrevMouse = s_MouseDelta = Vector3.zero;
			s_QueuedScroll = s_Scroll = 0f;
			s_QueuedText = s_Text = "";
		}

		// ---- Unity's API
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool anyKeyDown { get { return s_Down.Count > 0; } }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return s_Mouse; } }
		public static Vector2 mouseScrollDelta { get { return new Vector2(0f, s_Scroll); } }
		public static string inputString { get { return s_Text; } }

		// Set axes first; else Unity's default axes from the keys and the mouse.
		public static float GetAxis(string axisName)
		{
			float v;
			if (s_Axes.TryGetValue(axisName, out v)) return v;
			switch (axisName)
			{
				case "Horizontal": return Key(KeyCode.RightArrow, KeyCode.D) - Key(KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Key(KeyCode.UpArrow, KeyCode.W) - Key(KeyCode.DownArrow, KeyCode.S);
				case "Mouse ScrollWheel": return s_Scroll;
				case "Mouse X": return s_MouseDelta.x * 0.1f;
				case "Mouse Y": return s_MouseDelta.y * 0.1f;
			}
			return 0f;
		}
		static float Key(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
	}
}
