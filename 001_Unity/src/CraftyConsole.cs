using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game debug console, switched on and off with the "toggleConsole" key. While it is
/// active the debug behaviour is on (moving buildings by click, the debug key rows, more
/// decimals) and its labels show the last lines logged through Log.
/// </summary>
public class CraftyConsole : MonoBehaviour
{
	private const int maxLines = 20;

	public static CraftyConsole inst;
	public static bool Active;

	/// <summary>
	/// Numbers are shown with more decimals while the console is active.
	/// </summary>
	public static bool DebugPrecision
	{
		get { return Active; }
	}

	public UILabel logLabel;
	/// <summary>
	/// Free for any script to show a debug state in.
	/// </summary>
	public UILabel stateLabel;

	private static List<string> lines = new List<string>();

	void Awake()
	{
		inst = this;
	}

	void Start()
	{
		ShowLines();
		ShowPanel();
	}

	void Update()
	{
		if(cInput.GetKeyDown("toggleConsole"))
		{
			Active = !Active;
			ShowPanel();
		}
	}

	void ShowPanel()
	{
		logLabel.gameObject.SetActive(Active);
		stateLabel.gameObject.SetActive(Active);
	}

	public static void Log(string s)
	{
		Debug.Log(s);
		lines.Add(s);
		if(lines.Count > maxLines)
			lines.RemoveAt(0);
		if(inst != null)
			inst.ShowLines();
	}

	void ShowLines()
	{
		logLabel.text = string.Join("\n", lines.ToArray());
	}
}
