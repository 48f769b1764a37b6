using System.Collections.Generic;
using UnityEngine;
using IndustryModel.Data;

/// <summary>
/// A region on the world map. The GameObject is named after the region id; the button's colour
/// shows the player's access to the region, and ownedFields the player's fields in it.
/// </summary>
public class WorldMapButton : MonoBehaviour
{
	/// <summary>
	/// The button whose click is running; only set during onClick.
	/// </summary>
	public static WorldMapButton current;

	public UIButton bt;
	public UISprite spAccess;
	public RegionOwnedFields ownedFields;

	/// <summary>
	/// By access level: no licence, licence, licence and own fields.
	/// </summary>
	public Color[] accessColors = { Color.gray, Color.white, Color.green };

	public List<EventDelegate> onClick = new List<EventDelegate>();

	void Start()
	{
		EventDelegate.Add(bt.onClick, HandleClick);
	}

	void HandleClick()
	{
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}

	public void SetAccessLevel(MainCompany hq)
	{
		int level = 0;
		if (hq.hasRegionAccess(name))
			level = hq.hasRegionCompany(name) ? 2 : 1;
		spAccess.color = accessColors[level];
	}
}
