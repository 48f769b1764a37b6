using System.Collections.Generic;
using IndustryModel;
using UnityEngine;

/// <summary>
/// A switch over a list of choices (elements: loca keys or plain text). The label shows the
/// current one; the previous/next buttons, or a click on the label, step through them and wrap
/// round. Value is the index; every change runs onChange, with current set to the switch.
/// </summary>
public class UIMultiSwitch : MonoBehaviour
{
	public string[] elements;
	/// <summary>
	/// Data that goes with the elements, kept for the caller.
	/// </summary>
	public object elementsData;
	public UILabel label;
	public UIButton btPrev;
	public UIButton btNext;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>
	/// The switch whose onChange is running.
	/// </summary>
	public static UIMultiSwitch current;

	private int val;
	private bool isEnabled = true;

	public int Value
	{
		get { return val; }
		set { SetCurrentValue(value); }
	}

	/// <summary>
	/// The current element; setting picks the element equal to it, if there is one.
	/// </summary>
	public string ValueString
	{
		get { return (val >= 0 && val < elements.Length) ? elements[val] : string.Empty; }
		set
		{
			int i = System.Array.IndexOf(elements, value);
			if(i >= 0)
				SetCurrentValue(i);
		}
	}

	public bool IsEnabled
	{
		get { return isEnabled; }
		set
		{
			isEnabled = value;
			btPrev.isEnabled = value;
			btNext.isEnabled = value;
		}
	}

	void Start()
	{
		EventDelegate.Add(btPrev.onClick, Prev);
		EventDelegate.Add(btNext.onClick, Next);
		UIEventListener.Get(label.gameObject).onClick += OnLabelClick;
		UpdateLabel();
	}

	/// <summary>
	/// The index is kept within the elements. onChange runs when the value changes, or always with
	/// force (e.g. after the elements were replaced).
	/// </summary>
	public void SetCurrentValue(int v, bool force = false)
	{
		if(elements.Length > 0)
			v = Mathf.Clamp(v, 0, elements.Length - 1);
		bool changed = v != val;
		val = v;
		UpdateLabel();
		if(changed || force)
		{
			UIMultiSwitch before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}

	void OnLocalize()
	{
		UpdateLabel();
	}

	void Prev()
	{
		Step(-1);
	}

	void Next()
	{
		Step(1);
	}

	void OnLabelClick(GameObject go)
	{
		Step(1);
	}

	void Step(int dir)
	{
		if(!isEnabled || elements.Length == 0)
			return;
		SetCurrentValue((val + dir + elements.Length) % elements.Length);
	}

	void UpdateLabel()
	{
		string el = ValueString;
		label.text = string.IsNullOrEmpty(el) ? string.Empty : Loca.Get(el);
	}
}
