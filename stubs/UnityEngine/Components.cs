// Stand-in for the Unity engine's built-in components and assets (UnityEngine: Camera, colliders,
// Rigidbody, renderers, materials, textures, sprites, TextMesh, Animation, audio, ParticleSystem) and
// the yield instructions. Cameras project for real; colliders take part in raycasts and trigger
// contacts; animations play their clips for the clip's length on the simulated clock. Sound,
// particles and art are plain state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public bool isOrthoGraphic { get { return orthographic; } }
		float aspect { get { return Screen.height == 0 ? 1f : Screen.width / (float)Screen.height; } }

		// Half the view's height and width at a depth in front of the camera.
		void HalfSize(float depth, out float hw, out float hh)
		{
			hh = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			hw = hh * aspect;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hw, hh;
			HalfSize(l.z, out hw, out hh);
			if (Math.Abs(hh) < 1e-6f) hh = hw = 1e-6f;
			return new Vector3(l.x / (2 * hw) + 0.5f, l.y / (2 * hh) + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hw, hh;
			HalfSize(position.z, out hw, out hh);
			Vector3 l = new Vector3((position.x - 0.5f) * 2 * hw, (position.y - 0.5f) * 2 * hh, position.z);
			return transform.position + transform.rotation * l;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1));
			return new Ray(near, far - near);
		}
	}

	internal struct Bounds
	{
		public Vector3 min, max;
		public bool Intersects(Bounds o)
		{
			return min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal virtual Vector3 Center { get { return Vector3.zero; } }
		internal virtual Vector3 Size { get { return Vector3.one; } }

		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_Parent)
				{
					Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
					if (r) return r;
				}
				return null;
			}
		}

		internal Bounds WorldBounds
		{
			get
			{
				Matrix m = transform.LocalToWorld;
				Vector3 h = Size / 2;
				Bounds b = new Bounds { min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue) };
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = m.MultiplyPoint(Center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
					b.min = new Vector3(Math.Min(b.min.x, p.x), Math.Min(b.min.y, p.y), Math.Min(b.min.z, p.z));
					b.max = new Vector3(Math.Max(b.max.x, p.x), Math.Max(b.max.y, p.y), Math.Max(b.max.z, p.z));
				}
				return b;
			}
		}

		// Distance along the ray to the box, or -1 for a miss.
		internal float Hit(Vector3 origin, Vector3 direction)
		{
			Matrix inv = transform.LocalToWorld.Inverse();
			Vector3 o = inv.MultiplyPoint(origin) - Center, d = inv.MultiplyVector(direction), h = Size / 2;
			float tmin = float.MinValue, tmax = float.MaxValue;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z) };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (os[i] < -hs[i] - 1e-5f || os[i] > hs[i] + 1e-5f) return -1;
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (tmax < tmin || tmax < 0) return -1;
			// A ray that starts inside the box hits it at distance 0. Unity's raycasts do not
			// detect colliders that contain the ray's origin.
			return Math.Max(tmin, 0);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 Center { get { return center; } }
		internal override Vector3 Size { get { return size; } }
	}

	/// <summary>
	/// This has no mass, velocity or gravity, so nothing here moves a body. Unity's Rigidbody is
	/// driven by the physics simulation.
	/// </summary>
	public class Rigidbody : Component
	{
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal float m_Distance;
		internal Vector3 m_Point;
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
		public Vector3 point { get { return m_Point; } }
		public float distance { get { return m_Distance; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = RaycastAll(ray.origin, ray.direction, float.PositiveInfinity, DefaultRaycastLayers);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		// Nearest first.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layermask)
		{
			Vector3 dir = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Engine.LiveColliders)
			{
				if (((1 << c.gameObject.layer) & layermask) == 0) continue;
				float d = c.Hit(origin, dir);
				if (d >= 0 && d <= distance) hits.Add(new RaycastHit { m_Collider = c, m_Distance = d, m_Point = origin + dir * d });
			}
			// The hits are sorted nearest first. Unity's RaycastAll gives its results in no set
			// order.
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits.ToArray();
		}
	}

	public class Texture : Object
	{
		/// <summary>
		/// Every texture reports 256 by 256, whatever it stands for. In Unity, the size comes from
		/// the texture's pixels.
		/// </summary>
		public int width = 256, height = 256;
	}
	public class Texture2D : Texture { }
	public class Sprite : Object { }
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		[NonSerialized] bool ownMaterial;

		// Each renderer gets its own copy of the material on first use, as in the engine.
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					sharedMaterial = sharedMaterial == null ? new Material() : (Material)Object.Instantiate(sharedMaterial);
					ownMaterial = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public AnimationClip() { }
		public AnimationClip(string name, float length) { m_Name = name; this.length = length; }
	}

	public class AnimationState
	{
		public string name;
		public float length;
		public float time;
		public float speed = 1f;
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
		internal bool playing;
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public AnimationClip[] clips = new AnimationClip[0];
		[NonSerialized] Dictionary<string, AnimationState> states;
		[NonSerialized] List<string> order;
		internal static readonly List<AnimationState> playing = new List<AnimationState>();

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new Dictionary<string, AnimationState>();
					order = new List<string>();
					foreach (AnimationClip c in clips) if (c != null) AddState(c, c.name);
					if (clip != null && !states.ContainsKey(clip.name)) AddState(clip, clip.name);
				}
				return states;
			}
		}
		void AddState(AnimationClip c, string n)
		{
			if (!States.ContainsKey(n)) order.Add(n);
			states[n] = new AnimationState { name = n, length = c.length };
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip != null) AddState(clip, newName);
		}

		public AnimationState this[string name]
		{
			get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; }
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States.Values) if (s.playing) return true;
				return false;
			}
		}

		public bool Play()
		{
			if (clip != null) return Play(clip.name);
			return States.Count > 0 && Play(order[0]);
		}

		// A clip the object does not have plays nothing.
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in States.Values)
				if (o != s && o.playing) { o.playing = false; playing.Remove(o); o.time = 0; }
			if (!s.playing) { s.playing = true; playing.Add(s); }
			return true;
		}

		internal static void Tick(float dt)
		{
			foreach (AnimationState s in playing.ToArray())
			{
				s.time += dt * s.speed;
				if ((s.speed > 0 && s.time >= s.length) || (s.speed < 0 && s.time <= 0))
				{
					s.playing = false;
					s.time = 0;
					playing.Remove(s);
				}
			}
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(States.Values).GetEnumerator(); }
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f, volume = 1f, minDistance = 1f, maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		[NonSerialized] public AudioClip lastPlayed;
		public void Play() { lastPlayed = clip; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastPlayed = clip; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
		// No particles are simulated, so none is ever alive.
		public bool IsAlive() { return false; }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame { }
	/// <summary>
	/// This is always done, so a coroutine waiting on a load goes on at once. In Unity, isDone
	/// turns true only when the operation has finished.
	/// </summary>
	public class AsyncOperation { public bool isDone { get { return true; } } }
}
