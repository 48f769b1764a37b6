using System;
using System.Collections;
using DarkTonic.MasterAudio;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Scenario;
using IndustryModel.Tool;
using UnityEngine;

// big object controlling all codepath to a gameover - showing a defeat or victory while the rest of the game is still running
// there should be just one active at any time
public class GameOverControl : MonoBehaviour
{
	//alwaysThere is all the main components always shown on screen - UI stuffs
	//debugTex focusses on debug things
	public GameObject alwaysThere, debugTex, gameoverWindow, gameoverPressanykey;
	//gameoverButtons is the grid holding the gameover buttons
	public UIGrid gameoverButtons;
	//gameoverTargets lists all victory / fail conditions
	public UITable gameoverTargets;
	//game result-related buttons
	public UIButton btShowTradeaccounts, btRestart, btClose;
	public int[] tableYPadding;
	public Translate headline;
	public ScenarioTargetGameoverEntry[] targetEntries;
	public GameOverInfo goinfo;

	public bool gameover = false;
	public bool won = false;
	bool checkForGameover;
	
	Company cc;
	AsyncOperation ao;
	public static GameOverControl inst;

	/**
	 * Call this before the game is about to start, so that we prepare the game over functionality
	 */
	public void InitializeGameover (Company ccomp)
	{
		cc = ccomp;
		gameover = false;
		won = false;
		ao = null;
		cc.OnGameover += HandleGameover;
	}

	public void HandleGameover (GameOverInfo nfo)
	{
		// A second gameover event while the scene load is already in flight is ignored, so scores
		// and stats are only saved once per game.
		if (ao != null)
		{
			Debug.Log ("AO != null, already done");
			return;
		}
		Debug.Log ("GameOverControl: AO is null, loading up gameover");
		goinfo = nfo;
		gameover = true;
		won = nfo.won; //I guess there can't be occurring a win and lose at the same time, right? So when won is false, it should be a loss.
		TimeController.inst.Paused = true;
		//async load is good
		ao = Application.LoadLevelAsync ("oil_lostwon"); // i.e. levelname
		// The gameover scene loads in the background but stays inactive until ShowGameover sets
		// this to true.
		ao.allowSceneActivation = false;
		StartCoroutine (HandleGameoverFirstpart(nfo));
	}

	IEnumerator HandleGameoverFirstpart (GameOverInfo nfo)
	{
		// Waiting for the end of frame lets the pause take effect before scoring and saving run.
		yield return new WaitForEndOfFrame ();
		Debug.Log ("GameOverControl: Pause and Loadlevel activated");
		Game g = GameControl.inst.game;
		//Stats and score calculation on handle gameover

		int score = g.scenario.CalculateScore (cc.parent, g.tc.CurrentTime, (won) ? ScoreCalcType.gameoverwon : ScoreCalcType.gameoverlost);

		// Only a higher score replaces the stored one. The first score for a scenario is always
		// stored.
		if (PersistentDataController.score.store.ContainsKey (g.scenario.ScenarioID))
		{
			if (PersistentDataController.score.store [g.scenario.ScenarioID] < score)
			{
				PersistentDataController.score.store [g.scenario.ScenarioID] = score;
			}
		}
		else
		{
			PersistentDataController.score.store [g.scenario.ScenarioID] = score;
		}
		PersistentDataController.Save ();
		Debug.Log ("GameOverControl: Score saved");
		MCP.i.stats.HandleGameover (nfo, g.scenario, score);
		Debug.Log ("GameOverControl: Statsgameover done");
		string[] param = new string[] { "" + GlobalTools.nf (score, "N0") };
		// The custom scenario gets headlines with no score parameter. All other scenarios pass the
		// formatted score.
		if (g.scenario.ScenarioID == "custom")
		{
			if (nfo.won)
			{
				headline.LangKey = "gameover_success_custom";
			}
			else if (nfo.why == IndustryModel.Scenario.GameOverInfo.Type.BankShutdown || nfo.why == IndustryModel.Scenario.GameOverInfo.Type.BankTimeout)
			{
				headline.LangKey = "gameover_bancrupt_custom";
			}
			else
			{
				headline.LangKey = "gameover_failed_custom";
			}
		}
		else
		{
			if (nfo.won)
			{
				headline.SetKeyParams ("gameover_success", param);
			}
			else if (nfo.why == IndustryModel.Scenario.GameOverInfo.Type.BankShutdown || nfo.why == IndustryModel.Scenario.GameOverInfo.Type.BankTimeout)
			{
				headline.SetKeyParams ("gameover_bancrupt", param);
			}
			else
			{
				headline.SetKeyParams ("gameover_failed", param);
			}
		}
		Debug.Log ("GameOverControl: Headline setup done");
		//prepare targets
		//target game victory conditions
		int i = 0;
		// Targets fill the first entries and gameover conditions follow them, so targetEntries
		// must have at least targets.Count + Gameovers.Length slots.
		while (i < cc.parent.targets.Count)
		{
			targetEntries [i].SetTarget (cc.parent.targets [i], string.Empty);
			i++;
		}
		//well allso should add Game Overs aka lose conditions
		int j = 0;
		while (j < g.scenario.Gameovers.Length)
		{
			targetEntries [i].SetTarget (g.scenario.Gameovers [j], string.Empty);
			i++;
			j++;
		}
		// The padding is indexed by the number of lines filled, so tableYPadding needs one more
		// element than that largest count.
		gameoverTargets.padding = new Vector2 (0, 1.0f * tableYPadding [i]);
		//the leftover game over lines are disabled
		while (i < targetEntries.Length)
		{
			targetEntries [i++].gameObject.SetActive (false);
		}
		gameoverTargets.Reposition ();
		Debug.Log ("GameOverControl: gameoverTargets.Reposition activated");
		//let the window controller handle the gameover as well
		WindowMCP.inst.HandleGameover ();
	}
	/**
	 * Initialization and button events
	 * */
	void Start ()
	{
		inst = this;
		gameoverWindow.SetActive (false);
		gameoverPressanykey.SetActive (false);
		EventDelegate.Add (btClose.onClick, BackToMenu);
		EventDelegate.Add (btRestart.onClick, Retry);
		EventDelegate.Add (btShowTradeaccounts.onClick, ShowTradeAccounts);
	}

	void BackToMenu ()
	{
		MCP.LoadMainMenu ();
	}

	void Retry ()
	{
		StartCoroutine (RetryCo ());
	}

	IEnumerator RetryCo ()
	{
		MCP.i.Loading.Progress = 0;
		MCP.i.Loading.Show ();
		yield return new WaitForEndOfFrame ();
		LoadGameControl.LoadScenario (GameControl.inst.game.scenario.ScenarioID);
	}

	void ShowTradeAccounts ()
	{
		WindowMCP.inst.tc.SetCompany (GameControl.inst.game.HQ);
		WindowMCP.inst.ShowWindow ("tradeaccounts");
	}

	/**
	 * Actually shows the gameover: activates the loaded gameover scene and hides the regular UI
	 * */
	public void ShowGameover ()
	{
		Debug.Log ("GameOverControl: Actually showing gameover");
		TimeController.inst.Paused = true;
		// This activates the scene that HandleGameover started loading, so HandleGameover must
		// have run before this.
		ao.allowSceneActivation = true;
		alwaysThere.SetActive (false);
		if (debugTex != null)
		{
			debugTex.SetActive (false);
		}
		
		Game g = GameControl.inst.game;
		// Free games have no restart button, and the grid is repositioned so the remaining buttons
		// close the gap.
		if (g.IsFreeGame)
		{
			btRestart.gameObject.SetActive (false);
			gameoverButtons.Reposition ();
		}
		else
		{
			btRestart.gameObject.SetActive (true);
			gameoverButtons.Reposition ();
		}
		if (NetworkTools.IsNetworkGame)
		{
			if (goinfo.won)
			{
				DormeZaNetworkManager.MyPlayer.GameoverIWin (goinfo);
			}
			else
			{
				DormeZaNetworkManager.MyPlayer.GameoverILose (goinfo);
			}
		}
		// While this flag is set, any key press or the 30 second timeout switches to the gameover
		// window, whichever comes first.
		checkForGameover = true;
		StartCoroutine (HandleGameoverDelayedActions ());
		MasterAudio.ChangePlaylistByName (goinfo.won ? "gameoverwon" : "gameoverlost", true);
	}
	
	IEnumerator HandleGameoverDelayedActions ()
	{
		gameoverPressanykey.SetActive (true);
		
		yield return new WaitForSeconds (3);
		// The flag is checked after each wait because a key press may already have opened the
		// window.
		if (checkForGameover)
		{
			TweenAlpha.Begin (gameoverPressanykey, 5f, 1);
		
			yield return new WaitForSeconds (30);
			if (checkForGameover)
			{
				DisplayGameoverScreen ();
			}
		}
	}

	/**
	 * Switch to the gameover window
	 * */
	void DisplayGameoverScreen ()
	{
		// Clearing the flag first stops Update and the pending coroutine from opening the window a
		// second time.
		checkForGameover = false;
		gameoverWindow.SetActive (true);
		gameoverPressanykey.SetActive (false);
	}

	void Update ()
	{
		if (checkForGameover && Input.anyKeyDown)
		{
			DisplayGameoverScreen ();
		}
	}

	public void GameOverSceneLoaded (GameOverSceneControl gosc)
	{
		gosc.ShowScene (goinfo.won, -1);
	}
}
