// Stand-in for NGUI (Tasharen Entertainment's UI asset): UICamera, NGUITools and NGUIText. UICamera's
// statics are plain values that the host and the scripts set: the control scheme, the hovered object
// (setting it sends OnHover to the old and the new object, as NGUI does), the touch id of the event
// being handled (-1 left click, -2 right click). Its Update reports screen size changes
// (onScreenResize) and mouse moves (onMouseMove). Events themselves are sent by the host (see
// Controls.cs).
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Mouse, Touch, Controller }

	public delegate void OnScreenResize();
	public delegate void MoveDelegate(Vector2 delta);
	public delegate float GetAxisFunc(string name);

	// Enabled UI cameras.
	public static BetterList<UICamera> list = new BetterList<UICamera>();

	public static ControlScheme currentScheme = ControlScheme.Mouse;
	public static bool ignoreControllerInput;
	public static int currentTouchID = -1;
	public static Vector3 lastWorldPosition = Vector3.zero;
	public static OnScreenResize onScreenResize;
	public static MoveDelegate onMouseMove;
	public static GetAxisFunc GetAxis = Input.GetAxis;

	public bool useMouse = true;
	public bool useController = true;

	static GameObject s_Hovered;
	static int s_ScreenW, s_ScreenH, s_LastFrame = -1;
	static Vector3 s_LastMouse;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	public static GameObject hoveredObject
	{
		get { return s_Hovered; }
		set
		{
			if (s_Hovered == value) return;
			GameObject old = s_Hovered;
			s_Hovered = value;
			if (old != null) old.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
			if (value != null) value.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Stand-in only (Engine.Reset): NGUI's statics back to their start.
	internal static void ResetState()
	{
		list.Clear(); UIRoot.list.Clear(); UIKeyNavigation.list.Clear();
		currentScheme = ControlScheme.Mouse; ignoreControllerInput = false; currentTouchID = -1;
		onScreenResize = null; onMouseMove = null; GetAxis = Input.GetAxis;
		s_Hovered = null; s_LastFrame = -1;
		UIButton.current = null; UIToggle.current = null; UIInput.selection = null;
	}

	// A text input has the keyboard.
	public static bool inputHasFocus { get { return UIInput.selection != null; } }

	// The enabled UI camera that draws that layer.
	public static UICamera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera c in list)
			if (c != null && (c.cachedCamera.cullingMask & mask) != 0) return c;
		return null;
	}

	void OnEnable()
	{
		// The first UI camera takes the screen size and mouse position as they are.
		if (list.size == 0) { s_ScreenW = Screen.width; s_ScreenH = Screen.height; s_LastMouse = Input.mousePosition; }
		list.Add(this);
	}

	void OnDisable() { list.Remove(this); }

	void Update()
	{
		if (s_LastFrame == Time.frameCount) return;
		s_LastFrame = Time.frameCount;
		if (Screen.width != s_ScreenW || Screen.height != s_ScreenH)
		{
			s_ScreenW = Screen.width;
			s_ScreenH = Screen.height;
			if (onScreenResize != null) onScreenResize();
		}
		Vector3 mouse = Input.mousePosition;
		if (mouse != s_LastMouse)
		{
			Vector2 delta = mouse - s_LastMouse;
			s_LastMouse = mouse;
			if (useMouse && onMouseMove != null) onMouseMove(delta);
		}
	}
}

public static class NGUITools
{
	// An instance of the prefab as a child of parent (at its origin, on its layer), named as the prefab.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = parent != null ? Object.Instantiate(prefab, parent.transform, false) : Object.Instantiate(prefab);
		go.name = prefab.name;
		if (parent != null)
		{
			Transform t = go.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// The camera that draws that layer: a UI camera's first, else any enabled camera's.
	public static Camera FindCameraForLayer(int layer)
	{
		UICamera ui = UICamera.FindCameraForLayer(layer);
		if (ui != null) return ui.cachedCamera;
		int mask = 1 << layer;
		foreach (Camera c in Camera.allCameras) if ((c.cullingMask & mask) != 0) return c;
		return null;
	}

	// The object's component of that type if it has one (asking a stand-in placeholder object with
	// GetComponent would add one).
	internal static T Peek<T>(GameObject go) where T : class
	{
		T[] found = go.GetComponents<T>();
		return found.Length > 0 ? found[0] : null;
	}
}

public static class NGUIText
{
	// The colour as NGUI's "RRGGBB" markup code.
	public static string EncodeColor(Color c)
	{
		Color32 c32 = c;
		return c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2");
	}
}
