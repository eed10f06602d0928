// The start: does the engine's part on the engine stand-in. It builds each level scene from the
// game's classes and plays it by commands typed on standard input, one a line.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// With no argument the game opens on Level1, as the tests do.
		string level = args.FirstOrDefault() ?? "Level1";
		if (!Start(level))
		{
			Console.WriteLine("unknown level: " + level);
			return;
		}
		string line;
		// Reading stops at end of input or once Do returns false, which happens only after a frame
		// finds the game quitting.
		while ((line = Console.ReadLine()) != null && Do(line)) { }
	}

	/// <summary>Registers the levels and loads the one named; false when there is none.</summary>
	public static bool Start(string level)
	{
		// Index 0 is Menu and LevelN sits at index N, so a level's build index is its number. For
		// example, Level7 is index 7, and Level12 is the last at 12.
		Engine.Levels = new[] { "Menu" }.Concat(Enumerable.Range(1, 12).Select(i => "Level" + i)).ToArray();
		// Engine.Load hands the level's name to Build, so every load, including ones the game asks
		// for, rebuilds the scene here.
		Engine.Builder = Build;
		// An unknown name gives -1, and then nothing is loaded and Main reports it.
		int index = Array.IndexOf(Engine.Levels, level);
		if (index >= 0)
			Engine.Load(index);
		return index >= 0;
	}

	/// <summary>Carries out one command; false once the game has quit.</summary>
	public static bool Do(string line)
	{
		// Runs of spaces collapse, so an empty or blank line yields no words and falls to case
		// null, doing nothing.
		var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w.FirstOrDefault())
			{
				case null: break;
				case "frame":
					// "frame 5" runs five frames, stopping early if one of them sets Quitting.
					// Drawn is printed once after the loop, so only the last frame's GUI shows.
					for (int n = w.Length > 1 ? int.Parse(w[1]) : 1; n > 0; n--)
					{
						Engine.Frame();
						if (Engine.Quitting)
						{
							Console.WriteLine("quit");
							return false;
						}
					}
					Engine.Drawn.ForEach(Console.WriteLine);
					break;
				// The click lasts for one frame: the frame loop clears it after OnGUI.
				case "click": Engine.Click = new Vector2(float.Parse(w[1]), float.Parse(w[2])); break;
				case "touch":
					// A touch stays in place across frames until the next touch command. "touch"
					// alone lifts every finger, and the phase must be a TouchPhase name such as
					// Stationary.
					Input.touches = w.Length == 1 ? new Touch[0]
						: new[] { new Touch { position = new Vector2(float.Parse(w[1]), float.Parse(w[2])), phase = Enum.Parse<TouchPhase>(w[3]) } };
					break;
				// Only the x tilt is set; y and z go back to 0.
				case "tilt": Input.acceleration = new Vector3(float.Parse(w[1]), 0, 0); break;
				case "axis": Input.axes[w[1]] = float.Parse(w[2]); break;
				// The frame loop empties keysDown at its end, so a key counts during the next
				// frame only.
				case "key": Input.keysDown.Add(Enum.Parse<KeyCode>(w[1])); break;
				// The contact is delivered at once, between frames, not inside the next frame.
				case "hit": Engine.Contact(Collider(w[1]), Collider(w[2])); break;
				case "show": Show(Find(w[1])); break;
				case "pref":
					// With a value this stores it; without one it prints the stored int, which is
					// 0 for an unset key.
					if (w.Length > 2) PlayerPrefs.SetInt(w[1], int.Parse(w[2]));
					else Console.WriteLine(PlayerPrefs.GetInt(w[1]));
					break;
				case "screen": Screen.width = int.Parse(w[1]); Screen.height = int.Parse(w[2]); break;
				default: Console.WriteLine("unknown command: " + w[0]); break;
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
		{
			Console.WriteLine("skipped: " + e.Message);
		}
		return true;
	}

	/// <summary>
	/// The first object with that name wins, and a missing one throws ArgumentException, which Do's
	/// filter turns into a skipped line.
	/// </summary>
	static GameObject Find(string name) =>
		Engine.Objects.FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("unknown object: " + name);

	static Collider Collider(string name) =>
		Find(name).GetComponent<Collider>() ?? throw new ArgumentException(name + " has no collider");

	static void Show(GameObject o)
	{
		Console.WriteLine($"{o.name} tag {o.tag} position {o.transform.position} rotation {o.transform.eulerAngles}");
		// Each component except Transform lists its public fields, static ones included.
		foreach (var c in o.GetComponents<Component>().Where(c => !(c is Transform)))
			foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
				Console.WriteLine($"  {c.GetType().Name}.{f.Name} = {Text(f.GetValue(c))}");
	}

	/// <summary>
	/// Material is tested before UnityEngine.Object because it is one, and array items go through
	/// Text again.
	/// </summary>
	static string Text(object value) => value switch
	{
		null => "none",
		Material m => "colour " + m.color,
		UnityEngine.Object o => o.name,
		GUIStyle s => s.name,
		Array a => "[" + string.Join(", ", a.Cast<object>().Select(Text)) + "]",
		_ => value.ToString()
	};

	/// <summary>Builds a level scene: Menu is empty, every other level holds the same route.</summary>
	public static void Build(string level)
	{
		// The tests count these lines to see how often a level was built.
		Console.WriteLine("level " + level);
		if (level == "Menu")
			return;
		var game = new GameObject("game");
		var main = game.AddComponent<CarMain>();
		game.AddComponent<Timer>().timer = 120;
		game.AddComponent<GoogleMobileAdsDemoScript>();
		game.AddComponent<AudioSource>();

		// The bus starts at the origin; gates, restart and finish are triggers, while obstacle and
		// wall are solid.
		var bus = Solid("bus", 0, 0, false);
		bus.tag = "Player";
		bus.AddComponent<Rigidbody>();
		bus.AddComponent<AudioSource>();
		var car = bus.AddComponent<CarControl>();
		bus.AddComponent<CarSettings>();
		bus.AddComponent<CarCameras>().CameraLookAtPoint = bus.transform;
		bus.AddComponent<CarSound>();
		// Gates are placed at z 50, 100 and 150 and stored in that order, so gate1 is the first
		// checkpoint.
		bus.AddComponent<player>().checkPointArray = Enumerable.Range(1, 3).Select(i =>
		{
			var gate = Solid("gate" + i, 0, 50 * i, true);
			gate.AddComponent<Renderer>();
			gate.AddComponent<checkpoints>().playerTransform = bus.transform;
			return gate.transform;
		}).ToArray();
		bus.AddComponent<busCollider>();
		bus.AddComponent<Collision_counter>();
		Solid("restart", -20, 100, true).AddComponent<restartArea>();
		Solid("finish", 0, 200, true).AddComponent<finishArea>();
		// The tag keeps this spelling.
		Solid("obstacle", 4, 30, false).tag = "Obstecle";
		Solid("wall", -8, 80, false);

		var camera = new GameObject("camera");
		camera.AddComponent<SmoothFollow>().target = bus.transform;
		main.MainCamera = camera.AddComponent<CameraControl>();
		var minimap = new GameObject("minimap");
		minimap.transform.position = new Vector3(0, 50, 0);
		minimap.AddComponent<camera>().followObj = bus.transform;

		main.Cars = new[] { car };
		main.arrow = new GameObject("arrow");
		// The pedal textures array is also stored on CarMain. At the default 1024×768 the
		// accelerator covers x 854 to 1004 and y 598 to 748. Its place is fixed at build time, so
		// a later screen command does not move it.
		main.accelerator = Pedal("accelerator", Screen.width - 170, main.btn_accelerator = Textures("accelerator"));
		main.brake = Pedal("brake", 20, main.btn_brake = Textures("brake"));
		main.threestartime = 60;
		main.twostartime = 90;
		main.s = level;
		// Only these three components get placeholders.
		foreach (var c in new Component[] { main, game.GetComponent<Timer>(), bus.GetComponent<busCollider>() })
			Placeholders(c);
	}

	static GameObject Solid(string name, float x, float z, bool trigger)
	{
		var o = new GameObject(name);
		o.transform.position = new Vector3(x, 0, z);
		o.AddComponent<Collider>().isTrigger = trigger;
		return o;
	}

	/// <summary>
	/// Index 0 is the released texture and index 1 the pressed one, as the tests read back
	/// "accelerator up" and "accelerator down".
	/// </summary>
	static Texture2D[] Textures(string pedal) =>
		new[] { new Texture2D { name = pedal + " up" }, new Texture2D { name = pedal + " down" } };

	/// <summary>A pedal 150 pixels square, 20 pixels from the screen's bottom edge.</summary>
	static GUITexture Pedal(string name, float x, Texture2D[] textures)
	{
		var pedal = new GameObject(name).AddComponent<GUITexture>();
		// A top of height − 170 with a 150 height leaves 20 pixels below it.
		pedal.pixelInset = new Rect(x, Screen.height - 170, 150, 150);
		pedal.texture = textures[0];
		return pedal;
	}

	/// <summary>Every texture or clip the scene leaves empty gets a blank one named after its field.</summary>
	static void Placeholders(Component c)
	{
		// GetFields() also returns public static fields. Only fields typed exactly Texture or
		// AudioClip are filled, so one declared as Texture2D stays empty.
		foreach (var f in c.GetType().GetFields())
			if ((f.FieldType == typeof(Texture) || f.FieldType == typeof(AudioClip)) && f.GetValue(c) == null)
			{
				// The blank is created from the field's own type, which needs a parameterless
				// constructor.
				var blank = (UnityEngine.Object)Activator.CreateInstance(f.FieldType);
				blank.name = f.Name;
				f.SetValue(c, blank);
			}
	}
}
