// Stand-in for Unity 4's UnityEngine: services. Time, PlayerPrefs (a key=value file), Application (scene loads
// through the Engine), AsyncOperation, Screen, Input (set by the host), Debug, Random (fixed seed), Resources
// (blank placeholders), the small enums and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameLength = 1f / 30f;
		internal static double now;
		internal static double fixedNow;
		internal static double realNow;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get; internal set; } = FrameLength;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return (float)realNow; } }

		internal static void Reset()
		{
			now = 0;
			fixedNow = 0;
			realNow = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			deltaTime = FrameLength;
		}
	}

	// Ints kept in a text file of key=value lines, read on first use and written on each SetInt.
	public static class PlayerPrefs
	{
		static string path = "playerprefs.txt";
		static Dictionary<string, int> values;

		public static string FilePath
		{
			get { return path; }
			set
			{
				path = value;
				values = null;
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			int v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			File.WriteAllLines(path, values.OrderBy(p => p.Key, StringComparer.Ordinal)
				.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
		}

		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, int>();
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path))
						{
							int eq = line.LastIndexOf('=');
							int v;
							if (eq > 0 && int.TryParse(line.Substring(eq + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
							{
								values[line.Substring(0, eq)] = v;
							}
						}
					}
				}
				return values;
			}
		}

		internal static void Reload()
		{
			values = null;
		}
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14
	}

	public static class Application
	{
		public static int targetFrameRate = -1;

		// Host hook: set by Quit.
		public static bool QuitRequested { get; set; }

		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static string loadedLevelName { get; internal set; }

		// The load completes at the start of the next Engine.Frame.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Engine.RequestLoad(levelName);
		}

		public static void OpenURL(string url)
		{
			Engine.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			Engine.Log("Quit");
			QuitRequested = true;
		}
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		// Settable by the host; 1024 x 768 after Engine.Reset.
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static int sleepTimeout { get; set; }
	}

	public enum KeyCode
	{
		Escape = 27
	}

	// The host sets the mouse and keys between frames; edges are computed at the start of the next frame.
	public static class Input
	{
		static Vector3 pendingPosition;
		static bool pendingButton;
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		static Vector3 position;
		static bool button, buttonDown, buttonUp;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return position; } }

		// Host hook: mouse position and left button held, from the next frame on.
		public static void SetMouse(Vector3 position, bool button)
		{
			pendingPosition = position;
			pendingButton = button;
		}

		// Host hook: GetKeyDown(key) is true during the next frame only.
		public static void PressKey(KeyCode key)
		{
			pendingKeys.Add(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetMouseButton(int b)
		{
			return b == 0 && button;
		}

		public static bool GetMouseButtonDown(int b)
		{
			return b == 0 && buttonDown;
		}

		public static bool GetMouseButtonUp(int b)
		{
			return b == 0 && buttonUp;
		}

		internal static void BeginFrame()
		{
			buttonDown = pendingButton && !button;
			buttonUp = !pendingButton && button;
			button = pendingButton;
			position = pendingPosition;
			keysDown.Clear();
			keysDown.UnionWith(pendingKeys);
			pendingKeys.Clear();
		}

		internal static void Reset()
		{
			pendingPosition = position = Vector3.zero;
			pendingButton = button = buttonDown = buttonUp = false;
			pendingKeys.Clear();
			keysDown.Clear();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log(message == null ? "Null" : message.ToString());
		}
	}

	public static class Random
	{
		const int Seed = 12345;
		static System.Random rng = new System.Random(Seed);

		public static float value { get { return (float)rng.NextDouble(); } }

		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)rng.NextDouble();
		}

		// max is excluded.
		public static int Range(int min, int max)
		{
			return max <= min ? min : rng.Next(min, max);
		}

		internal static void Reset()
		{
			rng = new System.Random(Seed);
		}
	}

	// The project ships no assets: Load gives a blank placeholder, an object named after the path's last part
	// under an inactive root kept across loads (so Find ignores it and its copies are active, as a prefab's are),
	// with a component of the asked type when that type is a Component.
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static GameObject root;

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.FullName;
			Object found;
			if (loaded.TryGetValue(key, out found) && found)
			{
				return found;
			}
			bool component = typeof(Component).IsAssignableFrom(systemTypeInstance);
			if (!component && !systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
			{
				return null;
			}
			if (!root)
			{
				root = new GameObject("Resources");
				root.SetActive(false);
				Object.DontDestroyOnLoad(root);
			}
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.transform.parent = root.transform;
			Object result = go;
			if (systemTypeInstance == typeof(Transform))
			{
				result = go.transform;
			}
			else if (component)
			{
				result = go.AddComponent(systemTypeInstance);
			}
			loaded[key] = result;
			return result;
		}
	}

	public enum SpriteAlignment
	{
		Center = 0,
		TopCenter = 2,
		TopRight = 3,
		BottomLeft = 6,
		BottomRight = 8
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string name)
		{
		}
	}
}
