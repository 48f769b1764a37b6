// Stand-in for the KGF map system and KGF core (Kolmich Creations' minimap asset). The minimap is not
// drawn here: its appearance settings and the icons' textures are kept; a click on an icon (the player's
// click on its object) raises the icon click event. KGFUtility's helpers do their work.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface KGFIMapIcon
{
	Transform GetTransform();
}

public class KGFMapSystem : MonoBehaviour
{
	[Serializable]
	public class KGFAppearanceMiniMap
	{
		public float itsSize = 0.2f;
		public float itsMarginHorizontal;
		public float itsMarginVertical;
	}

	[Serializable]
	public class KGFDataModuleMinimap
	{
		public KGFAppearanceMiniMap itsAppearanceMiniMap = new KGFAppearanceMiniMap();
	}

	public KGFDataModuleMinimap itsDataModuleMinimap = new KGFDataModuleMinimap();

	// A click on an icon raises EventMouseMapIconClicked with KGFMarkerEventArgs; no click on the map
	// itself (EventClickedOnMinimap, with KGFClickEventArgs) comes here.
	public event EventHandler EventClickedOnMinimap { add { } remove { } }
	public event EventHandler EventMouseMapIconClicked;

	// Drawing the map: nothing to draw here.
	public void RenderGUI() { }

	internal void IconClicked(KGFIMapIcon icon)
	{
		if (EventMouseMapIconClicked != null) EventMouseMapIconClicked(this, new KGFMarkerEventArgs(icon));
	}
}

public class KGFMapIcon : MonoBehaviour, KGFIMapIcon
{
	public Texture2D itsTextureIcon;

	public Transform GetTransform() { return transform; }
	public void SetTextureIcon(Texture2D texture) { itsTextureIcon = texture; }

	// The player's click on the icon, as the maps show it: each map system reports it.
	void OnClick()
	{
		if (enabled) foreach (KGFMapSystem map in FindObjectsOfType<KGFMapSystem>()) map.IconClicked(this);
	}
}

public class KGFClickEventArgs : EventArgs
{
	public Vector3 itsPosition;
}

public class KGFMarkerEventArgs : EventArgs
{
	public KGFIMapIcon itsMarker;
	public KGFMarkerEventArgs(KGFIMapIcon marker) { itsMarker = marker; }
}

public static class KGFUtility
{
	public static bool ContainsItem<T>(this IEnumerable<T> list, T item) { return list != null && list.Contains(item); }

	public static string JoinToString<T>(this IEnumerable<T> list, string separator) { return list == null ? "" : string.Join(separator, list); }
}
