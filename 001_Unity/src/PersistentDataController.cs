/*
 * Holds the player's settings as static fields and moves them to and from PlayerPrefs. Load builds
 * the four settings objects on its first call, and each reads its own keys in its constructor;
 * Load then resolves the language. Save writes every object back and flushes PlayerPrefs.
 * ApplyQualityLevel reads the loaded video settings, so Load has to run before it. It pushes them
 * into Unity's quality, frame-rate and resolution settings, the back-scene camera's effects and
 * the terrains tagged Terrain.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System.Text;
using System;

public class PersistentDataController {
	
	public static SoundSettings soundset;
	public static VideoSettings video;
	public static ScoreStore score;
	public static GeneralSettings general;

	private static string lng;
	/// <summary>
	/// Setting the language stores it in PlayerPrefs at once, without waiting for Save.
	/// </summary>
	public static string Lang { get { return lng; } set { lng = value; PlayerPrefs.SetString("settings_language", lng); } }

	public static void Load() {
		// The four objects are created together, so a non-null soundset means all of them exist. A
		// second Load keeps them as they are and only rereads the language.
		if (soundset==null) {
			soundset = new SoundSettings();
			video = new VideoSettings();
			score = new ScoreStore();
			general = new GeneralSettings();
		}
		string lan = PlayerPrefs.GetString("settings_language", "default" );
		// The stored value "default" means no language has been chosen. With Steamworks ready, the
		// Steam game language is mapped to a short code, e.g. "german" to "de", and anything
		// unmapped falls back to "en". Without Steamworks the language is "en", and any other
		// stored value is used as is.
		if (lan=="default" && SteamWorks.Ready) {
			lan = SteamApps.GetCurrentGameLanguage();
			switch (lan) {
			case "german": lng = "de"; break;
			case "french": lng = "fr"; break;
			case "russian": lng = "ru"; break;
			case "spanish": lng = "sp"; break;
			default: Debug.Log ("Didn't find a language definition for Steam's '"+lan+"', defaulting to english"); lng = "en"; break;
			}
		} else if (lan=="default") lng="en";
		else lng = lan;
	}
	
	/// <summary>
	/// Each argument left at -1 takes the matching value from the stored video settings, so a
	/// caller can override single options. For example, ApplyQualityLevel(0) applies level 0 with
	/// the stored frame rate, anti-aliasing, vsync and depth of field.
	/// </summary>
	public static void ApplyQualityLevel( int which = -1, int framerate=-1, int aa=-1, int vsync=-1, int dof=-1 ) {
		if (which==-1) which = video.quality;
		Application.targetFrameRate = (framerate==-1) ? video.targetframerate : framerate;
		QualitySettings.SetQualityLevel(which);
		QualitySettings.antiAliasing = (aa==-1) ? video.antialias : aa;
		QualitySettings.vSyncCount = (vsync==-1) ? video.vsync : vsync;
		bool domdof = (dof==-1) ? video.dof==1 : dof==1;
		// The resolution is changed only when the display's current resolution is narrower or
		// lower than the stored one; otherwise the screen size is left alone.
		if (Screen.currentResolution.width<video.width || Screen.currentResolution.height<video.height)
			Screen.SetResolution( video.width, video.height, video.fullscreen );
		
		// Camera effects and terrains are adjusted only when the scene has a BackSceneControl
		// object with a SceneCamControl; otherwise the method stops after the global settings.
		GameObject bts = GameObject.FindGameObjectWithTag("BackSceneControl");
		if (bts==null) return;
		SceneCamControl scc = bts.GetComponent<SceneCamControl>();
		if (scc==null) return;
		Camera cam = scc.cam.GetComponent<Camera>();
		if (cam!=null) {
			Behaviour be;
			// Effects are looked up by component type name, and missing ones are skipped. SSAO
			// runs only at quality 2 and above, and post-effect anti-aliasing only from quality 1
			// when hardware anti-aliasing is off.
			be = cam.GetComponent("DepthOfField") as Behaviour;
			if (be!=null) be.enabled = domdof;
			be = cam.GetComponent("SSAOEffect") as Behaviour;
			if (be!=null) be.enabled = which>=2;
			be = cam.GetComponent("AntialiasingAsPostEffect") as Behaviour;
			if (be!=null) be.enabled = which>=1 && QualitySettings.antiAliasing==0;
		}
		
		GameObject[] terrains = GameObject.FindGameObjectsWithTag("Terrain");
		foreach (GameObject terr in terrains) {
			Terrain t = terr.GetComponent<Terrain>();
			if (t!=null) {
				bool issmall = t.name.StartsWith("HQ"); // small terrain tile around HQ
				// Level 0 turns detail objects off and keeps base maps close, and level 1 uses
				// middle distances. Any level above 1 uses the last set of values. A tile whose
				// name starts with HQ gets its own base-map distance.
				if (which==0) {
					t.basemapDistance = issmall ? 100 : 500;
					t.treeDistance = 200f;
					t.detailObjectDistance = 0;
				} else if (which==1) {
					t.basemapDistance = issmall ? 2000 : 900;
					t.treeDistance = 2000f;
					t.detailObjectDistance = 80;
				} else {
					t.basemapDistance = issmall ? 2500 : 1000;
					t.treeDistance = 2000f;
					t.detailObjectDistance = 200;
				}
			}
		}
	}

	/// <summary>
	/// Without a prior Load the settings objects are null and only a warning is logged. PlayerPrefs
	/// is still flushed, which keeps any language written through Lang.
	/// </summary>
	public static void Save() {
		if (soundset!=null) {
			soundset.Save();
			video.Save();
			score.Save();
			general.Save();
		} else
			Debug.LogWarning("PersistentDataController: NOT saving anything complex!");

		Debug.Log("PersistentData: Saving PlayerPrefs");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Gameplay, window and network preferences; the three ap flags share one packed integer key.
	/// </summary>
	public class GeneralSettings {
		public int menuAnim;
		public bool apStorage;
		public bool apBreakdownAcc;
		public bool apBank;
        public int normalSpeed;
        public int fastSpeed;
		public int heatmap; // BITFLAGS! 1:minimap, 2:mainmap
		public string networkGameName;
		public string networkChatName;
		public string lastversion;
		public Vector3 winpos;
		public Vector3 helppos;
		
		public bool ShowMinimap { get { return (heatmap&1)>0; } }
		public bool ShowMainmap { get { return (heatmap&2)>0; } }

		public GeneralSettings() {
			Load();
		}
		
		public void Load() {
			// The flags are bits 2, 4 and 8 of settings_general. Bit 1 is not read, so the default
			// 1 turns all three off.
			int general = PlayerPrefs.GetInt("settings_general",1);
			menuAnim = PlayerPrefs.GetInt("settings_menuanim",2);
			apStorage = (general&2)>0;
			apBreakdownAcc = (general&4)>0;
			apBank = (general&8)>0;
			lastversion = PlayerPrefs.GetString("lastversion");
			// Window positions store only x and y; z stays 0.
			winpos = new Vector3(PlayerPrefs.GetFloat("settings_win_x",0f),PlayerPrefs.GetFloat("settings_win_y",160f));
			helppos = new Vector3(PlayerPrefs.GetFloat("settings_help_x",400f),PlayerPrefs.GetFloat("settings_help_y",160f));
			networkChatName = PlayerPrefs.GetString("networkChatName",String.Empty);
			// An empty stored chat name is replaced by the Steam persona name when Steamworks is
			// ready, else by the operating-system user name.
			if (String.IsNullOrEmpty(networkChatName)) {
				if (SteamWorks.Ready)
					networkChatName = SteamFriends.GetPersonaName();
				else
					networkChatName = Environment.UserName;
			}
			networkGameName = PlayerPrefs.GetString("networkGameName","game");
            normalSpeed = PlayerPrefs.GetInt("settings_gamespeed", 2);
            fastSpeed = PlayerPrefs.GetInt("settings_gamespeedff", 1);
			// The default 3 sets both bits, so the heatmap shows on the minimap and on the main
			// map.
			heatmap = PlayerPrefs.GetInt("settings_heatmap", 3);
		}
		
		public void Save() {
			// Packs the flags back into the same bits, e.g. apStorage and apBank set give 2 + 8 =
			// 10.
			int general = 0;
			general += apStorage ? 2 : 0;
			general += apBreakdownAcc ? 4 : 0;
			general += apBank ? 8 : 0;
			PlayerPrefs.SetInt("settings_general",general);
			PlayerPrefs.SetInt("settings_menuanim", menuAnim);
			// Saving also records the running GameVersion.ver as the last version.
			lastversion = GameVersion.ver;
			PlayerPrefs.SetString("lastversion",lastversion);
			PlayerPrefs.SetString("networkChatName",networkChatName);
			PlayerPrefs.SetString("networkGameName",networkGameName);
			PlayerPrefs.SetFloat("settings_win_x",winpos.x);
			PlayerPrefs.SetFloat("settings_win_y",winpos.y);
			PlayerPrefs.SetFloat("settings_help_x",helppos.x);
			PlayerPrefs.SetFloat("settings_help_y",helppos.y);
            PlayerPrefs.SetInt("settings_gamespeed", normalSpeed);
            PlayerPrefs.SetInt("settings_gamespeedff", fastSpeed);
			PlayerPrefs.SetInt("settings_heatmap", heatmap);
		}
	}
	
	public class SoundSettings {
		public float master;
		public float ui;
		public float music;
		
		public SoundSettings() {
			Load();
		}
		
		public void Load() {
			master = PlayerPrefs.GetFloat("settings_volume_master", 1f);
			ui = PlayerPrefs.GetFloat("settings_volume_ui", 1f);
			music = PlayerPrefs.GetFloat("settings_volume_music", 0.5f);
		}
		
		public void Save() {
			PlayerPrefs.SetFloat("settings_volume_master", master);
			PlayerPrefs.SetFloat("settings_volume_ui", ui);
			PlayerPrefs.SetFloat("settings_volume_music", music);
		}
	}
	
	public class VideoSettings {
		public int width;
		public int height;
		public bool fullscreen;
		public int vsync;
		public int quality;
		public int targetframerate;
		public int antialias;
		public int dof;
		public int autoquality;
		
		public VideoSettings() {
			Load();
		}
		
		public void Load() {
			// The stored size defaults to the display's current resolution and is raised to at
			// least 1024 x 600.
			width = PlayerPrefs.GetInt("settings_video_width", Screen.currentResolution.width);
			height = PlayerPrefs.GetInt("settings_video_height", Screen.currentResolution.height);
			if (width<1024) width = 1024;
			if (height<600) height = 600;
			fullscreen = PlayerPrefs.GetInt("settings_video_fullscreen", 1)==1;
			vsync = PlayerPrefs.GetInt("settings_video_vsync", 1);
			// Quality defaults to 2, or to 0 on graphics hardware with 512 MB or less. Depth of
			// field defaults to on only for the Windows player at quality 2.
			int auq = 2;
			if (SystemInfo.graphicsMemorySize<=512) auq = 0;
			quality = PlayerPrefs.GetInt("settings_video_quality", auq);
			dof = PlayerPrefs.GetInt("settings_video_dof", 
				(Application.platform==RuntimePlatform.WindowsPlayer && auq==2) ? 1 : 0);
			targetframerate = PlayerPrefs.GetInt("settings_video_targetframerate", 30);
			antialias = PlayerPrefs.GetInt("settings_video_antialias", 0);
			autoquality = PlayerPrefs.GetInt("settings_video_autoqual", 1);
		}
		
		public void Save() {
			PlayerPrefs.SetInt("settings_video_width", width);
			PlayerPrefs.SetInt("settings_video_height", height);
			PlayerPrefs.SetInt("settings_video_fullscreen", fullscreen ? 1 : 0);
			PlayerPrefs.SetInt("settings_video_vsync", vsync);
			PlayerPrefs.SetInt("settings_video_quality", quality);
			PlayerPrefs.SetInt("settings_video_targetframerate", targetframerate);
			PlayerPrefs.SetInt("settings_video_antialias", antialias);
			PlayerPrefs.SetInt("settings_video_dof", dof);
		}
	}
	
	/// <summary>
	/// High scores persisted as one string of name=value pairs, each ending with ';', e.g.
	/// "a=5;b=12;".
	/// </summary>
	public class ScoreStore {
		public Dictionary<string,int> store;
		
		public ScoreStore() {
			Load();
		}
		
		public void Load() {
			store = new Dictionary<string, int>();
			string rs = PlayerPrefs.GetString("highscore", string.Empty);
			// Empty segments are dropped, so an empty string gives an empty store. Entries whose
			// value is not an integer are skipped, and a repeated name keeps its last value.
			string[] entries = rs.Split(new char[]{';'},StringSplitOptions.RemoveEmptyEntries);
			foreach (string en in entries) {
				string[] keyval = en.Split(new char[]{'='},StringSplitOptions.RemoveEmptyEntries);
				int retval;
				if (Int32.TryParse(keyval[1], out retval)) 
					store[keyval[0]] = retval;
			}
		}
		
		public void Save() {
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string,int> entry in store) {
				sb.AppendFormat("{0}={1};",entry.Key,entry.Value);
			}
			PlayerPrefs.SetString("highscore", sb.ToString());
		}
	}
}
