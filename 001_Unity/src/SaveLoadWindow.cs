using System.Collections.Generic;
using System.IO;
using UnityEngine;
using IndustryModel;
using IndustryModel.Data;
using IndustryModel.Tool;

/// <summary>
/// Lists the savegames of the personal save folder, newest first: to load one, to save the running
/// game under a name, or to delete one. In the main menu a loaded game starts through MainMenu, in
/// game through MCP.
/// </summary>
public class SaveLoadWindow : BaseWindow {
	public Translate headline;
	public UIGrid grid;
	public GameObject entryPrefab;
	public UIScrollView scrollview;

	/// <summary>
	/// The row with the name input, shown in save mode only.
	/// </summary>
	public GameObject saveRow;
	public UIInput inpName;

	/// <summary>
	/// Loads the selected save, or saves under the name given.
	/// </summary>
	public UIButton btAction;
	public Translate tAction;

	/// <summary>
	/// File name of the monthly autosave in the save folder.
	/// </summary>
	private const string AutosaveFile = "autosave.igame";

	private bool saveMode;
	private List<SaveGameEntry> entries = new List<SaveGameEntry>();
	private SaveGameEntry selected;
	private UICenterOn centeron;

	protected override void Start() {
		base.Start();
		centeron = scrollview.GetComponent<UICenterOn>();
		EventDelegate.Add(btAction.onClick, HandleAction);
	}

	public void ShowLoad() {
		saveMode = false;
		Show();
	}

	public void ShowSave() {
		saveMode = true;
		Show();
		inpName.value = GameControl.inst.game.caption;
	}

	public override void Show() {
		base.Show();
		headline.LangKey = saveMode ? "saveload_headline_save" : "saveload_headline_load";
		tAction.LangKey = saveMode ? "caption_save" : "caption_load";
		saveRow.SetActive(saveMode);
		UpdateList();
	}

	/// <summary>
	/// Saves the running game to the autosave file, keeping the game's own caption.
	/// </summary>
	public void DoAutosave() {
		Game g = GameControl.inst.game;
		// Saving sets the caption of the game in memory, which the player's next save offers.
		string caption = g.caption;
		GameControl.inst.Save(GlobalTools.PersonalPath("save") + AutosaveFile, Loca.Get("saveload_autosave"));
		g.caption = caption;
	}

	/// <summary>
	/// Fills the rows from the save folder, newest first; rows are reused, spare ones hidden.
	/// </summary>
	void UpdateList() {
		List<SaveGameFile> files = new List<SaveGameFile>(GameControl.inst.ReadSavegameFolder(GlobalTools.PersonalPath("save"), "igame", false));
		files.Sort(delegate (SaveGameFile f1, SaveGameFile f2) {
			return f2.FileDate.CompareTo(f1.FileDate);
		});
		int i = 0;
		for (; i < files.Count; i++) {
			SaveGameEntry e;
			if (i < entries.Count) {
				e = entries[i];
				e.gameObject.SetActive(true);
			} else {
				e = NGUITools.AddChild(grid.gameObject, entryPrefab).GetComponent<SaveGameEntry>();
				e.centeron = centeron;
				e.EntryClicked += Select;
				e.EntryDoubleClicked += HandleDoubleClick;
				e.DeleteEntry += HandleDelete;
				entries.Add(e);
			}
			// The grid orders its rows by name.
			e.name = "SaveGame " + i.ToString("D3");
			e.SaveFile = files[i];
			e.IsLast = (i == files.Count - 1);
		}
		for (; i < entries.Count; i++) {
			entries[i].gameObject.SetActive(false);
		}
		Select(null);
		grid.repositionNow = true;
		scrollview.ResetPosition();
	}

	/// <summary>
	/// Marks a row as chosen; in save mode its caption goes into the name input, to save over it.
	/// </summary>
	void Select(SaveGameEntry e) {
		selected = e;
		foreach (SaveGameEntry en in entries) {
			en.Select(en == e);
		}
		if (saveMode && e != null) {
			inpName.value = e.SaveFile.GameCaption;
		}
	}

	void HandleDoubleClick(SaveGameEntry e) {
		Select(e);
		HandleAction();
	}

	/// <summary>
	/// The row has asked for confirmation already.
	/// </summary>
	void HandleDelete(SaveGameEntry e) {
		e.SaveFile.Delete();
		UpdateList();
	}

	void HandleAction() {
		if (saveMode) {
			Save();
		} else if (selected != null) {
			Load(selected.SaveFile.FilePath);
		}
	}

	/// <summary>
	/// Saves under the name given: over the selected save while its caption is kept, else to a file
	/// named after the caption.
	/// </summary>
	void Save() {
		string caption = inpName.value.Trim();
		if (caption.Length == 0) {
			return;
		}
		string path;
		if (selected != null && selected.SaveFile.GameCaption == caption) {
			path = selected.SaveFile.FilePath;
		} else {
			string fn = caption;
			foreach (char c in Path.GetInvalidFileNameChars()) {
				fn = fn.Replace(c, '_');
			}
			path = GlobalTools.PersonalPath("save") + fn + ".igame";
		}
		GameControl.inst.Save(path, caption);
		Hide();
	}

	void Load(string path) {
		Hide();
		if (MainMenu.i != null) {
			MainMenu.i.LoadGameFile(path);
		} else {
			MCP.i.StartCoroutine(MCP.i.LoadGame(path));
		}
	}
}
