// Stand-in for the KGF map system and KGF core (Kolmich Creations' minimap asset). The minimap is not
// drawn here: its appearance settings and the icons' textures are kept; a click on an icon (the player's
// click on its object) raises the icon click event. KGFUtility's helpers do their work.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public abstract class KGFModule : MonoBehaviour { }

public interface KGFIMapIcon
{
	Transform GetTransform();
}

public class KGFMapSystem : KGFModule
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

	// Raised with KGFClickEventArgs (a click on the map) and KGFMarkerEventArgs (a click on an icon).
	EventHandler mClickedOnMinimap, mMouseMapIconClicked;
	public event EventHandler EventClickedOnMinimap { add { mClickedOnMinimap += value; } remove { mClickedOnMinimap -= value; } }
	public event EventHandler EventMouseMapIconClicked { add { mMouseMapIconClicked += value; } remove { mMouseMapIconClicked -= value; } }

	// Drawing the map: nothing to draw here.
	public void RenderGUI() { }

	internal void IconClicked(KGFIMapIcon icon)
	{
		if (mMouseMapIconClicked != null) mMouseMapIconClicked(this, new KGFMarkerEventArgs(icon));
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
	public KGFClickEventArgs(Vector3 position) { itsPosition = position; }
}

public class KGFMarkerEventArgs : EventArgs
{
	public KGFIMapIcon itsMarker;
	public KGFMarkerEventArgs(KGFIMapIcon marker) { itsMarker = marker; }
}

public static class KGFUtility
{
	public static bool ContainsItem<T>(this IEnumerable<T> list, T item)
	{
		if (list == null) return false;
		foreach (T x in list) if (EqualityComparer<T>.Default.Equals(x, item)) return true;
		return false;
	}

	public static string JoinToString<T>(this IEnumerable<T> list, string separator)
	{
		StringBuilder sb = new StringBuilder();
		bool first = true;
		if (list != null)
			foreach (T x in list)
			{
				if (!first) sb.Append(separator);
				sb.Append(x);
				first = false;
			}
		return sb.ToString();
	}
}
