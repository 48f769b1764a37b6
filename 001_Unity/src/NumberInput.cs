using System;
using UnityEngine;

/// <summary>
/// A whole-number input between 0 and MaxValue: typed into inpMain, or stepped with the buttons
/// (btInc[i] adds StepSizes[i], btDec[i] takes it away). OnValueChange runs on every change,
/// OnInputChange only on a change by the player.
/// </summary>
public class NumberInput : MonoBehaviour
{
	public UIInput inpMain;
	public UIButton[] btInc;
	public UIButton[] btDec;
	public int[] StepSizes = { 1, 10, 100, 1000 };

	public event Action OnValueChange;
	public event Action OnInputChange;

	private int val;
	private int maxValue = int.MaxValue;
	private bool writing;

	public int value
	{
		get { return val; }
		set { SetValue(value, false); }
	}

	public int MaxValue
	{
		get { return maxValue; }
	}

	void Start()
	{
		EventDelegate.Add(inpMain.onChange, OnTextChange);
		for(int i = 0; i < btInc.Length; i++)
		{
			int step = i;
			EventDelegate.Add(btInc[i].onClick, () => SetValue(val + StepSizes[step], true));
		}
		for(int i = 0; i < btDec.Length; i++)
		{
			int step = i;
			EventDelegate.Add(btDec[i].onClick, () => SetValue(val - StepSizes[step], true));
		}
	}

	/// <summary>
	/// A lower maximum also lowers the value.
	/// </summary>
	public void SetMaxValue(int m)
	{
		maxValue = m;
		if(val > m)
			SetValue(m, false);
	}

	/// <summary>
	/// Ends the typing in the field.
	/// </summary>
	public void InputDeselect()
	{
		inpMain.RemoveFocus();
	}

	void OnTextChange()
	{
		if(writing)
			return;
		int v;
		int.TryParse(inpMain.value, out v);
		SetValue(v, true);
	}

	void SetValue(int v, bool byPlayer)
	{
		val = Mathf.Clamp(v, 0, maxValue);
		if(inpMain.value != val.ToString())
		{
			writing = true;
			inpMain.value = val.ToString();
			writing = false;
		}
		if(OnValueChange != null)
			OnValueChange();
		if(byPlayer && OnInputChange != null)
			OnInputChange();
	}
}
