using System;
using System.Collections;
using System.IO;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Tool;
using UnityEngine;

/// <summary>
/// Carries the game to start into the "mainui" scene, where MCP finds it by the tag "LGC". There
/// DoLoad loads the game file (a leading [GDD] stands for the data folder) or takes the game
/// prepared in memory, and the current company's scene, behind the loading screen, and raises
/// OnFinalize; then the object goes.
/// </summary>
public class LoadGameControl : MonoBehaviour
{
	public string filename;
	public string scenarioID;
	/// <summary>
	/// Load nothing: the game already in GameControl gets its UI.
	/// </summary>
	public bool justUI;
	[NonSerialized]
	public LoadScreenController Loading;

	public event Action OnFinalize;

	private Game game;
	private byte[] rawGame;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void SetGame(Game g)
	{
		game = g;
	}

	public void SetGameRaw(byte[] data)
	{
		rawGame = data;
	}

	public IEnumerator DoLoad()
	{
		Loading.Show();
		Loading.Progress = 0f;
		// One frame so the loading screen is drawn before the blocking load.
		yield return new WaitForEndOfFrame();
		if(!justUI)
		{
			if(game != null)
				GameControl.inst.Load(game, true, scenarioID);
			else if(rawGame != null)
				GameControl.inst.Load(new MemoryStream(rawGame), true, scenarioID);
			else
				GameControl.inst.Load(filename.Replace("[GDD]", GlobalTools.DataDir), true, scenarioID);
		}
		// The current company's scene, which SceneManager waits for: the HQ beside the UI, a field
		// in place of the loaded scenes.
		Company cc = GameControl.inst.game.CurrentCompany;
		if(cc != null)
		{
			AsyncOperation op = cc is MainCompany ? Application.LoadLevelAdditiveAsync("oil_hq") : Application.LoadLevelAsync(cc.site.Scene);
			while(!op.isDone)
			{
				Loading.Progress = op.progress;
				yield return null;
			}
		}
		Loading.Progress = 1f;
		yield return new WaitForEndOfFrame();
		if(OnFinalize != null)
			OnFinalize();
		Destroy(gameObject);
	}

	/// <summary>
	/// Starts the scenario anew from inside the game, as MCP.LoadGame does for a save.
	/// </summary>
	public static void LoadScenario(string scenarioId)
	{
		GameObject go = new GameObject("LGC");
		go.tag = "LGC";
		LoadGameControl lgc = go.AddComponent<LoadGameControl>();
		lgc.scenarioID = scenarioId;
		lgc.filename = BaseGameData.inst.scenario[scenarioId].GameFile;
		DontDestroy.ClearToDestroy();
		Application.LoadLevel("mainui");
	}
}
