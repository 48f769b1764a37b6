using UnityEngine;

/// <summary>
/// Holds the game's mouse cursors: the default one and the one shown over something clickable.
/// </summary>
public class GlobalCursorControl : MonoBehaviour
{
	[System.Serializable]
	public struct CursorData
	{
		public Texture2D tex;
		public Vector2 hotspot;
	}

	public static GlobalCursorControl inst;

	public CursorData defaultCursor;
	public CursorData hoverCursor;

	void Awake()
	{
		inst = this;
	}

	void Start()
	{
		SetDef();
	}

	public static void SetDef()
	{
		if(inst != null)
			Cursor.SetCursor(inst.defaultCursor.tex, inst.defaultCursor.hotspot, CursorMode.Auto);
	}

	public static void SetHover()
	{
		if(inst != null)
			Cursor.SetCursor(inst.hoverCursor.tex, inst.hoverCursor.hotspot, CursorMode.Auto);
	}
}
