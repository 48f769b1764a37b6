/*
 * Scene coordinator reached through the static _i. ShowCompanyScene loads the HQ or a field scene
 * behind the loading screen, then FinalizeSceneLoad shows the right scene, registers its camera
 * control and applies logos and quality settings. A static map from progress type to SceneProgress
 * lets game code switch visible build levels by type. The static loading property stores the time
 * controller's pause state when loading begins and writes it back when loading ends.
 */
using UnityEngine;
using System.Collections.Generic;
using IndustryModel.Data;
using IndustryModel.Tool;
public class SceneManager : MonoBehaviour {
	public SceneCamControllerInput scci;
	public SceneCamControl camControl;
	public static SceneManager _i;
	public BuildMode buildMode;
	public HQSceneControl hqscene;
	public FieldSceneControl cscene;
	public WorldMapControl worldMap;
	public CompanyController compcont;
	public GOPool buildingTooltipPool;
	
	/// <summary>
	/// Each enable starts a fresh progress map, discarding any entries registered before this runs.
	/// </summary>
	private void OnEnable(){
		progress = new Dictionary<CompanySite.ProgressType, SceneProgress>();
		_i = this;
	}
	private static bool load = true;
	
	public static Dictionary<CompanySite.ProgressType,SceneProgress> progress;
	private static int cspeed;
	
	/// <summary>
	/// Setting true stores the current pause state (1 when paused), and setting false writes it
	/// back, so a game paused before loading stays paused afterwards. The flag starts as true.
	/// </summary>
	public static bool loading {
		get {
			return SceneManager.load;
		}
		set {
			if(value){
				if(TimeController.inst!=null)
					cspeed = (TimeController.inst.Paused?1:0);
			} else {
				if(TimeController.inst!=null)
					TimeController.inst.Paused = (cspeed==1);
			}
			SceneManager.load = value;
		}
	}
	
	/// <summary>
	/// A later registration for the same type replaces the earlier one.
	/// </summary>
	public static void RegisterProgress(SceneProgress sc){
		if(progress==null)progress = new Dictionary<CompanySite.ProgressType, SceneProgress>();
		progress[sc.type] = sc;
	}
	
	public static void UnregisterProgress(SceneProgress sc){
		if(progress==null)progress = new Dictionary<CompanySite.ProgressType, SceneProgress>();
		// Removes the entry only if it still points to this instance, so a replaced component that
		// disables later does not remove its successor.
		if(progress.ContainsKey(sc.type) && progress[sc.type]==sc)progress.Remove(sc.type);
	}
	
	/// <summary>
	/// Types with no registered SceneProgress are ignored; the same holds in SetLevelset.
	/// </summary>
	public static void SetProgress(CompanySite.ProgressType pt, int val){
		if(progress.ContainsKey(pt))progress[pt].SetProgressLevel(val);
		
	}
	
	public static void SetLevelset(CompanySite.ProgressType pt, int val){
		if(progress.ContainsKey(pt))progress[pt].SetActiveSet(val);
		
	}
	
	/// <summary>
	/// Goes through the static instance, so it needs _i to have been set in OnEnable.
	/// </summary>
	public static void RegisterSceneCam(SceneCamControl scc){
		_i.scci.scc = scc;
		_i.camControl = scc;
		_i.buildMode.SetBuildingPlacement(scc.bp);
		if(scc.bp.minimap!=null)
			AnchorMinimap.UpdateMinimap(scc.bp.minimap);
		
		UpdateHeatmapSettings();
	}
	
	public static void UpdateHeatmapSettings(){
		if(_i!=null && _i.scci.scc!=null)
			_i .scci.scc.bp.UpdateHeatmapSettings();
	}
	void PrepareLoadScene(){
		UICraftyTooltip.HideTooltip();
		buildingTooltipPool.DeactivateAll();
	}
	
	public System.Collections.IEnumerator ShowCompanyScene(Company cc, bool loadScene = true)
	{
		LoadScreenController load = MCP.i.Loading;
		load.Progress = 0;
		load.Show();
		compcont.ccReady = false; // only when set to true after loading, things like buidling is finished (for plannings at least) - is done
		PrepareLoadScene();
		Debug.Log("SceneMan.ShowCompScene: Preparing to Load Scene");
		if(loadScene){		
			if(cc is MainCompany){
				if(hqscene==null){
					yield return StartCoroutine(LoadHQScene());
					// After the load finishes, waits frame by frame until hqscene has been
					// assigned.
					while(hqscene==null){ yield return new WaitForEndOfFrame(); }
				}
			}else{
				// A field scene is loaded only when none is present or it belongs to another
				// company. cscene is cleared first so the wait below waits for the new scene's
				// reference.
				if(cscene==null || cscene.cc!=cc){
					Debug.Log("SceneMan.ShowCompScene: Loading CompanyScene " + cc.site.Scene);
					cscene = null;
					yield return StartCoroutine(LoadCompanyScene(cc.site.Scene));
					Debug.Log("SceneMan.ShowCompScene: Loading done, waiting for cscene to become NOT null (currently is " + cscene + ")");
					while(cscene==null){ yield return new WaitForEndOfFrame(); }
					Debug.Log("SceneMan.ShowCompScene: DONE, cscene is " + cscene);
				}
			}
		} else{
			// Without loading, the bar is set full and the call only waits until a scene of the
			// right kind exists.
			load.Progress = 1;
			Debug.Log("SceneMan.ShowCompScene: Not loading any scene, still waiting for according cscene to become valid");
			while((cc is MainCompany && hqscene==null) || (!(cc is MainCompany) && cscene==null) ){ yield return new WaitForEndOfFrame(); }
			Debug.Log("SceneMan.ShowCompScene: Wait is over");
		}
		// The extra frames let the shown scene settle before the loading screen hides and
		// loading=false restores the pause state.
		yield return StartCoroutine(FinalizeSceneLoad());
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Debug.Log("ScenMan.ShowCompScene: Hiding Loading Screen");
		load.Hide();
		loading = false;
	}
	
	System.Collections.IEnumerator FinalizeSceneLoad(){
		// The scene to show is chosen from the game's current company, not from the company passed
		// to ShowCompanyScene.
		bool viewingHQ = IndustryModel.GameControl.inst.game.CurrentCompany is MainCompany;
		
		
		if(viewingHQ){
			Debug.Log("ScenMan.Finalize: Trying to show hqscene");
			if(cscene!=null) cscene.Hide();
			hqscene.Show();
		} else{
			Debug.Log("SceneMan: Trying to show cscene, it is " + cscene);
			cscene.Show();
			if(hqscene!=null) hqscene.Hide();
		}
		yield return new WaitForEndOfFrame();
		
		//find the back scene camera control and register it
		GameObject go = GameObject.FindGameObjectWithTag("BackSceneControl");
		if(go!=null){
			SceneCamControl scc = go.GetComponent<SceneCamControl>();
			if(scc!=null){
				RegisterSceneCam(scc);
				scc.bp.UpdateHeatmapTexture(true);
				
				scc.bp.ReconnectTooltips(buildingTooltipPool);
			}
				
		}
		
		compcont.InitCompanyScene();
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// Every object with this tag gets the generated logo texture on its shared material, which
		// also changes other renderers using that material.
		GameObject[] logos = GameObject.FindGameObjectsWithTag("firmenlogo");
		foreach(GameObject l in logos){
			MeshRenderer mr = l.GetComponent<MeshRenderer>();
			if(mr!=null){
				mr.sharedMaterial.mainTexture = MCP.i.logogen.logotex;
			}
		}
		
		PersistentDataController.ApplyQualityLevel();
		//hack out the world map
		worldMap.Hide();
	}
	
	System.Collections.IEnumerator LoadCompanyScene(string which){
		LoadScreenController load = MCP.i.Loading;
		load.tGameLoad.LangKey = "loadingfield";
		
		
		yield return new WaitForSeconds(1);
		yield return new WaitForEndOfFrame();
		AsyncOperation loadLevel = Application.LoadLevelAsync(which);
		if(loadLevel==null){
			Dialog.Show("PANIC: Failed loading level " + which, null);
			yield break;
		}
		loadLevel.allowSceneActivation = false;
		// With allowSceneActivation false, async progress stops at 0.9, so the bar follows it up
		// to 0.9 before activation is allowed.
		while (loadLevel.progress < 0.9f) {
			load.Progress = loadLevel.progress;
			yield return new WaitForEndOfFrame();
		}
		load.Progress = 0.9f;
		yield return new WaitForEndOfFrame();
		
		loadLevel.allowSceneActivation = true;
		
		yield return new WaitForEndOfFrame();
		load.Progress = 1;
	}
	
	System.Collections.IEnumerator LoadHQScene(){
		LoadScreenController load = MCP.i.Loading;
		load.Progress = 0;
		load.Show();
		load.tGameLoad.LangKey = "loadinghq";
		yield return new WaitForEndOfFrame();yield return new WaitForEndOfFrame();
		// The HQ scene is loaded additively, on top of the scenes already open, unlike field
		// scenes.
		AsyncOperation loadLevel = Application.LoadLevelAdditiveAsync("oil_hq");
		if(loadLevel==null){
			Dialog.Show("PANIC: Failed loading level oil_hq", null);
			yield break;
		}
		loadLevel.allowSceneActivation = false;
		while (loadLevel.progress < 0.9f) {
			load.Progress = loadLevel.progress;
			yield return new WaitForEndOfFrame();
		}
		load.Progress = 0.9f;
		yield return new WaitForEndOfFrame();
		
		loadLevel.allowSceneActivation = true;
		
		yield return new WaitForEndOfFrame();
		load.Progress = 1;
	}
}
