// Stand-in for Unity's player loop: the list of live objects, the component lifecycle (Awake,
// OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Destroy at the end of
// the frame, Instantiate as a copy of the object tree, and the fixed-step game time. The start
// program (player/) calls Engine.Start, then Engine.RunFrame in a loop, and Engine.Quit at its end.
// A tap on a 3D collider is OnMouseDown to its object (Engine.MouseDown).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<ScriptableObject> s_assets = new List<ScriptableObject>();
		static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> s_prefabs = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Object> s_bundleAssets = new Dictionary<string, Object>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Game seconds each frame advances.</summary>
		public static float FrameStep = 0.1f;
		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; internal set; }
		public static string DataPath { get; private set; }
		public static string ResourcesPath { get; set; }
		public static string ActiveSceneName { get; internal set; } = "";

		internal static float s_time, s_realtime;

		/// <summary>Sets the data folder (PlayerPrefs file, persistentDataPath) and where Resources live.</summary>
		public static void Start(string dataPath)
		{
			DataPath = Path.GetFullPath(dataPath);
			Directory.CreateDirectory(DataPath);
			if (ResourcesPath == null) ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		}

		public static void RegisterScene(string name, Action builder) { s_sceneBuilders[name] = builder; }

		/// <summary>Makes a prefab built by the player (kept under an inactive object) what Resources.Load gives for path.</summary>
		public static void RegisterPrefab(string path, GameObject prefab) { s_prefabs[path] = prefab; }

		/// <summary>Makes a template built by the player what an AssetBundle naming it gives (a bundle's prefab).</summary>
		public static void RegisterBundleAsset(string name, GameObject template) { s_bundleAssets[name] = template; }

		internal static void BuildScene(string name)
		{
			Action builder;
			if (!s_sceneBuilders.TryGetValue(name, out builder))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered");
				return;
			}
			string previous = ActiveSceneName;
			ActiveSceneName = name;
			builder();
			ActiveSceneName = previous == "" ? name : previous;
		}

		internal static void UnloadSceneObjects()
		{
			foreach (var go in s_objects.ToArray())
				if (!go.m_dontDestroy && go.transform.parent == null) DestroyNow(go);
		}

		// ---------------------------------------------------------------- registry

		internal static void Register(GameObject go) { s_objects.Add(go); }
		internal static void AssetCreated(ScriptableObject so) { s_assets.Add(so); }
		internal static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}
		internal static void ParentChanged(GameObject go) { }

		internal static IEnumerable<GameObject> AllGameObjects() { return s_objects.Where(g => !g.m_destroyed).ToArray(); }
		internal static IEnumerable<GameObject> Roots() { return AllGameObjects().Where(g => g.transform.parent == null); }

		internal static IEnumerable<GameObject> Subtree(GameObject go, bool includeInactive)
		{
			if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy)) yield break;
			yield return go;
			foreach (Transform c in go.transform)
				foreach (var g in Subtree(c.gameObject, includeInactive)) yield return g;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type))
				return s_assets.Where(a => !a.m_destroyed && type.IsInstanceOfType(a)).Cast<Object>().ToArray();
			if (type == typeof(GameObject) || type == typeof(Object))
				return AllGameObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToArray();
			return AllGameObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.m_components)
				.Where(c => !c.m_destroyed && type.IsInstanceOfType(c))
				.Cast<Object>().ToArray();
		}

		/// <summary>Looks in the engine's own load context first (a fresh game in a test has its own copies).</summary>
		public static Type FindType(string name)
		{
			var own = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Engine).Assembly).Assemblies;
			var assemblies = own.Concat(AppDomain.CurrentDomain.GetAssemblies().Except(own)).ToArray();
			foreach (var asm in assemblies)
			{
				var t = asm.GetType(name, false);
				if (t != null) return t;
			}
			foreach (var asm in assemblies)
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				var t = types.FirstOrDefault(x => x.Name == name);
				if (t != null) return t;
			}
			return null;
		}

		// ---------------------------------------------------------------- lifecycle

		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo m;
			if (s_methods.TryGetValue((type, name), out m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
			s_methods[(type, name)] = m;
			return m;
		}

		/// <summary>Calls a message method by name, logging what it throws as Unity does.</summary>
		internal static bool Message(MonoBehaviour mb, string name, object arg = null)
		{
			var m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			try
			{
				var ps = m.GetParameters();
				var result = m.Invoke(mb, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
				// Any message that returns an IEnumerator becomes a coroutine, Update included,
				// unlike Unity, which reports an error for an Update written as a coroutine.
				if (result is IEnumerator routine) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		static void Awake(MonoBehaviour mb)
		{
			if (mb.m_awoken) return;
			mb.m_awoken = true;
			Message(mb, "Awake");
		}

		static void Enable(MonoBehaviour mb)
		{
			if (mb.m_onEnableCalled || mb.m_destroyed) return;
			mb.m_onEnableCalled = true;
			Message(mb, "OnEnable");
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_onEnableCalled) return;
			mb.m_onEnableCalled = false;
			Message(mb, "OnDisable");
		}

		internal static void ComponentAdded(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			s_behaviours.Add(mb);
			if (c.gameObject.activeInHierarchy)
			{
				Awake(mb);
				if (mb.enabled && c.gameObject.activeInHierarchy) Enable(mb);
			}
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			foreach (var g in Subtree(go, true).ToArray())
			{
				if (g != go && !g.m_activeSelf) continue;
				if (active && g.activeInHierarchy) foreach (var a in g.m_components.OfType<Animation>().ToArray()) a.PlayAutomatically();
				foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToArray())
				{
					if (mb.m_destroyed) continue;
					if (active)
					{
						if (!g.activeInHierarchy) continue;
						Awake(mb);
						if (mb.enabled && g.activeInHierarchy) Enable(mb);
					}
					else
					{
						Disable(mb);
						StopCoroutine(mb, co => true);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
			if (enabled) { Awake(mb); Enable(mb); }
			else Disable(mb);
		}

		// ---------------------------------------------------------------- destroy and instantiate

		internal static void Destroy(Object obj, float delay)
		{
			if (obj is null) return;
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		public static void DestroyNow(Object obj)
		{
			if (obj is null || obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform c in go.transform) DestroyNow(c.gameObject);
				foreach (var comp in go.m_components.ToArray()) DestroyComponent(comp);
				if (go.transform.parent != null) go.transform.parent.m_children.Remove(go.transform);
				go.m_destroyed = true;
				s_objects.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.m_components.Remove(c);
			}
			else
			{
				obj.m_destroyed = true;
				if (obj is ScriptableObject so) s_assets.Remove(so);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour mb)
			{
				Disable(mb);
				StopCoroutine(mb, co => true);
				if (mb.m_awoken) Message(mb, "OnDestroy");
				s_behaviours.Remove(mb);
			}
			c.m_destroyed = true;
		}

		internal static void Place(Object o, Vector3 position, Quaternion rotation)
		{
			var t = (o as GameObject)?.transform ?? (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
		}

		/// <summary>Copies the object's whole tree; references inside the tree point at the copies.</summary>
		internal static Object Instantiate(Object original, Transform parent)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)so.CloneShallow();
				copy.m_destroyed = false;
				CopyCollections(copy, new Dictionary<Object, Object>());
				s_assets.Add(copy);
				return copy;
			}
			var srcGo = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var cloneRoot = CloneTree(srcGo, map);
			foreach (var pair in map.ToArray())
				if (pair.Value is Component comp) CopyCollections(comp, map);
			cloneRoot.name = srcGo.name + "(Clone)";
			cloneRoot.transform.m_parent = null;
			foreach (var pair in map) if (pair.Value is GameObject g) s_objects.Add(g);
			if (parent != null) { cloneRoot.transform.m_parent = parent; parent.m_children.Add(cloneRoot.transform); }
			foreach (var pair in map)
				if (pair.Value is MonoBehaviour mb) { mb.m_awoken = mb.m_started = mb.m_onEnableCalled = false; s_behaviours.Add(mb); }
			if (cloneRoot.activeInHierarchy) HierarchyActiveChanged(cloneRoot, true);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = (GameObject)src.CloneShallow();
			go.m_destroyed = false;
			go.m_dontDestroy = false;
			SetField(go, "m_components", new List<Component>());
			map[src] = go;
			foreach (var c in src.m_components)
			{
				if (c.m_destroyed) continue;
				var cc = (Component)c.CloneShallow();
				cc.m_gameObject = go;
				go.m_components.Add(cc);
				map[c] = cc;
				if (c is Transform t)
				{
					var ct = (Transform)cc;
					SetField(ct, "m_children", new List<Transform>());
					go.SetTransformForClone(ct);
				}
			}
			foreach (Transform child in src.transform)
			{
				var cg = CloneTree(child.gameObject, map);
				cg.transform.m_parent = go.transform;
				go.transform.m_children.Add(cg.transform);
			}
			return go;
		}

		static void SetField(object target, string name, object value)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
		}

		/// <summary>Gives the copy its own lists and arrays, and points its references into the copied tree.</summary>
		static void CopyCollections(object target, Dictionary<Object, Object> map)
		{
			for (var t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				if (t.Assembly == typeof(Engine).Assembly && t.Namespace == "UnityEngine" && t != target.GetType() && (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform))) continue;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every other field keeps the shallow copy's value. Readonly fields,
					// dictionaries and plain class objects stay shared with the original, and
					// non-serialized fields are copied too. Unity copies through serialization
					// instead, which gives serialized classes their own copy and leaves
					// non-serialized fields at their defaults.
					if (f.IsInitOnly || f.Name == "m_gameObject" || f.Name == "m_parent" || f.Name == "m_children") continue;
					var v = f.GetValue(target);
					if (v == null) continue;
					if (v is Events.UnityEventBase ev)
					{
						f.SetValue(target, ev.CloneFor(x => x is Object xo && map.TryGetValue(xo, out var m) ? m : x));
					}
					else if (v is Object o)
					{
						Object mapped;
						if (map.TryGetValue(o, out mapped)) f.SetValue(target, mapped);
					}
					else if (v is Array arr && !(v is string))
					{
						var copy = (Array)arr.Clone();
						for (int i = 0; i < copy.Length; i++)
						{
							Object mapped;
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out mapped)) copy.SetValue(mapped, i);
						}
						f.SetValue(target, copy);
					}
					else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
					{
						var copy = (IList)Activator.CreateInstance(v.GetType());
						foreach (var e in list)
						{
							Object mapped;
							copy.Add(e is Object eo && map.TryGetValue(eo, out mapped) ? mapped : e);
						}
						f.SetValue(target, copy);
					}
				}
			}
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			var co = new Coroutine(owner, routine);
			if (owner == null || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (owner == null ? "" : owner.name) + "' is inactive!");
				co.m_done = true;
				return co;
			}
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var co in s_coroutines.ToArray())
				if (co.m_owner == owner && which(co)) { co.m_done = true; s_coroutines.Remove(co); }
		}

		internal static IEnumerator InvokeLater(MonoBehaviour mb, string method, float delay, float repeat)
		{
			yield return new WaitForSeconds(delay);
			do
			{
				Message(mb, method);
				if (repeat < 0) yield break;
				yield return new WaitForSeconds(repeat);
			} while (true);
		}

		/// <summary>Runs the coroutine to its next yield, going into nested routines.</summary>
		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				var top = co.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (!moved)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) { Finish(co); return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_stack.Push(nested); continue; }
				co.m_wait = y;
				if (y is WaitForSeconds ws) co.m_until = Time.time + ws.m_Seconds;
				else if (y is WaitForSecondsRealtime wr) co.m_until = Time.realtimeSinceStartup + wr.waitTime;
				co.m_waitFrame = FrameCount;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true;
			s_coroutines.Remove(co);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			var y = co.m_wait;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (co.m_waitFrame == FrameCount) return false;
			// WaitForFixedUpdate resumes like a null yield, on the next frame's pass after Update,
			// since no fixed step runs.
			if (y == null || y is WaitForFixedUpdate) return true;
			if (y is WaitForSeconds) return Time.time >= co.m_until;
			if (y is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= co.m_until;
			if (y is Coroutine other) return other.m_done;
			if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
			if (y is AsyncOperation op) return op.isDone;
			return true;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (var co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_owner == null || !co.m_owner.gameObject.activeInHierarchy) continue;
				bool ready;
				try { ready = Ready(co, endOfFrame); }
				catch (Exception e) { Debug.LogException(e); Finish(co); continue; }
				if (ready) Step(co);
			}
		}

		// ---------------------------------------------------------------- the frame

		static IEnumerable<MonoBehaviour> Live()
		{
			return s_behaviours.Where(mb => !mb.m_destroyed && mb.enabled && mb.gameObject.activeInHierarchy).ToArray();
		}

		/// <summary>Runs one frame: time, Start, Update, coroutines, animation events, LateUpdate, end of frame, destroys.</summary>
		public static void RunFrame()
		{
			FrameCount++;
			// Game time and real time advance by the fixed FrameStep each frame, unlike Unity,
			// which measures the frame. With the default 0.1 and a timeScale of 1, ten frames make
			// one game second.
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.unscaledDeltaTime = FrameStep;
			s_time += Time.deltaTime;
			s_realtime += FrameStep;
			WWW.WaitForPending();
			AsyncOperation.Tick();
			foreach (var mb in Live())
			{
				if (mb.m_started || !mb.m_awoken) continue;
				mb.m_started = true;
				Message(mb, "Start");
			}
			// No FixedUpdate is ever sent, unlike Unity, which calls it on the fixed time step
			// before Update.
			foreach (var mb in Live()) if (mb.m_started) Message(mb, "Update");
			ResumeCoroutines(false);
			Animation.FireEvents();
			Animator.FireEvents();
			foreach (var mb in Live()) if (mb.m_started) Message(mb, "LateUpdate");
			GUILayout.Labels.Clear();
			// OnGUI is sent once a frame, unlike Unity, which calls it for each GUI event, at
			// least a layout and a repaint.
			foreach (var mb in Live()) if (mb.m_started) Message(mb, "OnGUI");
			ResumeCoroutines(true);
			foreach (var entry in s_destroyQueue.ToArray())
			{
				if (entry.Value > Time.time) continue;
				s_destroyQueue.Remove(entry);
				DestroyNow(entry.Key);
			}
		}

		/// <summary>Runs frames until Application.Quit or the count is reached.</summary>
		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) RunFrame();
		}

		/// <summary>The application quit that ends the player, as on Android: OnApplicationPause(true) as the
		/// activity pauses, OnApplicationQuit to every object, then every object destroyed (OnDisable,
		/// OnDestroy), and PlayerPrefs written.</summary>
		public static void Quit()
		{
			SendApplicationMessage("OnApplicationPause", true);
			SendApplicationMessage("OnApplicationQuit");
			foreach (var go in Roots()) DestroyNow(go);
			PlayerPrefs.Save();
		}

		/// <summary>The player's tap on a 3D collider: OnMouseDown to its object's behaviours while the object is active.</summary>
		public static void MouseDown(Collider collider)
		{
			if (collider.gameObject.activeInHierarchy) collider.gameObject.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Sends OnApplicationPause/Focus/Quit to every live behaviour.</summary>
		public static void SendApplicationMessage(string name, object arg = null)
		{
			foreach (var mb in Live()) Message(mb, name, arg);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_until;
		internal int m_waitFrame;
		internal bool m_done;
		internal string m_methodName;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
			m_stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		/// <summary>
		/// Always false here, unlike Unity, which waits out waitTime in real time. The wait works
		/// only because Engine's coroutine loop reads waitTime itself, and since
		/// realtimeSinceStartup moves in FrameStep, it is counted in frames.
		/// </summary>
		public override bool keepWaiting { get { return false; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return !m_predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return m_predicate(); } }
	}

	/// <summary>An operation that finishes after a frame (loads run at once here).</summary>
	public class AsyncOperation : YieldInstruction
	{
		static readonly List<AsyncOperation> s_pending = new List<AsyncOperation>();
		internal Action m_work;
		public bool isDone { get; internal set; }
		public event Action<AsyncOperation> completed;

		internal AsyncOperation(Action work) { m_work = work; s_pending.Add(this); }
		public AsyncOperation() { }

		/// <summary>
		/// Each pending operation runs all its work and completes at the start of the next frame,
		/// unlike Unity, where an operation can take several frames and report progress.
		/// </summary>
		internal static void Tick()
		{
			foreach (var op in s_pending.ToArray())
			{
				s_pending.Remove(op);
				try { op.m_work?.Invoke(); }
				catch (Exception e) { Debug.LogException(e); }
				op.isDone = true;
				op.completed?.Invoke(op);
			}
		}
	}
}
