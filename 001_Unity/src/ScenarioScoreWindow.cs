using System.Collections.Generic;
using UnityEngine;
using IndustryModel;
using IndustryModel.Scenario;
using IndustryModel.Tool;

/// <summary>
/// The score of the running scenario so far: a row for each score rule with what it gives the
/// player's headquarters now, and their sum.
/// </summary>
public class ScenarioScoreWindow : CompanyWindow {
	public UIGrid grid;
	public GameObject scorePrefab;
	public UILabel lblTotal;

	private List<ScenarioScoreEntry> entries = new List<ScenarioScoreEntry>();
	private int used;

	public override void Show() {
		base.Show();
		used = 0;
		foreach (Score s in GameControl.inst.game.scenario.CurrentScenario.score) {
			if (used == entries.Count) {
				GameObject go = NGUITools.AddChild(grid.gameObject, scorePrefab);
				go.name = "Score " + used.ToString("D2");
				entries.Add(go.GetComponent<ScenarioScoreEntry>());
			}
			entries[used].gameObject.SetActive(true);
			entries[used].SetScore(s, cc.parent, TimeController.inst.CurrentTime, used % 2 == 1);
			used++;
		}
		for (int i = used; i < entries.Count; i++) {
			entries[i].gameObject.SetActive(false);
		}
		UpdateData();
		grid.repositionNow = true;
	}

	protected override void UpdateData() {
		if (!vis) {
			return;
		}
		int total = 0;
		for (int i = 0; i < used; i++) {
			total += entries[i].UpdateScore(TimeController.inst.CurrentTime);
		}
		lblTotal.text = GlobalTools.nf(total);
	}
}
