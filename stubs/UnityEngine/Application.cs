// Stand-in for Unity's static services: Time (from the Engine loop), Debug (to the console),
// Application (Android, the data folder), PlayerPrefs (a JSON file in the data folder), Screen,
// Input (no devices: a run presses a key for one frame) and the inspector attributes (no effect).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return Engine.s_time; } }
		/// <summary>
		/// Advances by the fixed Engine.FrameStep each frame rather than with the wall clock as in
		/// Unity, so real-time waits are counted in frames.
		/// </summary>
		public static float realtimeSinceStartup { get { return Engine.s_realtime; } }
		/// <summary>
		/// Engine.RunFrame sets this to FrameStep times timeScale, a fixed step, unlike Unity,
		/// which measures how long the last frame took.
		/// </summary>
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum StackTraceLogType { ScriptOnly = 1 }

	public interface ILogger
	{
		void LogWarning(string tag, object message);
	}

	class ConsoleLogger : ILogger
	{
		public void LogWarning(string tag, object message) { Debug.LogWarning(tag + ": " + message); }
	}

	public static class Debug
	{
		static readonly ILogger s_logger = new ConsoleLogger();
		public static ILogger logger { get { return s_logger; } }

		/// <summary>Raised for each line logged, with its level (the tests read the log through it).</summary>
		public static event Action<LogType, string> Logged;

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine("[" + type + "] " + text);
			Logged?.Invoke(type, text);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		/// <summary>
		/// Does nothing here, unlike Unity, where it pauses the editor.
		/// </summary>
		public static void Break() { }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18
	}

	public static class Application
	{
		/// <summary>
		/// Fixed to Android, playing and English whatever the machine, unlike Unity, which reports
		/// the running platform and the device language.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static string identifier { get { return "com.melrilor.clicker"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static StackTraceLogType stackTraceLogType { get; set; }
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }

		static string Folder(string name)
		{
			var path = Path.Combine(Engine.DataPath ?? Path.GetFullPath("data"), name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void Quit()
		{
			// The player's loop ends and the player's end quits (Engine.Quit).
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}

		/// <summary>
		/// These only log the URL or file name, unlike Unity, which opens the URL or writes the
		/// image; superSize is ignored.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		public static void CaptureScreenshot(string filename) { Debug.Log("Application.CaptureScreenshot " + filename); }
		public static void CaptureScreenshot(string filename, int superSize) { CaptureScreenshot(filename); }
	}

	/// <summary>Kept in PlayerPrefs.json in the data folder, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_values;

		static string FilePath { get { return Path.Combine(Engine.DataPath ?? Path.GetFullPath("data"), "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				}
				return s_values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
		}
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y }
	public enum TouchPhase { Began, Moved, Ended = 3 }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
		public float pressure;
		public float maximumPossiblePressure;
	}

	/// <summary>No input devices: nothing is pressed but the key a run presses for one frame.</summary>
	public static class Input
	{
		static KeyCode s_key;
		static int s_frame = -1;

		/// <summary>Presses key during the next frame (the phone's back key is Escape).</summary>
		public static void PressKey(KeyCode key) { s_key = key; s_frame = Engine.FrameCount + 1; }

		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool touchPressureSupported { get { return false; } }
		public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
		public static bool GetKeyDown(KeyCode key) { return key == s_key && Engine.FrameCount == s_frame; }
		/// <summary>
		/// Always false, even for the key PressKey pressed, so a release is never seen, unlike
		/// Unity.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	public class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute(float height) { this.height = height; } }
	public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	public class ExecuteInEditMode : Attribute { }
	public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.Assertions
{
	/// <summary>The game only imports the namespace; a namespace is seen from another assembly only through a type in it.</summary>
	public static class Assert { }
}
