// Stand-in for the Unity engine (UnityEngine): Input, reporting what the player's commands press.
// Stand-in-only API (no Unity members): PressKey, SetAxis, TypeText. A press lasts the next frame:
// GetKeyDown/GetKey are true in it, GetKeyUp the frame after. The mouse stays still.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static string s_QueuedText = "", s_Text = "";

		// ---- Stand-in-only: what the player presses
		public static void PressKey(KeyCode key) { s_Queued.Add(key); }
		public static void SetAxis(string axisName, float value) { if (value == 0f) s_Axes.Remove(axisName); else s_Axes[axisName] = value; }
		public static void TypeText(string text) { s_QueuedText += text; }

		internal static void BeginFrame()
		{
			s_Up = s_Pressed;
			s_Up.ExceptWith(s_Queued);
			s_Pressed = new HashSet<KeyCode>(s_Queued);
			s_Queued.Clear();
			s_Text = s_QueuedText;
			s_QueuedText = "";
		}

		internal static void ResetState()
		{
			s_Queued.Clear(); s_Pressed.Clear(); s_Up.Clear(); s_Axes.Clear();
			s_QueuedText = s_Text = "";
		}

		// ---- Unity's API
		public static bool GetKey(KeyCode key) { return s_Pressed.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Pressed.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool anyKeyDown { get { return s_Pressed.Count > 0; } }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
		public static string inputString { get { return s_Text; } }
		public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }
	}
}
