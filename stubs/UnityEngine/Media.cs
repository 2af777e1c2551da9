// Stand-in for Unity's art, animation and sound types: they hold their state (triggers,
// isPlaying, sprites) and draw or play nothing; the clips the scene gives an Animation or Animator
// send their events as the frames pass their times. Missing art is a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; } = 4;
		public virtual int height { get; set; } = 4;
		public TextureWrapMode wrapMode { get; set; }
	}

	public enum TextureWrapMode { Repeat }
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height;
			m_pixels = new Color[width * height];
		}
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
		public void SetPixels(Color[] colors) { m_pixels = (Color[])colors.Clone(); }
		public Color32[] GetPixels32() { return m_pixels.Select(c => (Color32)c).ToArray(); }
		public void SetPixels32(Color32[] colors) { m_pixels = colors.Select(c => (Color)c).ToArray(); }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// <summary>A blank image: a small fixed PNG-like byte header with the size.</summary>
		public byte[] EncodeToPNG() { return BitConverter.GetBytes(width).Concat(BitConverter.GetBytes(height)).ToArray(); }
	}


	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { rect = rect, name = texture == null ? "" : texture.name }; }
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
		public Material(Shader shader) { }
		public void SetFloat(string name, float value) { }
		public void SetVector(string name, Vector4 value) { }
		public void SetTextureOffset(string name, Vector2 value) { }
	}

	public class Mesh : Object
	{
		public void Clear() { }
	}

	public class Renderer : Component
	{
		Material m_material;
		public bool enabled { get; set; } = true;
		public Material material { get { return m_material ?? (m_material = new Material((Shader)null)); } set { m_material = value; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	[Flags] public enum DepthTextureMode { None = 0, Depth = 1 }

	public class Camera : Behaviour
	{
		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>(); } }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public DepthTextureMode depthTextureMode { get; set; }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(p, Vector3.forward); }
	}

	public enum RenderMode { ScreenSpaceOverlay }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class CanvasRenderer : Component
	{
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			var r = rect.rect; var p = rect.position;
			return new Rect(p.x + r.x, p.y + r.y, r.width, r.height).Contains(screenPoint);
		}
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return worldPoint; }
	}

	// ---------------------------------------------------------------- animation

	public class Motion : Object { }

	public class AnimationClip : Motion
	{
		readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
		public float length { get; set; } = 1f;
		public AnimationEvent[] events { get { return m_events.ToArray(); } set { m_events.Clear(); m_events.AddRange(value); } }
		public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }
		public void SampleAnimation(GameObject go, float time) { }

		/// <summary>Sends the events after from up to to, in time order, to the object's behaviours by name, while still holds.</summary>
		internal void SendEvents(GameObject go, float from, float to, Func<bool> still)
		{
			foreach (var e in m_events.Where(e => e.time > from && e.time <= to).OrderBy(e => e.time).ToArray())
				if (still()) go.SendMessage(e.functionName);
		}
	}

	public class AnimationEvent
	{
		public string functionName { get; set; }
		public Object objectReferenceParameter { get; set; }
		public float time { get; set; }
	}

	public class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float time { get; set; }
		public float normalizedTime { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip == null ? 0f : clip.length; } }
		public bool enabled { get; set; }
	}

	/// <summary>Legacy animation: keeps its clips and which one plays; a clip plays for its length in game time,
	/// and its events are sent to the object's behaviours by name as the frames pass their times. Its clip plays
	/// when its object becomes active, as Play Automatically does.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> s_withEvents = new List<Animation>();
		readonly List<AnimationState> m_states = new List<AnimationState>();
		string m_playing;
		float m_playEnd, m_playStart, m_eventsDone;
		public AnimationClip clip { get; set; }

		public bool isPlaying { get { return m_playing != null && Time.time < m_playEnd; } }
		public bool IsPlaying(string name) { return isPlaying && m_playing == name; }
		public AnimationState this[string name] { get { return State(name); } }
		public IEnumerator GetEnumerator() { return m_states.GetEnumerator(); }
		AnimationState State(string name) { return m_states.FirstOrDefault(s => s.name == name); }

		public AnimationClip GetClip(string name) { return State(name)?.clip; }
		public void AddClip(AnimationClip c, string newName)
		{
			var s = State(newName);
			if (s == null) m_states.Add(s = new AnimationState { name = newName });
			s.clip = c;
		}

		public bool Play() { return clip != null ? Play(clip.name) : m_states.Count > 0 && Play(m_states[0].name); }
		public bool Play(string name)
		{
			var s = State(name);
			if (s == null && clip != null && clip.name == name) { AddClip(clip, name); s = State(name); }
			if (s == null) return false;
			m_playing = name;
			m_playStart = Time.time;
			m_playEnd = m_playStart + s.length / Math.Max(0.0001f, Math.Abs(s.speed));
			m_eventsDone = -1f;
			if (s.clip != null && s.clip.events.Length > 0 && !s_withEvents.Contains(this)) s_withEvents.Add(this);
			s.enabled = true;
			s.time = 0f;
			return true;
		}
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public AnimationState CrossFadeQueued(string name) { Play(name); return State(name); }
		public void Stop() { m_playing = null; }
		public void Stop(string name) { if (m_playing == name) m_playing = null; }
		internal void PlayAutomatically() { if (clip != null) Play(); }

		/// <summary>Called each frame by the engine after Update: sends the events the playing clips have reached.</summary>
		internal static void FireEvents()
		{
			foreach (var a in s_withEvents.ToArray())
			{
				var s = a == null || a.m_playing == null ? null : a.State(a.m_playing);
				if (s == null || s.clip == null) { s_withEvents.Remove(a); continue; }
				if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
				float t = (Time.time - a.m_playStart) * Math.Abs(s.speed), done = a.m_eventsDone;
				a.m_eventsDone = t;
				string playing = a.m_playing;
				float start = a.m_playStart;
				Func<bool> still = () => a.m_playing == playing && a.m_playStart == start;
				s.clip.SendEvents(a.gameObject, done, t, still);
				if (t >= s.length && still()) s_withEvents.Remove(a);
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_hash;
		public bool IsName(string name) { return Animator.StringToHash(name) == m_hash || m_hash == Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)); }
	}

	/// <summary>Keeps the trigger that waits and the state last played. The scene gives it a clip per trigger
	/// or state name (AddClip), as its controller would: Play plays a state's clip at once, SetTrigger plays a trigger's
	/// clip once no clip plays (a transition at exit time). A clip plays in the state named after it: the state's
	/// behaviours are told when it is entered and left, the clip's events are sent to the object's behaviours by name as
	/// the frames pass their times, and at its end the Animator goes back to the state it came from.</summary>
	public class Animator : Behaviour
	{
		class ClipState
		{
			internal AnimationClip m_clip;
			internal StateMachineBehaviour[] m_behaviours;
		}

		static readonly List<Animator> s_playing = new List<Animator>();
		readonly Dictionary<int, ClipState> m_clips = new Dictionary<int, ClipState>();
		ClipState m_playing;
		int m_stateHash, m_returnHash, m_queued;
		float m_clipTime, m_eventsDone;

		public float speed { get; set; } = 1f;
		public bool isInitialized { get { return true; } }

		public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }

		/// <summary>Gives the trigger or state name its clip and the behaviours of the state it plays in.</summary>
		public void AddClip(AnimationClip clip, string name, params StateMachineBehaviour[] behaviours) { m_clips[StringToHash(name)] = new ClipState { m_clip = clip, m_behaviours = behaviours }; }

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id)
		{
			if (!m_clips.ContainsKey(id)) return;
			m_queued = id;
			if (!s_playing.Contains(this)) s_playing.Add(this);
		}
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { if (m_queued == id) m_queued = 0; }
		public void SetBool(string name, bool value) { }

		// A null state name is a state that can't be found: nothing is played, as in Unity.
		public void Play(string stateName) { if (stateName != null) Play(StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1)), -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			if (m_playing != null) Leave();
			m_stateHash = stateNameHash;
			if (m_clips.ContainsKey(stateNameHash)) Enter(stateNameHash);
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_hash = m_stateHash }; }

		void Enter(int id)
		{
			var state = m_clips[id];
			if (m_queued == id) m_queued = 0;
			if (m_playing == null) m_returnHash = m_stateHash;
			m_playing = state;
			m_stateHash = StringToHash(state.m_clip.name ?? "");
			m_clipTime = 0f;
			m_eventsDone = -1f;
			if (!s_playing.Contains(this)) s_playing.Add(this);
			foreach (var b in state.m_behaviours) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
		}

		void Leave()
		{
			var state = m_playing;
			var info = GetCurrentAnimatorStateInfo(0);
			m_playing = null;
			m_stateHash = m_returnHash;
			foreach (var b in state.m_behaviours) b.OnStateExit(this, info, 0);
		}

		/// <summary>Called each frame by the engine after Update: starts the waiting trigger's clip when none plays,
		/// sends the events the playing clip has reached and leaves its state at its end.</summary>
		internal static void FireEvents()
		{
			foreach (var a in s_playing.ToArray())
			{
				if (a == null || (a.m_playing == null && a.m_queued == 0)) { s_playing.Remove(a); continue; }
				if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
				if (a.m_playing == null) a.Enter(a.m_queued);
				var state = a.m_playing;
				float done = a.m_eventsDone, t = a.m_eventsDone = a.m_clipTime;
				Func<bool> still = () => a.m_playing == state && a.m_eventsDone == t;
				state.m_clip.SendEvents(a.gameObject, done, t, still);
				if (!still()) continue;
				if (t >= state.m_clip.length) a.Leave();
				else a.m_clipTime += Time.deltaTime * a.speed;
			}
		}
	}

	/// <summary>Behaviours on animator states: the Animator tells them when the state of a clip it plays is entered and left.</summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	// ---------------------------------------------------------------- sound

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	/// <summary>Keeps what it was told to play; a clip "plays" for its length in game time.</summary>
	public class AudioSource : Behaviour
	{
		float m_playEnd = -1f;
		bool m_paused;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float panStereo { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float time { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public bool isPlaying { get { return !m_paused && m_playEnd >= 0f && (loop || Time.time < m_playEnd); } }

		public void Play() { m_paused = false; m_playEnd = Time.time + (clip == null ? 0f : clip.length / Math.Max(0.01f, Math.Abs(pitch))); }
		public void Stop() { m_playEnd = -1f; }
	}

	// ---------------------------------------------------------------- particles

	public class ParticleSystem : Component
	{
		public void Play() { }
	}

	// ---------------------------------------------------------------- text asset

	public class TextAsset : Object
	{
		readonly string m_text;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_text = text; }
		internal TextAsset(byte[] bytes) { m_text = System.Text.Encoding.UTF8.GetString(bytes); }
		public string text { get { return m_text; } }
		public override string ToString() { return m_text; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
