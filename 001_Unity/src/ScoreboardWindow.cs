using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scoreboard of a network game: a ScoreboardLine for each player, in the order of their
/// ranks. Rows keep themselves up to date and go when their player leaves.
/// </summary>
public class ScoreboardWindow : BaseWindow
{
	public static ScoreboardWindow inst;

	public UIGrid grid;
	public ScoreboardLine linePrefab;

	private List<ScoreboardLine> lines = new List<ScoreboardLine>();

	void Awake()
	{
		inst = this;
	}

	public void InitializeScoreboard(List<GamePlayer> players)
	{
		foreach(GamePlayer gp in players)
		{
			GameObject go = NGUITools.AddChild(grid.gameObject, linePrefab.gameObject);
			ScoreboardLine sl = go.GetComponent<ScoreboardLine>();
			lines.Add(sl);
			sl.Initialize(gp);
		}
		// A row whose rank moves reorders the list.
		foreach(ScoreboardLine sl in lines.ToArray())
			sl.AfterUpdateCompanyValue();
		UpdateOrder();
	}

	/// <summary>
	/// Puts the rows in rank order.
	/// </summary>
	public void UpdateOrder()
	{
		lines.RemoveAll((ScoreboardLine sl) => sl == null);
		lines.Sort((ScoreboardLine a, ScoreboardLine b) => a.Position.CompareTo(b.Position));
		for(int i = 0; i < lines.Count; i++)
			lines[i].transform.SetSiblingIndex(i);
		grid.repositionNow = true;
	}
}
