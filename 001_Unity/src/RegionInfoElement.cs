using UnityEngine;

/// <summary>
/// One of the region window's modifiers (construction time, prices, maintenance, safety) as a level
/// sprite: 1 above the neutral 100 %, which costs more, 2 neutral, 3 below it, which costs less.
/// </summary>
public class RegionInfoElement : MonoBehaviour
{
	public UISprite spLevel;

	/// <summary>
	/// The level is appended, e.g. regioninfo_level2.
	/// </summary>
	public string spritePrefix = "regioninfo_level";

	public void SetLevel(int l)
	{
		spLevel.spriteName = spritePrefix + l;
	}
}
