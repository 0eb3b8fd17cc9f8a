// Stand-in for the game engine's scripting API (UnityEngine): camera, renderers, materials, textures, meshes, sound,
// colliders and ray casts. State only: nothing is drawn or heard. The camera maps screen and world orthographically.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Rendering, sound and physics types here keep state only. The camera maps between screen and
	/// world through its transform, and materials keep their properties in dictionaries. Audio and
	/// movies are timed against Engine.time, and Physics.Raycast tests the bounds of each enabled
	/// collider on the masked layers and keeps the nearest hit within range.
	/// </summary>
	public class Camera : Behaviour
	{
		float? _aspect;

		/// <summary>
		/// Cameras start orthographic here, unlike Unity's perspective default, and the screen
		/// mapping below is orthographic whatever this field holds.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;

		public float aspect
		{
			get { return _aspect ?? (float)Screen.width / Screen.height; }
			set { _aspect = value; }
		}

		// The enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindAll(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		// Camera space: x right, y up, z forward (distance from the camera).
		Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
		Vector3 FromCamera(Vector3 local) { return transform.position + transform.rotation * local; }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = ToCamera(position);
			float h = orthographicSize, w = orthographicSize * aspect;
			return new Vector3((l.x / w + 1f) * 0.5f * Screen.width, (l.y / h + 1f) * 0.5f * Screen.height, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = orthographicSize, w = orthographicSize * aspect;
			Vector3 l = new Vector3((position.x / Screen.width * 2f - 1f) * w, (position.y / Screen.height * 2f - 1f) * h, position.z);
			return FromCamera(l);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.rotation * Vector3.forward);
		}
	}

	public class Renderer : Component
	{
		Material _shared;
		bool _instanced;

		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return _shared; }
			set { _shared = value; _instanced = false; }
		}
		// The first access copies the shared material, so changes stay on this renderer.
		public Material material
		{
			get
			{
				if (!_instanced)
				{
					_shared = _shared != null ? new Material(_shared) : new Material((Shader)null);
					_instanced = true;
				}
				return _shared;
			}
			set { _shared = value; _instanced = true; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, unlike Unity, which returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<string, Color> e in source._colors) _colors[e.Key] = e.Value;
			foreach (KeyValuePair<string, float> e in source._floats) _floats[e.Key] = e.Value;
			foreach (KeyValuePair<string, Texture> e in source._textures) _textures[e.Key] = e.Value;
		}
		internal Material() { }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return _textures.TryGetValue(propertyName, out t) ? t : null; }
	}

	public class Texture : Object
	{
	}

	// A movie plays for its duration in game time.
	public sealed class MovieTexture : Texture
	{
		double _started = -1;
		bool _playing;

		public float duration { get; set; }
		public AudioClip audioClip { get; set; }
		public void Play() { if (!_playing) _started = Engine.time; _playing = true; }
		public void Stop() { _playing = false; }
	}

	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		int[] _triangles = new int[0];

		// The arrays are copied in and out, as the engine does.
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])(value ?? new int[0]).Clone(); } }
		/// <summary>
		/// The body does nothing here, unlike Unity, which computes normals from the triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// This returns the shared mesh itself, unlike Unity, which copies the shared mesh on first
		/// access.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public sealed class AudioClip : Object
	{
		/// <summary>Seconds; settable in the stand-in (placeholders have 0).</summary>
		public float length { get; set; }
	}

	// Plays for its clip's length in game time (forever when looping), silently.
	public sealed class AudioSource : Behaviour
	{
		double _started;
		bool _playing;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public bool isPlaying
		{
			get { return _playing && clip != null && (loop || Engine.time - _started < clip.length); }
		}
		public void Play() { if (clip == null) return; _started = Engine.time; _playing = true; }
		public void Stop() { _playing = false; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal bool Raycast(Ray ray, out float distance) { return bounds.IntersectRay(ray, out distance); }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal float m_Distance;

		public Collider collider { get { return m_Collider; } }
	}

	// Ray casts against the colliders of active objects on the mask's layers, nearest first.
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in Engine.FindAll(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d;
				if (c.Raycast(ray, out d) && d <= distance)
					hits.Add(new RaycastHit { m_Collider = c, m_Distance = d });
			}
			hitInfo = hits.OrderBy(h => h.m_Distance).FirstOrDefault();
			return hits.Count > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public sealed class GUISkin : Object
	{
	}

	// Immediate-mode GUI: nothing is drawn, so no button is ever pressed.
	public static class GUI
	{
		public static GUISkin skin { get; set; }
		public static bool Button(Rect position, string text) { return false; }
	}
}
