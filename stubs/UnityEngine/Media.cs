// Stand-in for Unity's art, animation and sound types: they hold their state (triggers, bools,
// isPlaying, sprites) and draw or play nothing. Missing art is a blank placeholder.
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
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public TextureFormat format { get; private set; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			m_pixels = new Color[width * height];
		}
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
		public Color GetPixel(int x, int y) { return m_pixels[y * width + x]; }
		public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
		public void SetPixel(int x, int y, Color c) { m_pixels[y * width + x] = c; }
		public void SetPixels(Color[] colors) { m_pixels = (Color[])colors.Clone(); }
		public Color32[] GetPixels32() { return m_pixels.Select(c => (Color32)c).ToArray(); }
		public void SetPixels32(Color32[] colors) { m_pixels = colors.Select(c => (Color)c).ToArray(); }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool Resize(int w, int h) { width = w; height = h; m_pixels = new Color[w * h]; return true; }
		/// <summary>A blank image: a small fixed PNG-like byte header with the size.</summary>
		public byte[] EncodeToPNG() { return BitConverter.GetBytes(width).Concat(BitConverter.GetBytes(height)).ToArray(); }
		public byte[] EncodeToJPG() { return EncodeToPNG(); }
		public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public static RenderTexture active { get; set; }
	}

	public enum SpriteMeshType { FullRect, Tight }

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name }; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot); }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public int renderQueue { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; foreach (var p in source.m_values) m_values[p.Key] = p.Value; }
		public void SetFloat(string name, float value) { m_values[name] = value; }
		public float GetFloat(string name) { object v; return m_values.TryGetValue(name, out v) ? (float)v : 0f; }
		public void SetColor(string name, Color value) { m_values[name] = value; }
		public Color GetColor(string name) { object v; return m_values.TryGetValue(name, out v) ? (Color)v : Color.white; }
		public void SetTexture(string name, Texture value) { m_values[name] = value; }
		public void SetVector(string name, Vector4 value) { m_values[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { m_values[name + "_ST"] = value; }
		public Vector2 GetTextureOffset(string name) { object v; return m_values.TryGetValue(name + "_ST", out v) ? (Vector2)v : Vector2.zero; }
		public void SetInt(string name, int value) { m_values[name] = (float)value; }
		public bool HasProperty(string name) { return m_values.ContainsKey(name); }
		public void EnableKeyword(string keyword) { m_values[keyword] = true; }
		public void DisableKeyword(string keyword) { m_values.Remove(keyword); }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
		public void RecalculateBounds() { }
	}

	public class Renderer : Component
	{
		Material m_material;
		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material material { get { return m_material ?? (m_material = new Material((Shader)null)); } set { m_material = value; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return new[] { material }; } set { if (value.Length > 0) material = value[0]; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
	public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }
	public class LineRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	[Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public class Camera : Behaviour
	{
		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>(); } }
		public static Camera current { get { return main; } }
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
		public Vector3 WorldToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(p, Vector3.forward); }
		public Ray ViewportPointToRay(Vector3 p) { return new Ray(ViewportToScreenPoint(p), Vector3.forward); }
		public void Render() { }
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public float planeDistance { get; set; } = 100f;
		public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
		public Canvas rootCanvas { get { var cs = GetComponentsInParent<Canvas>(true); return cs.Length == 0 ? this : cs[cs.Length - 1]; } }
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public class CanvasRenderer : Component
	{
		public void SetAlpha(float alpha) { }
		public float GetAlpha() { return 1f; }
		public void SetColor(Color c) { }
		public bool cull { get; set; }
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			var r = rect.rect; var p = rect.position;
			return new Rect(p.x + r.x, p.y + r.y, r.width, r.height).Contains(screenPoint);
		}
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return worldPoint; }
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = screenPoint - (Vector2)rect.position;
			return true;
		}
	}

	// ---------------------------------------------------------------- animation

	public class Motion : Object { }

	public class AnimationClip : Motion
	{
		readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }
		public bool isLooping { get { return wrapMode == WrapMode.Loop; } }
		public AnimationEvent[] events { get { return m_events.ToArray(); } set { m_events.Clear(); m_events.AddRange(value); } }
		public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }
		public void SampleAnimation(GameObject go, float time) { }
	}

	public enum AnimationEventMessageOptions { RequireReceiver, DontRequireReceiver }

	public class AnimationEvent
	{
		public string functionName { get; set; }
		public string stringParameter { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public float time { get; set; }
		public AnimationEventMessageOptions messageOptions { get; set; }
		public AnimationState animationState { get; set; }
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend, Additive }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }

	public class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float time { get; set; }
		public float normalizedTime { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip == null ? 0f : clip.length; } }
		public float weight { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
	}

	/// <summary>Legacy animation: keeps its clips and which one plays; a clip plays for its length in game time,
	/// and its events are sent to the object's behaviours by name as the frames pass their times.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> s_withEvents = new List<Animation>();
		readonly List<AnimationState> m_states = new List<AnimationState>();
		string m_playing;
		float m_playEnd, m_playStart, m_eventsDone;
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }

		public bool isPlaying { get { return m_playing != null && (Time.time < m_playEnd || State(m_playing)?.wrapMode == WrapMode.Loop); } }
		public bool IsPlaying(string name) { return isPlaying && m_playing == name; }
		public int GetClipCount() { return m_states.Count; }
		public AnimationState this[string name] { get { return State(name); } }
		public IEnumerator GetEnumerator() { return m_states.GetEnumerator(); }
		AnimationState State(string name) { return m_states.FirstOrDefault(s => s.name == name); }

		public AnimationClip GetClip(string name) { return State(name)?.clip; }
		public void AddClip(AnimationClip c, string newName)
		{
			var s = State(newName);
			if (s == null) m_states.Add(s = new AnimationState { name = newName });
			s.clip = c;
			s.wrapMode = c == null ? WrapMode.Default : c.wrapMode;
		}
		public void RemoveClip(string name) { m_states.RemoveAll(s => s.name == name); }
		public void RemoveClip(AnimationClip c) { m_states.RemoveAll(s => s.clip == c); }

		public bool Play() { return clip != null ? Play(clip.name) : m_states.Count > 0 && Play(m_states[0].name); }
		public bool Play(PlayMode mode) { return Play(); }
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
		public bool Play(string name, PlayMode mode) { return Play(name); }
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name); }
		public AnimationState CrossFadeQueued(string name) { Play(name); return State(name); }
		public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queue) { Play(name); return State(name); }
		public AnimationState PlayQueued(string name) { Play(name); return State(name); }
		public AnimationState PlayQueued(string name, QueueMode queue) { Play(name); return State(name); }
		public void Stop() { m_playing = null; }
		public void Stop(string name) { if (m_playing == name) m_playing = null; }
		public void Rewind() { }
		public void Rewind(string name) { }
		public void Sample() { }
		public void Blend(string name) { }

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
				foreach (var e in s.clip.events.Where(e => e.time > done && e.time <= t).OrderBy(e => e.time)) a.gameObject.SendMessage(e.functionName);
				if (t >= s.length) s_withEvents.Remove(a);
			}
		}
	}

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
		public int nameHash { get { return Animator.StringToHash(name); } }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly Dictionary<string, AnimationClip> m_overrides = new Dictionary<string, AnimationClip>();
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimationClip this[string name] { get { AnimationClip c; m_overrides.TryGetValue(name, out c); return c; } set { m_overrides[name] = value; } }
		public AnimationClip this[AnimationClip clip] { get { return this[clip.name]; } set { this[clip.name] = value; } }
	}

	public struct AnimatorStateInfo
	{
		internal int m_hash;
		internal float m_time;
		public float normalizedTime { get { return m_time; } }
		public float length { get { return 1f; } }
		public int shortNameHash { get { return m_hash; } }
		public int fullPathHash { get { return m_hash; } }
		public int nameHash { get { return m_hash; } }
		public bool loop { get { return false; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_hash || m_hash == Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)); }
		public bool IsTag(string tag) { return false; }
	}

	public struct AnimatorClipInfo { public AnimationClip clip { get; set; } public float weight { get; set; } }

	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

	/// <summary>Keeps its parameters, the triggers set and the state last played; no state machine runs.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		readonly HashSet<int> m_triggers = new HashSet<int>();
		int m_stateHash;
		float m_stateStart;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public bool isInitialized { get { return true; } }
		public bool hasBoundPlayables { get { return runtimeAnimatorController != null; } }
		public int layerCount { get { return 1; } }
		public AnimatorControllerParameter[] parameters { get { return new AnimatorControllerParameter[0]; } }

		public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }

		/// <summary>The triggers set and not reset, for tests that check what the game asked to play.</summary>
		public bool IsTriggerSet(string name) { return m_triggers.Contains(StringToHash(name)); }

		public void SetTrigger(string name) { m_triggers.Add(StringToHash(name)); }
		public void SetTrigger(int id) { m_triggers.Add(id); }
		public void ResetTrigger(string name) { m_triggers.Remove(StringToHash(name)); }
		public void ResetTrigger(int id) { m_triggers.Remove(id); }
		public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_params[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object v; return m_params.TryGetValue(id, out v) && (bool)v; }
		public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_params[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { object v; return m_params.TryGetValue(StringToHash(name), out v) ? (float)v : 0f; }
		public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_params[id] = value; }
		public int GetInteger(string name) { object v; return m_params.TryGetValue(StringToHash(name), out v) ? (int)v : 0; }
		public void SetLayerWeight(int layer, float weight) { }
		public float GetLayerWeight(int layer) { return 1f; }

		// A null state name is a state that can't be found: nothing is played, as in Unity.
		public void Play(string stateName) { if (stateName != null) Play(StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1)), -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1)), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { m_stateHash = stateNameHash; m_stateStart = Time.time - normalizedTime; }
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName); }
		public void CrossFadeInFixedTime(string stateName, float transitionDuration) { Play(stateName); }
		public void Rebind() { m_params.Clear(); m_triggers.Clear(); }
		public void Update(float deltaTime) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_hash = m_stateHash, m_time = Time.time - m_stateStart }; }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
		public bool IsInTransition(int layerIndex) { return false; }
		public bool HasState(int layerIndex, int stateID) { return true; }
	}

	/// <summary>Behaviours on animator states: nothing enters states here, so their callbacks run only when called.</summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	// ---------------------------------------------------------------- sound

	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }
	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int samples { get { return (int)(length * frequency); } }
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 2;
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, length = (float)lengthSamples / frequency, channels = channels, frequency = frequency }; }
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
		public float spatialBlend { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float time { get; set; }
		public bool ignoreListenerPause { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public bool isPlaying { get { return !m_paused && m_playEnd >= 0f && (loop || Time.time < m_playEnd); } }

		public void Play() { m_paused = false; m_playEnd = Time.time + (clip == null ? 0f : clip.length / Math.Max(0.01f, Math.Abs(pitch))); }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); m_playEnd += delay; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { m_playEnd = -1f; }
		public void Pause() { m_paused = true; }
		public void UnPause() { m_paused = false; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	// ---------------------------------------------------------------- particles

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public class ParticleSystem : Component
	{
		bool m_playing;
		public bool isPlaying { get { return m_playing; } }
		public bool isStopped { get { return !m_playing; } }
		public bool isEmitting { get { return m_playing; } }
		public int particleCount { get { return 0; } }
		public float duration { get; set; } = 1f;
		public bool loop { get; set; }
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 1f;
		public float startSpeed { get; set; }
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public float playbackSpeed { get; set; } = 1f;
		public float emissionRate { get; set; }
		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(); } }
		public void Play() { m_playing = true; }
		public void Play(bool withChildren) { m_playing = true; }
		public void Stop() { m_playing = false; }
		public void Stop(bool withChildren) { m_playing = false; }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { m_playing = false; }
		public void Pause() { m_playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t) { }
		public bool IsAlive() { return m_playing; }
		public bool IsAlive(bool withChildren) { return m_playing; }

		public struct MainModule
		{
			readonly ParticleSystem m_ps;
			internal MainModule(ParticleSystem ps) { m_ps = ps; }
			public bool loop { get { return m_ps.loop; } set { m_ps.loop = value; } }
			public float duration { get { return m_ps.duration; } }
			public MinMaxGradient startColor { get { return new MinMaxGradient(m_ps.startColor); } set { m_ps.startColor = value.color; } }
			public float simulationSpeed { get { return m_ps.playbackSpeed; } set { m_ps.playbackSpeed = value; } }
		}

		public struct EmissionModule
		{
			public bool enabled { get; set; }
		}

		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
		}
	}

	public class ParticleSystemRenderer : Renderer { }

	// ---------------------------------------------------------------- text asset

	public class TextAsset : Object
	{
		readonly string m_text;
		readonly byte[] m_bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_text = text; m_bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; m_text = System.Text.Encoding.UTF8.GetString(bytes); }
		public string text { get { return m_text; } }
		public byte[] bytes { get { return m_bytes; } }
		public override string ToString() { return m_text; }
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }

	public class Font : Object
	{
		public int fontSize { get { return 14; } }
		public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font { name = fontname }; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_values = new Dictionary<string, float>();
		public bool SetFloat(string name, float value) { m_values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return m_values.TryGetValue(name, out value); }
		public AudioMixerGroup[] FindMatchingGroups(string subPath) { return new AudioMixerGroup[0]; }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; set; }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
	public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}
