// Stand-in for the Unity engine (UnityEngine): Screen, QualitySettings, Cursor, SystemInfo, Random,
// LayerMask; they keep plain values. The screen size, fullscreen and quality level are kept between
// runs in the prefs, as Unity keeps them.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		static Resolution[] s_Resolutions;
		public static int width { get; private set; }
		public static int height { get; private set; }
		static bool s_FullScreen;
		public static bool fullScreen
		{
			get { return s_FullScreen; }
			set { s_FullScreen = value; PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", value ? 1 : 0); }
		}
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get { return (Resolution[])s_Resolutions.Clone(); } }
		public static void SetResolution(int w, int h, bool full)
		{
			// Width and height change at once here; Unity applies a resolution switch after the
			// current frame ends.
			width = w; height = h; fullScreen = full;
			PlayerPrefs.SetInt("Screenmanager Resolution Width", w);
			PlayerPrefs.SetInt("Screenmanager Resolution Height", h);
		}

		static Screen() { ResetState(); }
		internal static void ResetState()
		{
			width = PlayerPrefs.GetInt("Screenmanager Resolution Width", 1920);
			height = PlayerPrefs.GetInt("Screenmanager Resolution Height", 1080);
			s_FullScreen = PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 1) == 1;
			// A fixed list of three modes, where Unity lists the display's supported modes.
			s_Resolutions = new[]
			{
				new Resolution { width = 1280, height = 720, refreshRate = 60 },
				new Resolution { width = 1600, height = 900, refreshRate = 60 },
				new Resolution { width = 1920, height = 1080, refreshRate = 60 },
			};
		}
	}

	public static class QualitySettings
	{
		static int s_Level;
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; }
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index)
		{
			// Only the level is stored; antiAliasing and vSyncCount keep their values, whereas
			// Unity applies the chosen level's settings.
			s_Level = Mathf.Clamp(index, 0, 5);
			PlayerPrefs.SetInt("UnityGraphicsQuality", s_Level);
		}
		static QualitySettings() { ResetState(); }
		internal static void ResetState() { s_Level = PlayerPrefs.GetInt("UnityGraphicsQuality", 3); antiAliasing = 0; vSyncCount = 1; }
	}

	public enum CursorLockMode { None = 0, Locked = 1 }
	public enum CursorMode { Auto = 0 }

	public static class Cursor
	{
		public static bool visible { get; set; }
		public static CursorLockMode lockState { get; set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
		internal static void ResetState() { visible = true; lockState = CursorLockMode.None; }
		static Cursor() { ResetState(); }
	}

	public static class SystemInfo
	{
		public static int graphicsMemorySize { get { return 2048; } }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so every run repeats the same numbers; Unity starts from a varying seed.
		/// </summary>
		static System.Random s_Random = new System.Random(0);
		public static void InitState(int seed) { s_Random = new System.Random(seed); }
		public static float value { get { return (float)s_Random.NextDouble(); } }
		// max inclusive for floats, exclusive for ints (as Unity)
		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
	}

	[Serializable]
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
	}
}
