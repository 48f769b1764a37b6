using System.Collections.Generic;
using UnityEngine;
using IndustryModel;
using IndustryModel.Scenario;

/// <summary>
/// The goals of the running scenario: its caption and description, a row for each target of the
/// player's headquarters and a row for each condition that ends the game.
/// </summary>
public class ScenarioWindow : CompanyWindow {
	public Translate headline;
	public Translate description;
	public UITable table;
	public GameObject targetPrefab;

	private List<ScenarioTargetEntry> entries = new List<ScenarioTargetEntry>();
	private int used;

	public override void Show() {
		base.Show();
		GameScenario gs = GameControl.inst.game.scenario;
		headline.LangKey = gs.Caption;
		description.LangKey = gs.Description;
		description.gameObject.SetActive(Loca.Contains(gs.Description));
		// Targets are checked on the headquarters, which hold their own copies.
		used = 0;
		foreach (Target t in cc.parent.targets) {
			GetEntry(used++).SetTarget(t);
		}
		foreach (Target t in gs.Gameovers) {
			GetEntry(used++).SetTarget(t);
		}
		for (int i = used; i < entries.Count; i++) {
			entries[i].gameObject.SetActive(false);
		}
		UpdateData();
		table.repositionNow = true;
	}

	/// <summary>
	/// Row i, active; rows are made as needed and reused.
	/// </summary>
	ScenarioTargetEntry GetEntry(int i) {
		if (i == entries.Count) {
			GameObject go = NGUITools.AddChild(table.gameObject, targetPrefab);
			go.name = "Target " + i.ToString("D2");
			entries.Add(go.GetComponent<ScenarioTargetEntry>());
		}
		entries[i].gameObject.SetActive(true);
		return entries[i];
	}

	protected override void UpdateData() {
		if (!vis) {
			return;
		}
		for (int i = 0; i < used; i++) {
			entries[i].UpdateDisplay(cc.parent);
		}
	}
}
