// The host that stands in for Unity's player: starts the game (first scene "LevelSelector"), runs its frames and
// passes on typed commands as input; answers each with what was logged and what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

public class Host
{
	public const string Help = "commands: frames N | click NAME | down X Y | move X Y | up X Y | key Escape | show | objects | prefs | quit";

	string lastScreen = "";

	// What the first frame logged and showed.
	public string Opening { get; private set; }

	// True after quit, or when the game asked to quit (Application.Quit).
	public bool Stopped { get; private set; }

	// A fresh start, as a new run of the app: engine and game statics reset, prefs read from prefsFile, a screen of
	// width x height pixels, the first scene loaded by the first frame.
	public static Host Start(string prefsFile, int width = 1024, int height = 768)
	{
		// The prefs path is set first, so this run uses the given file, and Prefs() shows that
		// same file.
		PlayerPrefs.FilePath = prefsFile;
		Engine.Reset();
		UnityEngine.Screen.width = width;
		UnityEngine.Screen.height = height;
		// Game statics go back to their first-start values, so nothing from an earlier run in this
		// process carries into this one.
		ResetStatics(typeof(Game).Assembly);
		Scenes.Register();
		// The load is only queued here. The single frame stepped below is what loads the scene.
		Application.LoadLevelAsync("LevelSelector");
		Host host = new Host();
		// lastScreen is still empty at this point, so the opening always includes the full screen.
		host.Opening = host.Finish(host.Step(1), true);
		return host;
	}

	// Runs one command line and returns the text to print.
	public string Run(string commandLine)
	{
		// A null separator splits on any whitespace, so a run of spaces or tabs counts as one gap.
		string[] words = commandLine.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # give no output and run no frame.
		if (words.Length == 0 || words[0].StartsWith("#"))
			return "";
		StringBuilder output = new StringBuilder();
		// Only commands that advance the game report the screen. show, objects, prefs and quit
		// turn this off.
		bool screen = true;
		string error = null;
		switch (words[0])
		{
		case "frames":
			int count;
			// frames 0 is allowed. No frame runs, but pending log lines and a changed screen are
			// still reported.
			if (words.Length != 2 || !int.TryParse(words[1], out count) || count < 0)
				error = "usage: frames N";
			else
				output.Append(Step(count));
			break;
		case "click":
			// A click with no stage, or with no matching visible object, runs no frame.
			if (words.Length != 2)
				error = "usage: click NAME";
			else if (!Click(words[1]))
				error = "no visible object named " + words[1];
			else
				output.Append(Step(1));
			break;
		case "down":
		case "move":
		case "up":
			Vector3 position;
			if (!Point(words, out position))
				error = "usage: " + words[0] + " X Y";
			else
			{
				// down and move hold the button and up releases it. Each then runs one frame so
				// the game sees the change.
				Input.SetMouse(position, words[0] != "up");
				output.Append(Step(1));
			}
			break;
		case "key":
			KeyCode key;
			// Enum.TryParse also accepts plain numbers, so IsDefined is needed to refuse a value
			// that names no key.
			if (words.Length != 2 || !Enum.TryParse(words[1], out key) || !Enum.IsDefined(typeof(KeyCode), key))
				error = "unknown key: " + (words.Length > 1 ? words[1] : "");
			else
			{
				Input.PressKey(key);
				output.Append(Step(1));
			}
			break;
		case "show":
			screen = false;
			// The shown screen becomes the baseline, so the next command reports only what changed
			// after it.
			lastScreen = Screen();
			output.Append(lastScreen);
			break;
		case "objects":
			screen = false;
			output.Append(Objects());
			break;
		case "prefs":
			screen = false;
			output.Append(Prefs());
			break;
		case "quit":
			screen = false;
			Stopped = true;
			break;
		default:
			error = "unknown command: " + words[0] + " (" + Help + ")";
			break;
		}
		// An error runs no frame and leaves the log untaken. Those lines come out with the next
		// command that succeeds.
		if (error != null)
			return error + "\n";
		return Finish(output.ToString(), screen);
	}

	// Appends what was logged and, if asked, the screen when it changed.
	string Finish(string text, bool screen)
	{
		StringBuilder output = new StringBuilder(text);
		foreach (string line in Engine.TakeLog())
			output.Append("log: ").Append(line).Append('\n');
		if (screen)
		{
			string now = Screen();
			if (now == lastScreen)
				output.Append("(screen unchanged)\n");
			else
				output.Append("screen:\n").Append(now);
			lastScreen = now;
		}
		// This is checked after every command, so a quit the game asks for in any frame ends the
		// session.
		if (Application.QuitRequested)
			Stopped = true;
		return output.ToString();
	}

	// Runs frames; an exception thrown by game code is printed and the next frame goes on.
	string Step(int count)
	{
		StringBuilder errors = new StringBuilder();
		// Once the game asks to quit, the remaining frames are skipped.
		for (int i = 0; i < count && !Application.QuitRequested; i++)
		{
			try
			{
				Engine.Frame();
			}
			catch (Exception e)
			{
				// The loop goes on after a throw, so one bad frame does not end the session.
				errors.Append("exception in frame ").Append(Engine.FrameCount).Append(": ").Append(e).Append('\n');
			}
		}
		return errors.ToString();
	}

	// The touch reaches the game's listeners; an exception they throw is logged, as Unity does.
	static bool Click(string name)
	{
		MovieClipOverlayCameraBehaviour overlay = MovieClipOverlayCameraBehaviour.instance;
		try
		{
			return overlay != null && overlay.stage != null && overlay.stage.Click(name);
		}
		catch (Exception e)
		{
			Engine.Log("exception: " + e);
			// Returns true so the command still counts as a click and a frame runs after it.
			return true;
		}
	}

	static bool Point(string[] words, out Vector3 position)
	{
		// Both start at zero because out arguments must be set even when parsing fails. The result
		// says whether the point can be used.
		float x = 0, y = 0;
		bool ok = words.Length == 3
			&& float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
		position = new Vector3(x, y, 0);
		return ok;
	}

	// The stage as uniSWF would draw it.
	public static string Screen()
	{
		MovieClipOverlayCameraBehaviour overlay = MovieClipOverlayCameraBehaviour.instance;
		if (overlay == null || overlay.stage == null)
			return "(no stage)\n";
		return overlay.stage.Dump();
	}

	// Active objects (sounds left out) with world and screen positions, enemies alive, the aim lines.
	public static string Objects()
	{
		StringBuilder text = new StringBuilder();
		Camera camera = Camera.main;
		foreach (GameObject item in Engine.Objects)
		{
			// Only child objects that carry an AudioSource are treated as sounds. A root object
			// with one is still listed.
			if (!item.activeInHierarchy || (item.transform.parent != null && item.GetComponent<AudioSource>() != null))
				continue;
			Vector3 world = item.transform.position;
			text.Append(Path(item.transform)).Append(" at ").Append(Format(world));
			if (camera != null)
			{
				Vector3 screen = camera.WorldToScreenPoint(world);
				// Screen coordinates are rounded to whole pixels.
				text.Append(" screen ").Append(Math.Round(screen.x)).Append(' ').Append(Math.Round(screen.y));
			}
			if (item.tag != "Untagged")
				text.Append(" tag ").Append(item.tag);
			text.Append('\n');
		}
		text.Append("enemies alive: ").Append(Game.NbEnemyAlive()).Append('\n');
		if (Controller._Instance != null)
		{
			text.Append("aim line: ").Append(Line(Controller._Instance.GetComponent<LineRenderer>())).Append('\n');
			GameObject game = GameObject.Find("Game");
			if (game != null)
				text.Append("mushroom line: ").Append(Line(game.GetComponent<LineRenderer>())).Append('\n');
		}
		return text.ToString();
	}

	static string Line(LineRenderer line)
	{
		if (line == null || !line.enabled)
			return "off";
		// Only the line's first two points are read.
		return Format(line.positions[0]) + " to " + Format(line.positions[1]) + " " + ColorName(line.startColor);
	}

	static string ColorName(Color color)
	{
		string[] names = { "red", "green", "yellow", "white" };
		Color[] colors = { Color.red, Color.green, Color.yellow, Color.white };
		for (int i = 0; i < colors.Length; i++)
		{
			// Alpha is ignored, so a line that fades to transparent still gets its colour's name.
			if (color.r == colors[i].r && color.g == colors[i].g && color.b == colors[i].b)
				return names[i];
		}
		return string.Format(CultureInfo.InvariantCulture, "rgb({0:0.##}, {1:0.##}, {2:0.##})", color.r, color.g, color.b);
	}

	static string Path(Transform transform)
	{
		return transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;
	}

	static string Format(Vector3 v)
	{
		return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", Round(v.x), Round(v.y), Round(v.z));
	}

	// Two decimals, and no "-0".
	static string Round(float value)
	{
		// Adding 0.0 turns negative zero into positive zero, so -0.001 prints as "0" rather than
		// "-0".
		return (Math.Round(value, 2) + 0.0).ToString("0.##", CultureInfo.InvariantCulture);
	}

	static string Prefs()
	{
		return File.Exists(PlayerPrefs.FilePath) ? File.ReadAllText(PlayerPrefs.FilePath) : "(no prefs)\n";
	}

	// A new run of the app starts with the game's statics at their initial values: they are noted at the first
	// start of this process and put back at each start (collections, which start empty, as new empty ones); the host's
	// own statics, this record among them, are left out.
	static Dictionary<FieldInfo, object> initialStatics;

	static void ResetStatics(Assembly assembly)
	{
		// The initial values are recorded once per process, at the first start, before the game
		// has changed any of them.
		if (initialStatics == null)
		{
			initialStatics = new Dictionary<FieldInfo, object>();
			foreach (Type type in assembly.GetTypes())
			{
				// Open generic types have no static fields that can be read. The host's own
				// fields, this record included, must survive a restart.
				if (type.IsGenericTypeDefinition || type == typeof(Host))
					continue;
				// The static constructor runs first so that field initialisers have set the values
				// being recorded.
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Constants and readonly fields are left out because the game cannot reassign
					// them.
					if (!field.IsLiteral && !field.IsInitOnly)
						initialStatics[field] = field.GetValue(null);
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> entry in initialStatics)
		{
			object value = entry.Value;
			// A collection is replaced by a new empty one of the same type. The recorded instance
			// is not reused, because the game has filled it since.
			if (value is System.Collections.ICollection)
				value = Activator.CreateInstance(value.GetType());
			entry.Key.SetValue(null, value);
		}
	}
}
