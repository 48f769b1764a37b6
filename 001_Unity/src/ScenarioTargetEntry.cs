/*
 * Displays one scenario target as a row: a caption, an optional description, a state label colored
 * by the target's state, and a detail line. SetTarget may run before or after Unity's Start, and
 * Start only fills labels once a target exists. UpdateDisplay reads the target stored by SetTarget
 * and refreshes details and state each time it is called. A non-empty game-over caption switches
 * the row to game-over mode, which blanks the state label.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using IndustryModel;
using Scenario = IndustryModel.Scenario;
using IndustryModel.Data;

public class ScenarioTargetEntry : MonoBehaviour {
	public Translate lblCaption;
	public UILabel lblState;
	public Translate lblDescription;
	public UILabel lblDetailState;
	private Scenario.Target which;
	private bool started = false;
	private bool gameover = false;
	public Color evenBg = Color.grey;
	public Color cDone = Color.green;
	public Color cOpen = Color.blue;
	public Color cFailed = Color.red;

	public void SetEven() {
	}

	public void SetTarget(Scenario.Target newtarget, string gameovercap = "") {
		which = newtarget;
		Debug.Log("SCENARIOTARGET: Initialize STE with " + which);
		// A non-empty gameovercap overwrites the target's own langkey, so anything else holding
		// the same target sees the new key.
		gameover = !string.IsNullOrEmpty(gameovercap);
		if (gameover) {
			which.langkey = gameovercap;
		}
		// If Start has already run, it is rerun so the labels show the new target; otherwise
		// Unity's first Start call fills them.
		if (started) {
			Start();
		}
	}

	void Start() {
		started = true;
		if (which == null) return;
		lblCaption.SetKeyParams(which.langkey, which.langdata);
		if (lblDescription != null) {
			// The description appears only if a "_desc" localization key exists, e.g. key "x"
			// looks up "x_desc".
			if (Loca.Contains(which.langkey + "_desc")) {
				lblDescription.gameObject.SetActive(true);
				lblDescription.LangKey = which.langkey + "_desc";
			} else {
				lblDescription.gameObject.SetActive(false);
			}
		}
		if (gameover) {
			lblState.text = string.Empty;
		}
	}

	private void SetMainState(string text, Color col) {
		lblState.text = Loca.Get(text).ToUpper();
		lblState.color = col;
	}

	public void UpdateDisplay(Company cc) {
		lblDetailState.text = which.GetDetails(cc, TimeController.inst.CurrentTime);
		bool active = lblDetailState.text != string.Empty;
		// An empty detail text hides the detail label, and the active flag is only set when it
		// changes.
		if (active != lblDetailState.gameObject.activeSelf) {
			lblDetailState.gameObject.SetActive(active);
		}
		if (gameover) {
			// In game-over mode the timeout caption becomes its "_none" variant when there are no
			// details.
			if (lblCaption.LangKey == "scenario_custom_timeout") {
				if (!active) {
					lblCaption.LangKey = "scenario_custom_timeout_none";
				}
			}
			lblState.text = string.Empty;
			return;
		}

		// The key uses the enum name, e.g. Done gives "targetstate_Done", which is localized and
		// uppercased.
		switch (which.State) {
			case Scenario.TargetState.Open:
				SetMainState("targetstate_" + which.State, cOpen);
				break;
			case Scenario.TargetState.Done:
				SetMainState("targetstate_" + which.State, cDone);
				break;
			case Scenario.TargetState.Failed:
				SetMainState("targetstate_" + which.State, cFailed);
				break;
		}
	}
}
