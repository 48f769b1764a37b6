/*
 * Pops up an achievement panel. The string overload looks the ID up in the game's achievement
 * table, fills in the image and the translated texts, shows the window, plays the reward sound and
 * pauses game time.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using IndustryModel.Data;
using IndustryModel.Setup;
using IndustryModel.Tool;

/// <summary>
/// Shows an Achievement reward screen when an achievement is unlocked.
/// </summary>
public class AchievementWindow : BaseWindow {
	public UITexture AchImage;
	public Translate AchName;
	public Translate AchDescription;
	
	public static AchievementWindow inst;

    Achievement ach;

    public string AchievementClip = "Achievement";

	protected override void Start ()
	{
		base.Start();
		inst = this;
	}

	void UpdateAchievement()
	{
		Debug.Log("AchievementWin: Updating Achievement for ach " + ach.ID + " with Image " + ach.Image + " and Text " + ach.LangKey);
		// The texture is loaded from Resources under "achievement/" followed by the achievement's
		// Image name.
		AchImage.mainTexture = (Texture2D)Resources.Load("achievement/" + ach.Image, typeof(Texture2D));
		AchName.LangKey = ach.LangKey + "_name";
		AchDescription.LangKey = ach.LangKey + "_desc";
	}
	
	/// <summary>
	/// Only this overload plays the sound and pauses time. An unknown ID is only logged, and
	/// nothing is shown.
	/// </summary>
	public void ShowAchievement(string id)
	{
		Achievement a;
		if (BaseGameData.inst.achievement.TryGetValue(id, out a))
		{
			ShowAchievement(a);

			MasterAudio.PlaySoundAndForget(AchievementClip);
			TimeController.inst.Paused = true;
		}
		else
			GlobalTools.LogError("Did NOT find Achievement with ID " + id);
	}
	
	public void ShowAchievement(Achievement which)
	{
		ach = which;
		UpdateAchievement();
		Show();
	}
}
