// Stand-in for cInput 2 (a key-binding asset): named actions bound to up to two inputs,
// virtual axes made of two actions, read through UnityEngine.Input. An input name is a KeyCode name
// ("Space", "Alpha0", "F1", "Plus", "Hash", "LeftShift" ...), "Mouse Wheel Up"/"Mouse Wheel Down",
// "JoyN Button K" (KeyCode JoystickNButtonK) or "JoyN Axis K+"/"JoyN Axis K-" (Input axis "JoyN Axis K"
// past a dead zone in that direction). SetKey gives an action its default inputs; ChangeKey waits for
// the next key pressed and binds it (saved in PlayerPrefs, taken from any other action that had it).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
	const float DeadZone = 0.2f;

	sealed class Action
	{
		public string name;
		public string[] defaults = new string[2];
		public string[] inputs = new string[2];
	}

	sealed class Axis
	{
		public string negative, positive;
	}

	// Whether an axis input counted as held, by input name, at the last frame it was read.
	sealed class AxisState { public int frame = -1; public bool held, before; }

	static readonly List<Action> s_Actions = new List<Action>();
	static readonly Dictionary<string, Axis> s_Axes = new Dictionary<string, Axis>();
	static readonly Dictionary<string, AxisState> s_AxisStates = new Dictionary<string, AxisState>();

	const string SavePrefix = "cInput.";

	// Number of actions.
	public static int length { get { return s_Actions.Count; } }

	public static void SetKey(string action, string primary) { SetKey(action, primary, ""); }

	// Sets the action's default inputs; it has them unless a changed binding was saved.
	public static void SetKey(string action, string primary, string secondary)
	{
		Action a = Find(action);
		if (a == null) { a = new Action { name = action }; s_Actions.Add(a); }
		a.defaults[0] = a.inputs[0] = primary ?? "";
		a.defaults[1] = a.inputs[1] = secondary ?? "";
		string saved = PlayerPrefs.GetString(SavePrefix + action, null);
		if (!string.IsNullOrEmpty(saved) && saved.Contains("\n"))
		{
			string[] parts = saved.Split('\n');
			a.inputs[0] = parts[0];
			a.inputs[1] = parts[1];
		}
	}

	// ---- Changing a binding: from ChangeKey until the next key press (Escape cancels).
	static Action s_Changing;
	static int s_ChangingSlot;
	static GameObject s_Scanner;

	public static bool scanning { get { return s_Changing != null; } }

	// The next key pressed becomes the action's primary (slot 1) or secondary (slot 2) input.
	public static void ChangeKey(int index, int slot)
	{
		if (index < 0 || index >= s_Actions.Count || slot < 1 || slot > 2) return;
		s_Changing = s_Actions[index];
		s_ChangingSlot = slot;
		if (s_Scanner == null) s_Scanner = new GameObject("cInput", typeof(Scanner));
	}

	static void Bind(string input)
	{
		Action a = s_Changing;
		s_Changing = null;
		foreach (Action o in s_Actions)
			for (int i = 0; i < 2; i++)
				if (o.inputs[i] == input && (o != a || i != s_ChangingSlot - 1)) { o.inputs[i] = ""; Save(o); }
		a.inputs[s_ChangingSlot - 1] = input;
		Save(a);
	}

	static void Save(Action a) { PlayerPrefs.SetString(SavePrefix + a.name, a.inputs[0] + "\n" + a.inputs[1]); }

	// Watches the keys while a binding is being changed, then goes away.
	sealed class Scanner : MonoBehaviour
	{
		void Awake() { DontDestroyOnLoad(gameObject); }

		void Update()
		{
			if (s_Changing == null) { Destroy(gameObject); return; }
			if (UnityEngine.Input.GetKeyDown(KeyCode.Escape)) { s_Changing = null; return; }
			float wheel = UnityEngine.Input.GetAxis("Mouse ScrollWheel");
			if (wheel != 0f) { Bind(wheel > 0f ? "Mouse Wheel Up" : "Mouse Wheel Down"); return; }
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				if (k != KeyCode.None && UnityEngine.Input.GetKeyDown(k)) { Bind(k.ToString()); return; }
		}
	}

	public static void SetAxis(string name, string negativeAction, string positiveAction) { SetAxis(name, negativeAction, positiveAction, 1f); }

	// A virtual axis: -1 while the negative action is held, +1 for the positive one (analog inputs give
	// their amount). The sensitivity is not applied; values are not smoothed here.
	public static void SetAxis(string name, string negativeAction, string positiveAction, float sensitivity)
	{
		s_Axes[name] = new Axis { negative = negativeAction, positive = positiveAction };
	}

	// Stand-in only (Engine.Reset): no actions or axes.
	internal static void ResetState()
	{
		s_Actions.Clear(); s_Axes.Clear(); s_AxisStates.Clear();
		s_Changing = null; s_Scanner = null;
	}

	// Keys that may be combined with others; no binding here uses a combination.
	public static void AddModifier(string modifierKey) { }

	// Deletes the saved bindings (the current ones stay until ResetInputs).
	public static void Clear()
	{
		foreach (Action a in s_Actions) PlayerPrefs.DeleteKey(SavePrefix + a.name);
	}

	// Every action back to its default inputs.
	public static void ResetInputs()
	{
		foreach (Action a in s_Actions) { a.inputs[0] = a.defaults[0]; a.inputs[1] = a.defaults[1]; }
	}

	// The action's name (slot 0) or its primary (1) or secondary (2) input.
	public static string GetText(int index) { return GetText(index, 0); }
	public static string GetText(int index, int slot)
	{
		if (index < 0 || index >= s_Actions.Count) return "";
		Action a = s_Actions[index];
		return slot == 0 ? a.name : slot == 1 || slot == 2 ? a.inputs[slot - 1] : "";
	}
	public static string GetText(string action, int slot)
	{
		Action a = Find(action);
		return a == null ? "" : GetText(s_Actions.IndexOf(a), slot);
	}

	public static bool GetKey(string action) { return Check(action, 0); }
	public static bool GetKeyDown(string action) { return Check(action, 1); }
	public static bool GetKeyUp(string action) { return Check(action, 2); }
	public static bool GetButtonDown(string action) { return GetKeyDown(action); }

	public static float GetAxis(string name)
	{
		Axis ax;
		if (!s_Axes.TryGetValue(name, out ax)) return 0f;
		return Mathf.Clamp(Amount(ax.positive) - Amount(ax.negative), -1f, 1f);
	}

	static Action Find(string action)
	{
		foreach (Action a in s_Actions) if (a.name == action) return a;
		return null;
	}

	// mode 0: held, 1: pressed this frame, 2: released this frame.
	static bool Check(string action, int mode)
	{
		Action a = Find(action);
		if (a == null) return false;
		return Read(a.inputs[0], mode) || Read(a.inputs[1], mode);
	}

	static bool Read(string input, int mode)
	{
		if (string.IsNullOrEmpty(input) || input == "None") return false;
		KeyCode key;
		if (TryKey(input, out key))
			return mode == 0 ? UnityEngine.Input.GetKey(key) : mode == 1 ? UnityEngine.Input.GetKeyDown(key) : UnityEngine.Input.GetKeyUp(key);
		AxisState s = State(input);
		return mode == 0 ? s.held : mode == 1 ? s.held && !s.before : !s.held && s.before;
	}

	// How far the action is pressed, 0..1.
	static float Amount(string action)
	{
		Action a = Find(action);
		if (a == null) return 0f;
		return Mathf.Max(InputAmount(a.inputs[0]), InputAmount(a.inputs[1]));
	}

	static float InputAmount(string input)
	{
		if (string.IsNullOrEmpty(input) || input == "None") return 0f;
		KeyCode key;
		if (TryKey(input, out key)) return UnityEngine.Input.GetKey(key) ? 1f : 0f;
		return Analog(input);
	}

	// An input that is not a key: the mouse wheel or a joystick axis direction, 0.. in that direction.
	static float Analog(string input)
	{
		if (input == "Mouse Wheel Up") return Mathf.Max(0f, UnityEngine.Input.GetAxis("Mouse ScrollWheel"));
		if (input == "Mouse Wheel Down") return Mathf.Max(0f, -UnityEngine.Input.GetAxis("Mouse ScrollWheel"));
		if (input.StartsWith("Joy") && input.Contains(" Axis ") && (input.EndsWith("+") || input.EndsWith("-")))
		{
			float v = UnityEngine.Input.GetAxis(input.Substring(0, input.Length - 1));
			return Mathf.Max(0f, input.EndsWith("+") ? v : -v);
		}
		return 0f;
	}

	// Held or not for this frame, and at the frame before (the state is brought up to date when read).
	static AxisState State(string input)
	{
		AxisState s;
		if (!s_AxisStates.TryGetValue(input, out s)) s_AxisStates[input] = s = new AxisState();
		if (s.frame != Time.frameCount)
		{
			s.before = s.frame == Time.frameCount - 1 && s.held;
			s.held = Analog(input) > DeadZone;
			s.frame = Time.frameCount;
		}
		return s;
	}

	// A KeyCode name, or "JoyN Button K".
	static bool TryKey(string input, out KeyCode key)
	{
		if (input.StartsWith("Joy") && input.Contains(" Button "))
			input = "Joystick" + input.Substring(3).Replace(" Button ", "Button").Replace(" ", "");
		if (Enum.IsDefined(typeof(KeyCode), input))
		{
			key = (KeyCode)Enum.Parse(typeof(KeyCode), input);
			return true;
		}
		key = KeyCode.None;
		return false;
	}
}

// cInput's names of gamepad inputs (an Xbox pad as joystick 1).
public static class Keys
{
	public const string XboxA = "Joy1 Button 0";
	public const string XboxB = "Joy1 Button 1";
	public const string XboxX = "Joy1 Button 2";
	public const string XboxY = "Joy1 Button 3";
	public const string XboxBumperLeft = "Joy1 Button 4";
	public const string XboxBumperRight = "Joy1 Button 5";
	public const string XboxLStickUp = "Joy1 Axis 2-";
	public const string XboxLStickDown = "Joy1 Axis 2+";
	public const string XboxRStickUp = "Joy1 Axis 5-";
	public const string XboxRStickDown = "Joy1 Axis 5+";
	public const string XboxRStickLeft = "Joy1 Axis 4-";
	public const string XboxRStickRight = "Joy1 Axis 4+";
	public const string XboxDPadUp = "Joy1 Axis 7+";
	public const string XboxDPadDown = "Joy1 Axis 7-";
	public const string XboxDPadLeft = "Joy1 Axis 6-";
	public const string XboxDPadRight = "Joy1 Axis 6+";
	public const string Xbox1TriggerLeft = "Joy1 Axis 9+";
	public const string XboxTriggerRight = "Joy1 Axis 10+";
}
