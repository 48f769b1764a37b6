/*
 * Colors one scenario target's caption and background on the game-over screen by the target's
 * state. SetTarget does all the work in one call, so the entry shows the state from the moment it
 * is set.
 */
using System.Xml.Serialization;
using UnityEngine;
using IndustryModel;
using Scenario = IndustryModel.Scenario;

public class ScenarioTargetGameoverEntry : MonoBehaviour {
	public Translate lblCaption;
	public UISprite spBackground;
	private Scenario.Target which;
	private bool gameover = false;
	public Color cDone = Color.green;
	public Color cOpen = new Color(1f, 1f, 1f, 0.5f);
	public Color cFailed = Color.red;
	public Color fgDone = Color.white;
	public Color fgOpen = Color.black;
	public Color fgFailed = Color.white;

	private void SetCol(Color bg, Color fg) {
		spBackground.color = bg;
		(lblCaption.target as UIWidget).color = fg;
	}

	public void SetTarget(Scenario.Target newtarget, string gameovercap = "") {
		which = newtarget;
		gameover = !string.IsNullOrEmpty(gameovercap);
		if (gameover) {
			// Like the list row, a game-over caption replaces the target's langkey on the shared
			// target object.
			which.langkey = gameovercap;
		}
		lblCaption.SetKeyParams(which.langkey, which.langdata);
		// A state outside these three cases leaves the colors at their current values.
		switch (which.State) {
			case Scenario.TargetState.Open:
				SetCol(cOpen, fgOpen);
				break;
			case Scenario.TargetState.Done:
				SetCol(cDone, fgDone);
				break;
			case Scenario.TargetState.Failed:
				SetCol(cFailed, fgFailed);
				break;
		}
	}
}
