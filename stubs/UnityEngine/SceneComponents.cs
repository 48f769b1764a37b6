// Stand-in for the Unity engine (UnityEngine): scene components that keep plain values: Camera (a
// pinhole projection), renderers, colliders and Physics (rays against colliders' axis-aligned bounds),
// Animator, AudioSource, terrain (flat), Skybox; GUILayout (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float Near = 0.3f;
		public float fieldOfView = 60f;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		float m_Aspect = -1f;

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> r = new List<Camera>();
				foreach (Object o in Engine.FindAll(typeof(Camera), false)) if (((Camera)o).enabled) r.Add((Camera)o);
				return r.ToArray();
			}
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { m_Aspect = value; }
		}

		/// <summary>
		/// Empty here, so nothing is drawn; Unity renders the camera's view when this is called.
		/// </summary>
		public void Render() { }

		// Camera space: z along the view; the view's half height at distance z is tan(fov/2) * z.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
			if (h == 0f) return new Vector3(0.5f, 0.5f, p.z);
			return new Vector3(0.5f + p.x / (2f * h * aspect), 0.5f + p.y / (2f * h), p.z);
		}
		Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
			Vector3 p = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * p;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, Near));
			return new Ray(near, near - transform.position);
		}
	}

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length > 0) m_Materials[0] = value; else m_Materials = new[] { value }; }
		}
		/// <summary>
		/// Returns the renderer's own array, so writing into it changes this renderer; Unity's
		/// getter returns a new array of instanced materials that has to be assigned back.
		/// </summary>
		public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
	}

	public class MeshRenderer : Renderer { }

	public class Skybox : Behaviour
	{
		public Material material;
	}

	// ---- Colliders and rays (no physics)
	public class Collider : Component
	{
		public bool enabled = true;
		/// <summary>
		/// A point of zero size at the object's position here, while Unity's bounds enclose the
		/// collider's real shape, such as a CharacterController's capsule.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			float d;
			hitInfo = new RaycastHit();
			if (!bounds.IntersectRay(ray, out d) || d > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				// Rotation is ignored here, so a box turned 45 degrees keeps its unturned bounds,
				// while Unity's bounds enclose the rotated box.
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class CharacterController : Collider { }

	// A flat terrain: its ground plane.
	public class TerrainCollider : Collider
	{
		public TerrainData terrainData;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = terrainData != null ? terrainData.size : Vector3.zero;
				Bounds b = new Bounds();
				b.SetMinMax(transform.position, transform.position + new Vector3(s.x, 0f, s.z));
				return b;
			}
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { RaycastHit h; return Raycast(ray, out h, maxDistance, layerMask); }
		// The nearest enabled collider of an active object in the layer mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool got = false;
			foreach (Object o in Engine.FindAll(typeof(Collider), false))
			{
				Collider c = (Collider)o;
				RaycastHit h;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out h, maxDistance)) continue;
				if (!got || h.distance < hitInfo.distance) hitInfo = h;
				got = true;
			}
			return got;
		}
	}

	public class TerrainData : Object
	{
		public Vector3 size = new Vector3(1000f, 600f, 1000f);
		/// <summary>
		/// Always 0 here, where Unity samples the terrain's heightmap.
		/// </summary>
		public float GetInterpolatedHeight(float x, float y) { return 0f; }
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData;
		public float basemapDistance, detailObjectDistance, treeDistance;
	}

	// ---- Animation and audio keep their values
	public struct AnimatorStateInfo
	{
		public int fullPathHash;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, float> m_Values = new Dictionary<int, float>();
		public float speed = 1f;

		// FNV-1a of the name.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) { h ^= c; h *= 16777619; }
			return (int)h;
		}
		/// <summary>
		/// Ignores layerIndex and returns hash 0, not the current state as Unity does.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public void SetFloat(string name, float value) { m_Values[StringToHash(name)] = value; }
		public void SetInteger(string name, int value) { m_Values[StringToHash(name)] = value; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		/// <summary>
		/// Play and Stop are empty here, so no sound plays, unlike Unity.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	// ---- Immediate-mode GUI: OnGUI is never called, nothing is drawn
	public sealed class GUILayoutOption { }

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }
	}
}
