// Stand-in for the Unity engine's services: Debug, Application, PlayerPrefs, JsonUtility, Screen, Cursor,
// SystemInfo, Input and Analytics (headless, written from the game's calls); not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum SystemLanguage { English, Russian, Unknown }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum CursorMode { Auto, ForceSoftware }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum AudioType { UNKNOWN, ACC, AIFF, MPEG, OGGVORBIS, WAV }
	public enum KeyCode
	{
		None, Return, Escape, Space, KeypadEnter, LeftShift, RightShift,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
	}

	public static class Debug
	{
		/// <summary>
		/// Read from an environment variable here; in Unity this reports whether the player is a
		/// development build.
		/// </summary>
		public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD") == "1"; } }
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		// The language of the machine's user interface.
		public static SystemLanguage systemLanguage
		{
			get
			{
				// Only English and Russian are told apart and every other language gives Unknown,
				// unlike Unity, which names many more.
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "en": return SystemLanguage.English;
					case "ru": return SystemLanguage.Russian;
					default: return SystemLanguage.Unknown;
				}
			}
		}
		public static int targetFrameRate = -1;
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "finance-game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static void Quit() { Headless.Quit(); }
		/// <summary>
		/// Only prints the URL to standard output, where Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	// Kept as one small JSON file under persistentDataPath, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;
		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedFrom != Application.persistentDataPath) Reload();
				return values;
			}
		}
		internal static void Reload()
		{
			loadedFrom = Application.persistentDataPath;
			values = System.IO.File.Exists(File)
				? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
				: new Dictionary<string, JsonElement>();
		}
		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}
		public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue;
		}
	}

	// Public and [SerializeField] fields, as the engine's serializer sees them.
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var stream = new MemoryStream();
			using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			foreach (FieldInfo f in Cloner.Fields(obj.GetType()))
			{
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj), depth);
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, int depth)
		{
			switch (v)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); break;
				case float f: w.WriteNumberValue(f); break;
				case double d: w.WriteNumberValue(d); break;
				case Object o:
					w.WriteStartObject();
					// Every object reference is written with instance ID zero, unlike Unity, which
					// writes the object's own ID.
					w.WriteNumber("instanceID", 0);
					w.WriteEndObject();
					break;
				case IList list:
					w.WriteStartArray();
					foreach (object item in list) WriteValue(w, item, depth);
					w.WriteEndArray();
					break;
				default:
					if (v.GetType().IsPrimitive || v is decimal) w.WriteNumberValue(Convert.ToDecimal(v));
					else if (depth < 10) WriteObject(w, v, depth + 1); // nesting stops at ten levels, as in the engine
					else w.WriteNullValue();
					break;
			}
		}

		public static T FromJson<T>(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return (T)ReadValue(doc.RootElement, typeof(T));
		}

		static object ReadValue(JsonElement e, Type t)
		{
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return e.GetString();
			if (t == typeof(bool)) return e.GetBoolean();
			if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
			if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (JsonElement x in e.EnumerateArray()) list.Add(ReadValue(x, item));
				if (!t.IsArray) return list;
				Array a = Array.CreateInstance(item, list.Count);
				list.CopyTo(a, 0);
				return a;
			}
			object obj;
			try { obj = Activator.CreateInstance(t, true); }
			catch (Exception) { obj = RuntimeHelpers.GetUninitializedObject(t); }
			foreach (FieldInfo f in Cloner.Fields(t))
				if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(obj, ReadValue(v, f.FieldType));
			return obj;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		// Kept in PlayerPrefs, as the player keeps the window's mode from one run to the next.
		public static int width { get { return PlayerPrefs.GetInt("Screen width", 1920); } }
		public static int height { get { return PlayerPrefs.GetInt("Screen height", 1080); } }
		public static bool fullScreen { get { return PlayerPrefs.GetInt("Screen fullscreen", 1) == 1; } set { PlayerPrefs.SetInt("Screen fullscreen", value ? 1 : 0); } }
		/// <summary>
		/// A fixed 96 here, unlike Unity, which reports the display's value.
		/// </summary>
		public static float dpi { get { return 96f; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		public static Resolution[] resolutions
		{
			get
			{
				return new[] { (1280, 720), (1366, 768), (1600, 900), (1920, 1080) }
					.Select(r => new Resolution { width = r.Item1, height = r.Item2 }).ToArray();
			}
		}
		/// <summary>
		/// Only stores the values in PlayerPrefs; no window changes size.
		/// </summary>
		public static void SetResolution(int w, int h, bool full)
		{
			PlayerPrefs.SetInt("Screen width", w);
			PlayerPrefs.SetInt("Screen height", h);
			fullScreen = full;
		}
	}

	public static class Cursor
	{
		/// <summary>
		/// Empty: the cursor never changes in this stub.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	public static class SystemInfo
	{
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
	}

	// Keys and mouse buttons pressed through the Headless hooks last for one frame.
	public static class Input
	{
		static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
		static HashSet<KeyCode> keysNow = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return 0; } }

		public static void PressKey(KeyCode key) { keysNext.Add(key); }
		public static void SetMousePosition(Vector3 p) { mousePosition = p; }

		static HashSet<int> downNext = new HashSet<int>();
		static HashSet<int> downNow = new HashSet<int>();
		static HashSet<int> upNext = new HashSet<int>();
		static HashSet<int> upNow = new HashSet<int>();
		static HashSet<int> held = new HashSet<int>();
		// Down the next frame, then held until released; up the frame after the release.
		public static void HoldMouseButton(int button)
		{
			downNext.Add(button);
			held.Add(button);
		}
		public static void ReleaseMouseButton(int button) { if (held.Remove(button)) upNext.Add(button); }

		internal static void NextFrame()
		{
			keysNow = keysNext;
			keysNext = new HashSet<KeyCode>();
			upNow = upNext;
			downNow = downNext;
			upNext = new HashSet<int>(downNow.Where(b => !held.Contains(b)));
			downNext = new HashSet<int>();
		}
		internal static void Clear()
		{
			keysNext.Clear();
			keysNow.Clear();
			downNext.Clear();
			downNow.Clear();
			upNext.Clear();
			upNow.Clear();
			held.Clear();
			mousePosition = Vector3.zero;
		}

		/// <summary>
		/// Keys last one frame here, so GetKey answers as GetKeyDown does, unlike Unity, where it
		/// stays true while the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key); }
		// Key names as the engine spells them: "escape", "space", "1", "[1]" (keypad).
		public static bool GetKeyDown(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0])) return GetKeyDown(KeyCode.Alpha0 + (name[0] - '0'));
			if (name.Length == 3 && name[0] == '[' && char.IsDigit(name[1])) return GetKeyDown(KeyCode.Keypad0 + (name[1] - '0'));
			// An unknown name gives false here, unlike Unity, which throws ArgumentException.
			return Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k) && GetKeyDown(k);
		}
		public static bool GetMouseButton(int button) { return downNow.Contains(button) || held.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return downNow.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return upNow.Contains(button); }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, Disabled }

	// Events wait in a queue until FlushEvents sends them: here one line each on standard error.
	public static class Analytics
	{
		public static bool enabled;
		public static bool deviceStatsEnabled;
		static readonly List<string> queued = new List<string>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (!enabled)
				return AnalyticsResult.Disabled;
			queued.Add("Analytics event " + customEventName + ": " + string.Join(", ", eventData.Select(pair => pair.Key + " = " + pair.Value)));
			return AnalyticsResult.Ok;
		}
		public static void FlushEvents()
		{
			foreach (string line in queued)
				Console.Error.WriteLine(line);
			queued.Clear();
		}
	}
}

namespace UnityEngine.Audio
{
	internal static class AudioNamespace { }
}
