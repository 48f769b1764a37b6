// Stand-in for the Unity engine (UnityEngine): assets (textures, materials, audio) that keep their
// values and render nothing, and Resources, which gives a blank placeholder for any path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		internal static void ResetState() { s_Loaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		// The same path and type give the same object; a GameObject is a placeholder prefab.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			string key = systemTypeInstance.FullName + ":" + path;
			Object o;
			if (s_Loaded.TryGetValue(key, out o) && o) return o;
			int slash = path.LastIndexOf('/');
			o = Blank(systemTypeInstance, slash >= 0 ? path.Substring(slash + 1) : path);
			if (o != null) s_Loaded[key] = o;
			return o;
		}

		// A blank object of that type: a placeholder prefab for GameObject (or a component type: the
		// component on one), an 8x8 texture, an empty material or clip.
		internal static Object Blank(Type type, string name)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject g = new GameObject(name);
				g.m_IsAsset = true;
				g.m_Placeholder = true;
				if (type == typeof(Object) || type == typeof(GameObject)) return g;
				return g.GetComponent(type);
			}
			Object o;
			if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(8, 8);
			else if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			else o = (Object)Activator.CreateInstance(type);
			o.name = name;
			return o;
		}
	}

	public enum TextureFormat { ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0 }

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	// Nothing reads pixels back, so none are kept.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void SetPixel(int x, int y, Color c) { }
		public void Apply() { }
		public void ReadPixels(Rect source, int destX, int destY) { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTextureFormat format { get; set; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width; m_Height = height; this.format = format;
		}
	}

	// Plays for `duration` seconds of engine time (nothing is shown).
	public class MovieTexture : Texture
	{
		float m_Started = -1f;
		public float duration = 1f;
		public AudioClip audioClip = new AudioClip();
		public bool isReadyToPlay { get { return true; } }
		public bool isPlaying { get { return m_Started >= 0f && Time.time < m_Started + duration; } }
		public void Play() { m_Started = Time.time; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 GetTextureOffset(string n) { Vector2 v; return m_Offsets.TryGetValue(n, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string n, Vector2 o) { m_Offsets[n] = o; }
	}

	public class AudioClip : Object { }
}
