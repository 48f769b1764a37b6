using System.Collections.Generic;
using IndustryModel;
using UnityEngine;

/// <summary>
/// Joins the model's localisation (IndustryModel.Loca) to the player's language setting: finds the
/// language files in the data folder, loads the chosen one and switches languages at run time.
/// </summary>
public static class LocaControl
{
	/// <summary>
	/// Ids of the language files found (e.g. "en" for en.xml).
	/// </summary>
	public static string[] langAvail = new string[0];

	/// <summary>
	/// Reading gives the active language; setting loads and applies it, stores it in the settings
	/// and relocalises the open UI.
	/// </summary>
	public static string Language
	{
		get
		{
			return Loca.lang;
		}
		set
		{
			Apply(value);
			PersistentDataController.Lang = Loca.lang;
			foreach(UIRoot root in UIRoot.list)
				root.gameObject.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Must run after PersistentDataController.Load, which picks the language.
	/// </summary>
	public static void InitLanguage()
	{
		Loca.InitRepo();
		langAvail = new List<string>(Loca.languageRepo.Keys).ToArray();
		Apply(PersistentDataController.Lang);
	}

	/// <summary>
	/// A language without a file falls back to the first one available.
	/// </summary>
	private static void Apply(string lang)
	{
		if(!Loca.languageRepo.ContainsKey(lang))
		{
			Debug.LogWarning("LocaControl: no language file for '" + lang + "', using " + langAvail[0]);
			lang = langAvail[0];
		}
		Loca.lang = lang;
		if(Loca.languageRepo[lang].Count == 0)
			Loca.LoadDataFile(lang);
	}
}
