using UnityEngine;

/// <summary>
/// A site button on the region window's map. Its colour tells the site's state: the survey level
/// reached, or owned by the player, by another company, or shut down. RegionWindow reads the site
/// index from the first two characters of the button's name.
/// </summary>
public class RegionButton : MonoBehaviour
{
	public UIButton bt;
	public UISprite spButton;

	/// <summary>
	/// Shown while the site is the selected one.
	/// </summary>
	public GameObject selection;

	public Color colOwn = Color.green;
	public Color colOccupied = Color.red;
	public Color colShutdown = Color.gray;

	/// <summary>
	/// By survey level: not surveyed, then surveys 1 to 3.
	/// </summary>
	public Color[] colSurvey = { Color.white, new Color(1f, 0.9f, 0.6f), new Color(1f, 0.75f, 0.3f), new Color(1f, 0.55f, 0f) };

	public void DoSelect(bool s)
	{
		selection.SetActive(s);
	}

	public void SetColorCompany(bool own, bool active)
	{
		if (!active)
			SetColor(colShutdown);
		else
			SetColor(own ? colOwn : colOccupied);
	}

	public void SetColorSurvey(int level)
	{
		SetColor(colSurvey[Mathf.Clamp(level, 0, colSurvey.Length - 1)]);
	}

	void SetColor(Color c)
	{
		spButton.color = c;
		// When the button tints this sprite, its normal colour has to follow, or the next hover
		// brings back the old one.
		if (bt.tweenTarget == spButton.gameObject)
			bt.defaultColor = c;
	}
}
