using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

using IndustryModel.Data;
using IndustryModel.Tool;
using IndustryModel.Setup;





namespace IndustryModel {
	/// <summary>
	/// GameControl is for all things Game related (such as serialization/deserialiation, controlling game flow)
	/// </summary>
	public class GameControl {

		private static GameControl _i;
		public static GameControl inst {
			get {
				// The instance is created on first access without locking.
				if (_i == null)
					_i = new GameControl();
				return _i;
			}
		}
		public Game game;
		public bool SteamCloud;
		public AquireFileStream ReadFile;
		public AquireFileStream WriteFile;
		public AquireFileList FileList;
		public EmptyCall OperationDone;

		private static BaseScenario overridescenario;

        private Stream GetReadStream(string path) {
			Stream strm = null;
            // Paths without '/' go to ReadFile first. A backslash path also has no '/'. A null
            // result or a path containing '/' falls back to the file system.
            if (path.Contains("/") == false && ReadFile != null) {
                strm = ReadFile(path);
            }
            if (strm == null) {
                // ReadAllBytes releases the file at once, and the returned stream lives in memory.
                strm = new MemoryStream(File.ReadAllBytes(path));
            }
            return strm;
		}
		
        private Stream GetWriteStream(string path) {
            // When WriteFile is set it receives every path, unlike reads.
            if (WriteFile != null) { 
                return WriteFile(path);
            } else {
                // FileMode.Create truncates an existing file.
                return new FileStream(path, FileMode.Create);
            }
		}

		public static BaseScenario CurrentScenario {
			get {
				// An override wins, and setting null removes it. Without one, this throws until a
				// game with a scenario is loaded.
				if (overridescenario != null)
					return overridescenario;
				if (inst != null && inst.game != null && inst.game.scenario != null)
					return inst.game.scenario.CurrentScenario;
				throw new Exception("CurrentScenario not sufficiently initialized");
			}
			set {
				overridescenario = value;
			}
		}


		/// <summary>
		/// Save the current game (serialize to Gamedata XML)
		/// </summary>
		/// <param name="path">full path to the savegame file</param>
		/// <param name="savename">savename to write for this game</param>
		public void Save(string path, string savename) {
			GlobalTools.LogInfo("GameControl:  Saving Game to " + path);
			var writer = GetWriteStream(path);

			// This also changes the caption of the game kept in memory.
			game.caption = savename;
			var serializer = new XmlSerializer (typeof(Game));

			var writerxml = new XmlTextWriter (writer, System.Text.Encoding.UTF8);
			writerxml.Formatting = Formatting.Indented;
			writerxml.Indentation = 1;
			writerxml.IndentChar = '\t';

			try {
				serializer.Serialize(writerxml, this.game);
			} finally {
				// Closing flushes the XML and closes the underlying stream.
				writerxml.Close();
			}


		}

		/// <summary>
		/// Load a savegame via deserialization
		/// </summary>
		/// <param name="stream">stream holding the savegame to load.</param>
		/// <param name="execOnLoaded">Execute the OnLoad functions after deserializing data</param>
		/// <param name="forceScenario">OPTION Force a different Scenario on this game</param>
		public void Load(System.IO.Stream stream, bool execOnLoaded = true, string forceScenario = "") {
			XmlSerializer deserializer = new XmlSerializer (typeof(Game));
			var reads = (Game)deserializer.Deserialize (stream);
			// The stream is closed here, so callers cannot reuse it. Disposing it again in a using
			// block is allowed.
			stream.Close ();
			Load (reads, execOnLoaded, forceScenario);
		}

		public void Load(Game g, bool execOnLoaded = true, string forceScenario = "") {
			this.game = g;
			if (!String.IsNullOrEmpty (forceScenario)) {
				// The forced scenario is set before the load hooks run, so they see it.
				this.game.scenario.ScenarioID = forceScenario;
			}
			if (execOnLoaded)
				this.game.OnLoaded ();
			else
				this.game.OnLoadedData ();
		}

		public void Load(string path, bool execOnLoaded = true, string forceScenario = "") {
			GlobalTools.LogInfo("GameControl: Loading Game from " + path);
			using (var strm = GetReadStream (path)) {
				Load (strm, execOnLoaded, forceScenario);
			}
			// This rename only happens when loading from a path, not from a stream or a Game.
			if (this.game.caption == "customscenariostart")
				this.game.caption = "custom";
		}
		/// <summary>
		/// read a all Savegame files in a folder
		/// </summary>
		/// <returns>The savegame folder.</returns>
		/// <param name="path">path to folder</param>
		/// <param name="dateonly">the savefiles have the Game Date in their path - read that</param>
		public SaveGameFile[] ReadSavegameFolder(string path, string extension = "igame", bool dateonly = false) {
			List<SaveGameFile> savegamelist = new List<SaveGameFile>();
			string[] files;
			string[] remotefiles = null;
			// With FileList set, its names are listed first and the directory scan is merged
			// afterwards. Directory.GetFiles throws if the folder is missing.
			if (FileList != null) {
				files = FileList(true);
				remotefiles = Directory.GetFiles(path, "*."+extension);
			} else {
				files = Directory.GetFiles(path, "*." + extension);
			}
			foreach (var f in files) {
				try {
					SaveGameFile folder_entry = new SaveGameFile(f, dateonly);
					savegamelist.Add(folder_entry);
				} catch (Exception e) {
					GlobalTools.LogError("Error reading Savegame File " + f + ":\n" + e.Message);
				}
			}
			if (remotefiles != null) {
				foreach (var f in remotefiles) {
					try {
						SaveGameFile folder_entry = new SaveGameFile(f, dateonly);
						int index = -1;
						for (int i = 0; i < savegamelist.Count; i++) {
							// A match needs the same file name and the same caption.
							if (Path.GetFileName(savegamelist[i].FilePath) == Path.GetFileName(folder_entry.FilePath)
								&& savegamelist[i].GameCaption == folder_entry.GameCaption) {
								index = i;
								break;
							}
						}
						if (index > -1) {
							//file with same name in same folder but newer
							if (folder_entry.FileDate > savegamelist[index].FileDate.AddDays(1))
								savegamelist[index] = folder_entry;
						} else {
							savegamelist.Add(folder_entry);
						}
					} catch (Exception e) {
						GlobalTools.LogError("Error reading Savegame File " + f + ":\n" + e.Message);
					}
				}
			}
			return savegamelist.ToArray();
		}

		/// <summary>
		/// Set the starting position of a player's headquarters on a specific site
		/// </summary>
		/// <returns>The company placed on the starting site.</returns>
		/// <param name="region">Region.</param>
		/// <param name="siteid">Siteid.</param>
		public IndustryModel.Data.Company SetStartingPosition(string region, int siteid, string plname = "") {
			// An empty plname uses game.HQ. Otherwise the named player's HQ is used.
			if (String.IsNullOrEmpty (plname))
				return this.game.HQ.SetStartSite (this.game, region, siteid);
			else
				return this.game.GetHQ(plname).SetStartSite (this.game, region, siteid);
		}

		public delegate System.IO.Stream AquireFileStream(string path);
		public delegate string[] AquireFileList(bool failover = true);
		public delegate void EmptyCall();

    }
}
