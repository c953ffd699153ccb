// Stand-in of the Unity engine (UnityEngine): the built-in components. Rendering, sound, animation and particles
// keep their state and draw nothing; Camera and Collider do plain geometry for input rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 480f;
		public static Camera main { get { GameObject go = GameObject.Find("Camera"); return go != null ? go.GetComponent<Camera>() : (Camera)Object.FindObjectOfType(typeof(Camera)); } }
		// a pixel-perfect orthographic camera: screen pixels are world units from the camera's position
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Ray(new Vector3(c.x + p.x, c.y + p.y, c.z - 10000f), Vector3.forward);
		}
	}

	public partial class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Abs(transform.lossyScale)); } }
		protected static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}
	public partial class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(Abs(transform.lossyScale), size)); } }
	}
	public partial class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f, angularDrag = 0.05f;
	}

	public partial class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}
	public partial class Renderer : Component
	{
		public bool enabled = true;
		Material m_Material;
		public Material material { get { if (m_Material == null) m_Material = new Material(); return m_Material; } set { m_Material = value; } }
	}
	public partial class MeshRenderer : Renderer { }
	public partial class Sprite : Object
	{
		public Texture2D texture;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsToUnits) { return new Sprite { texture = texture }; }
	}
	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public int anisoLevel;
	}
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public partial class Texture2D : Texture
	{
		byte[] m_Data = new byte[0];
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		// the bytes are kept as they were given: nothing is decoded or drawn
		public bool LoadImage(byte[] data) { m_Data = data ?? new byte[0]; return m_Data.Length > 0; }
		public byte[] EncodeToPNG() { return m_Data; }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public partial class AnimationClip : Object
	{
		public float length = 0.5f;
		public WrapMode wrapMode;
	}
	public partial class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public float time;
		public WrapMode wrapMode;
		public bool enabled;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
	}
	// remembers the clip it plays: IsPlaying is true for the clip's length of the virtual clock, then false
	public partial class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode;
		string playing;
		float started;

		public AnimationState this[string name] { get { GetClip(name); AnimationState s; states.TryGetValue(name, out s); return s; } }
		// an animation's clips are art: a clip asked of a placeholder is made then
		public AnimationClip GetClip(string name)
		{
			AnimationState s;
			if (!states.TryGetValue(name, out s))
			{
				if (!gameObject.m_Placeholder) return null;
				s = new AnimationState { name = name, clip = new AnimationClip { name = name } };
				states[name] = s;
			}
			return s.clip;
		}
		public bool Play() { return clip != null ? Play(clip.name) : playing != null && Play(playing); }
		public bool Play(string name)
		{
			if (GetClip(name) == null) return false;
			playing = name; started = Time.time;
			states[name].time = 0f;
			return true;
		}
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
		public void Rewind() { started = Time.time; }
		public void Sample() { }
		WrapMode Wrap(string name) { WrapMode w = states[name].wrapMode; return w != WrapMode.Default ? w : wrapMode; }
		public bool IsPlaying(string name)
		{
			if (playing != name || name == null) return false;
			WrapMode w = Wrap(name);
			if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
			AnimationState s = states[name];
			return Time.time - started < s.length / Math.Max(Math.Abs(s.speed), 0.0001f);
		}
		public bool isPlaying { get { return IsPlaying(playing); } }
	}

	public partial class AudioClip : Object
	{
		public float length = 1f;
	}
	// plays nothing: keeps what it was told; a sound ends once its clip's length has passed on the clock, unless it loops
	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		bool played;
		float from;
		public bool isPlaying { get { return played && clip != null && (loop || Time.time < from + clip.length - 1e-4f); } }
		public void Play() { if (clip != null) { played = true; from = Time.time; started.Add(this); } }
		// the speaker: each sound started in the frame, logged at its end with the volume it has then
		static List<AudioSource> started = new List<AudioSource>();
		internal static void EndFrame() { foreach (AudioSource s in started) Debug.Log("AudioSource.Play " + s.clip.name + " volume " + s.volume); started.Clear(); }
		public void PlayDelayed(float delay) { Play(); from += delay; }
		public void Stop() { played = false; }
	}

	public partial class ParticleSystem : Component
	{
		public bool isPlaying, isStopped = true;
		public float startSize = 1f, startSpeed = 1f, gravityModifier;
		public void Play() { isPlaying = true; isStopped = false; }
		public void Stop() { isPlaying = false; isStopped = true; }
	}

	public partial class GUIText : Behaviour
	{
		public string text = string.Empty;
		public Material material = new Material();
	}
	public partial class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}
}
