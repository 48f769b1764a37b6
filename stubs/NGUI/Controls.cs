// Stand-in for NGUI (Tasharen Entertainment's UI asset): the interactive parts. Buttons, toggles,
// progress bars, text inputs, event listeners and triggers, key navigation entries, drag-scroll
// targets. Events arrive as the messages NGUI's UICamera sends to the object under the pointer:
// OnClick, OnDoubleClick and OnHover(bool). Here the host and the scripts send them with
// GameObject.SendMessage.
using System.Collections.Generic;
using UnityEngine;

// Colours a target widget by the button's state (normal, hover, disabled); the pressed colour is kept,
// no press comes here.
public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
	public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	[SerializeField] State mState = State.Normal;
	[SerializeField] Color mDefaultColor;
	[SerializeField] bool mInitDone;

	// The target widget's colour when the button first looked at it.
	public Color defaultColor
	{
		get { if (!mInitDone) OnInit(); return mDefaultColor; }
		set { if (!mInitDone) OnInit(); mDefaultColor = value; }
	}

	public State state { get { return mState; } set { SetState(value, false); } }

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	protected UIWidget targetWidget { get { return tweenTarget != null ? NGUITools.Peek<UIWidget>(tweenTarget) : null; } }

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = targetWidget;
		mDefaultColor = w != null ? w.color : Color.white;
	}

	protected virtual void Awake() { if (!mInitDone) OnInit(); }

	protected virtual void OnEnable() { UpdateColor(true); }

	protected virtual void OnDisable() { if (mInitDone && mState != State.Disabled) { mState = State.Normal; UpdateColor(true); } }

	protected virtual void OnHover(bool isOver) { if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false); }

	// Changing state recolours the target (at once: no colour fades here).
	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		mState = state;
		UpdateColor(instant);
	}

	public void UpdateColor(bool instant)
	{
		if (!mInitDone) OnInit();
		UIWidget w = targetWidget;
		if (w == null) return;
		switch (mState)
		{
			case State.Hover: w.color = hover; break;
			case State.Disabled: w.color = disabledColor; break;
			default: w.color = mDefaultColor; break;
		}
	}
}

// A clickable button: a left click (OnClick) runs onClick (only while enabled), with `current` set to it.
public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] bool mEnabled = true;

	// Enabled: the component, its own flag and, if the object has a collider, the collider (NGUI turns
	// the collider off to stop clicks). Setting it also sets the state colour.
	public override bool isEnabled
	{
		get
		{
			if (!enabled || !mEnabled) return false;
			foreach (Collider c in GetComponents<Collider>()) if (!c.enabled) return false;
			return true;
		}
		set
		{
			mEnabled = value;
			foreach (Collider c in GetComponents<Collider>()) c.enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected override void OnEnable()
	{
		if (!mEnabled) SetState(State.Disabled, true);
		else base.OnEnable();
	}

	protected virtual void OnClick()
	{
		if (!isEnabled || UICamera.currentTouchID == -2) return;
		UIButton prev = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = prev; }
	}
}

// A check box or tab: a left click flips `value`; a change runs onChange with `current` set to it.
public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			UIToggle prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	void OnClick() { if (enabled && UICamera.currentTouchID != -2) value = !value; }
}

// A bar with a value 0..1.
public class UIProgressBar : MonoBehaviour
{
	public UIWidget foregroundWidget;

	[SerializeField] float mValue = 1f;
	[SerializeField] float mAlpha = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }

	// The bar's alpha is its foreground's alpha.
	public float alpha
	{
		get { return mAlpha; }
		set
		{
			mAlpha = value;
			if (foregroundWidget != null) foregroundWidget.alpha = value;
		}
	}
}

// A text field. A click focuses it: it becomes `selection` and, while focused, takes the typed text
// (Input.inputString; backspace deletes) each frame. Enter (Return or keypad Enter) submits and ends
// the focus; Escape ends the focus. Setting `value` runs onChange, Submit runs onSubmit. The label
// shows the value, or defaultText when empty.
public class UIInput : MonoBehaviour
{
	public static UIInput selection;

	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";

	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value ?? ""; UpdateLabel(); }
	}

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (mValue == v) return;
			mValue = v;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value)
			{
				if (selection == this) return;
				UIInput old = selection;
				selection = this;
				if (old != null) old.UpdateLabel();
			}
			else if (selection == this) selection = null;
			UpdateLabel();
		}
	}

	public void Submit() { EventDelegate.Execute(onSubmit); }

	public void RemoveFocus() { isSelected = false; }

	void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) && !isSelected ? mDefaultText : mValue;
	}

	// Without a label set, the first label below the input shows the text; without a default text,
	// the label's text is the default.
	void Awake()
	{
		if (label == null) { UILabel[] ls = GetComponentsInChildren<UILabel>(true); if (ls.Length > 0) label = ls[0]; }
		if (label != null && mDefaultText.Length == 0 && mValue.Length == 0) mDefaultText = label.text;
		UpdateLabel();
	}

	void OnClick() { if (enabled) isSelected = true; }
	void OnDisable() { if (isSelected) isSelected = false; }

	void Update()
	{
		if (!isSelected) return;
		string typed = Input.inputString;
		if (!string.IsNullOrEmpty(typed))
		{
			string v = mValue;
			foreach (char ch in typed)
			{
				if (ch == '\b') { if (v.Length > 0) v = v.Substring(0, v.Length - 1); }
				else if (ch >= ' ' && ch != '\u007f') v += ch;
			}
			value = v;
		}
		else if (Input.GetKeyDown(KeyCode.Backspace) && mValue.Length > 0) value = mValue.Substring(0, mValue.Length - 1);
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			Submit();
			isSelected = false;
		}
		else if (Input.GetKeyDown(KeyCode.Escape)) isSelected = false;
	}
}

// Plain delegates for an object's events; Get adds the listener to the object if it has none. Only
// clicks, double clicks and hovers come here: onScroll is kept and never run.
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);

	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onHover;
	public FloatDelegate onScroll;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = NGUITools.Peek<UIEventListener>(go);
		return l != null ? l : go.AddComponent<UIEventListener>();
	}

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
	void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
}

// An EventDelegate list for an object's clicks.
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick() { if (enabled) EventDelegate.Execute(onClick); }
}

// Where controller navigation goes from this object; enabled entries are in `list`.
public class UIKeyNavigation : MonoBehaviour
{
	public static BetterList<UIKeyNavigation> list = new BetterList<UIKeyNavigation>();

	public bool startsSelected;
	public GameObject onUp;
	public GameObject onDown;
	public GameObject onLeft;
	public GameObject onRight;

	protected virtual void OnEnable() { list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}

// The scroll view that a drag or the wheel over this object would move (none comes here).
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
