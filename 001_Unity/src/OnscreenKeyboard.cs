using System;
using UnityEngine;

/// <summary>
/// The on-screen keyboard for controller play. Show opens it for one input: each key button under
/// keys types the character it is named after; the command buttons report 0 cancel, 1 done (both
/// close the keyboard), 2 delete the last character and 3 clear.
/// </summary>
public class OnscreenKeyboard : MonoBehaviour
{
	public Transform keys;
	public UIButton btCancel;
	public UIButton btDone;
	public UIButton btBackspace;
	public UIButton btClear;

	private static OnscreenKeyboard inst;
	private Action<string> addChar;
	private Action<int> command;

	void Awake()
	{
		inst = this;
	}

	void Start()
	{
		foreach(UIButton bt in keys.GetComponentsInChildren<UIButton>(true))
			EventDelegate.Add(bt.onClick, OnKey);
		EventDelegate.Add(btCancel.onClick, () => Command(0));
		EventDelegate.Add(btDone.onClick, () => Command(1));
		EventDelegate.Add(btBackspace.onClick, () => Command(2));
		EventDelegate.Add(btClear.onClick, () => Command(3));
		gameObject.SetActive(false);
	}

	public static void Show(Action<string> addChar, Action<int> command)
	{
		if(inst == null)
			return;
		inst.addChar = addChar;
		inst.command = command;
		inst.gameObject.SetActive(true);
	}

	void OnKey()
	{
		addChar(UIButton.current.name);
	}

	void Command(int which)
	{
		command(which);
		if(which <= 1)
			gameObject.SetActive(false);
	}
}
