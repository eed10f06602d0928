// Stand-in for the Unity engine: the part of its API that src/ calls, with a small frame loop
// (Engine) in place of the player. Nothing is rendered and no sound is played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public float magnitude => MathF.Sqrt(x * x + y * y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public float magnitude => MathF.Sqrt(Dot(this, this));
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		internal N.Vector3 N => new N.Vector3(x, y, z);
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Quaternion
	{
		internal N.Quaternion q;
		public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };
		// Degrees; turns about z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) =>
			new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad) };
		public static Vector3 operator *(Quaternion r, Vector3 v)
		{
			var t = N.Vector3.Transform(v.N, r.q);
			return new Vector3(t.X, t.Y, t.Z);
		}
		// Read back from where the rotation takes the axes, each angle in 0..360.
		public Vector3 eulerAngles
		{
			get
			{
				Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * new Vector3(0, 1, 0);
				return new Vector3(Degrees(MathF.Asin(Mathf.Clamp(-f.y, -1, 1))), Degrees(MathF.Atan2(f.x, f.z)), Degrees(MathF.Atan2(r.y, u.y)));
			}
		}
		static float Degrees(float radians) => (radians * Mathf.Rad2Deg + 360) % 360;
	}

	public static class Mathf
	{
		public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
		public static float LerpAngle(float a, float b, float t) => a + (((b - a) % 360 + 540) % 360 - 180) * Clamp(t, 0, 1);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color red => new Color(1, 0, 0);
		public override string ToString() => $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector3 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
		public override string ToString() => $"({x:0.#}, {y:0.#}, {width:0.#}, {height:0.#})";
	}

	public struct Matrix4x4
	{
		internal N.Matrix4x4 m;
		public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale) => new Matrix4x4
		{ m = N.Matrix4x4.CreateScale(scale.N) * N.Matrix4x4.CreateFromQuaternion(rotation.q) * N.Matrix4x4.CreateTranslation(position.N) };
		internal Vector2 Apply(float x, float y)
		{
			var p = N.Vector2.Transform(new N.Vector2(x, y), m);
			return new Vector2(p.X, p.Y);
		}
	}

	public class Object
	{
		public string name { get; set; }
		internal bool destroyed;
		public static implicit operator bool(Object o) => o != null && !o.destroyed;
		/// <summary>
		/// Destroy takes effect at once here, and the object leaves Engine.Objects immediately.
		/// Unity delays destruction until after the current update loop.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o is GameObject g)
			{
				Engine.Objects.Remove(g);
				g.components.ForEach(c => c.destroyed = true);
			}
			o.destroyed = true;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.Objects.Add(this);
		}
		// As the engine's serializer does, public GUIStyle fields never start empty.
		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { name = name, gameObject = this };
			foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (f.FieldType == typeof(GUIStyle) && f.GetValue(c) == null)
					f.SetValue(c, new GUIStyle { name = f.Name });
			// Awake and Start run at the start of the next Engine.Frame here. Unity calls Awake
			// during AddComponent itself.
			components.Add(c);
			return c;
		}
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public bool CompareTag(string tag) => gameObject.tag == tag;
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public Component GetComponent(string type) => gameObject.components.FirstOrDefault(c => c.GetType().Name == type);
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Renderer renderer => GetComponent<Renderer>();
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		// Turns forward towards the target, keeping up as near to the world's up as it can.
		public void LookAt(Transform target)
		{
			var d = target.position - position;
			if (d.magnitude > 0)
				rotation = Quaternion.Euler(-MathF.Asin(d.y / d.magnitude) * Mathf.Rad2Deg, MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		// A force on a mass of 1 over one physics step.
		public void AddForce(float x, float y, float z) => velocity += new Vector3(x, y, z) * Time.deltaTime;
	}

	public class Collider : Component { public bool isTrigger; }
	public class Collision { public GameObject gameObject; }
	public class Material : Object { public Color color = Color.white; }
	public class Renderer : Component { public Material material = new Material(); }
	public class AudioClip : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Light : Component { }
	public class GUISkin : Object { }
	public class GUIStyleState { public Color textColor; }
	public class GUIStyle
	{
		public string name;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip) => Console.WriteLine("audio " + clip?.name);
	}

	public class GUITexture : Component
	{
		public Texture texture;
		// Screen pixels, origin top left, as touches and clicks have them.
		public Rect pixelInset;
		public bool HitTest(Vector3 screenPosition) => pixelInset.Contains(screenPosition);
	}

	public class WaitForSeconds
	{
		public readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	public enum KeyCode { Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum AndroidActivityIndicatorStyle { Large }
	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static int touchCount => touches.Length;
		public static Vector3 acceleration;
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		/// <summary>
		/// An axis never set reads 0 here, where Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	}

	public static class Time
	{
		public static float time, deltaTime, timeScale = 1;
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) => ints.GetValueOrDefault(key);
		public static void SetInt(string key, int value) => ints[key] = value;
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName => Engine.Levels[loadedLevel];
		public static void LoadLevel(int index) => Engine.pending = index;
		public static void LoadLevel(string name) => Engine.pending = Array.IndexOf(Engine.Levels, name);
		public static void Quit() => Engine.Quitting = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}

	public static class Handheld
	{
		/// <summary>
		/// These do nothing here; on a handheld device Unity shows a spinning activity indicator.
		/// </summary>
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = new Matrix4x4 { m = N.Matrix4x4.Identity };
		public static GUISkin skin;
		public static void Label(Rect position, string text, GUIStyle style) => Engine.Draw("Label", position, text);
		public static void Box(Rect position, string text) => Engine.Draw("Box", position, text);
		public static void DrawTexture(Rect position, Texture image) => Engine.Draw("DrawTexture", position, image?.name);
		/// <summary>
		/// A button answers true on any frame whose click lies in its rect. Unity answers true on
		/// the mouse-up event over it.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) => Engine.Draw("Button", position, text == "" ? style.name : text);
		public static bool Button(Rect position, Texture image, GUIStyle style) => Engine.Draw("Button", position, image?.name);
	}

	/// <summary>
	/// The stand-in's frame loop: the scene's objects, the levels the start registers, and one
	/// frame's messages in the engine's order. Time steps a fixed 0.02 s scaled by Time.timeScale.
	/// </summary>
	public static class Engine
	{
		public static readonly List<GameObject> Objects = new List<GameObject>();
		/// <summary>What the last frame's GUI drew: kind, rect in screen pixels, then text, texture or style.</summary>
		public static readonly List<string> Drawn = new List<string>();
		public static string[] Levels = new string[0];
		public static Action<string> Builder;
		/// <summary>A click in screen pixels, origin top left, for the next frame's GUI.</summary>
		public static Vector2? Click;
		public static bool Quitting;
		internal static int pending = -1;
		static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
		static readonly HashSet<Component> started = new HashSet<Component>();

		public static void Frame()
		{
			var all = Objects.SelectMany(o => o.components).ToList();
			var fresh = all.Where(started.Add).ToList();
			Send(fresh, "Awake");
			Send(fresh, "Start");
			// There is one FixedUpdate per frame, with deltaTime doubling as the fixed step. Unity
			// can run several FixedUpdate calls, or none, per frame.
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.time += Time.deltaTime;
			if (Time.deltaTime > 0)
			{
				Send(all, "FixedUpdate");
				foreach (var body in all.OfType<Rigidbody>())
					body.transform.position += body.velocity * Time.deltaTime;
			}
			Send(all, "Update");
			foreach (var r in routines.Where(r => Time.time >= r.at).ToList())
			{
				routines.Remove(r);
				if (r.owner)
					Resume(r.owner, r.routine);
			}
			Send(all, "LateUpdate");
			Drawn.Clear();
			// OnGUI runs once per frame here; Unity calls it once for each GUI event, layout and
			// repaint included.
			Send(all, "OnGUI");
			Click = null;
			Input.keysDown.Clear();
			if (pending >= 0)
				Load(pending);
		}

		/// <summary>Destroys every object and builds the level at this build index.</summary>
		public static void Load(int index)
		{
			pending = -1;
			Objects.ToList().ForEach(Object.Destroy);
			routines.Clear();
			started.Clear();
			Application.loadedLevel = index;
			Builder(Levels[index]);
		}

		/// <summary>A contact between two colliders, as the physics engine reports it.</summary>
		public static void Contact(Collider a, Collider b)
		{
			if (a.isTrigger || b.isTrigger)
			{
				Send(a.gameObject.components, "OnTriggerEnter", b);
				Send(b.gameObject.components, "OnTriggerEnter", a);
			}
			else
			{
				Send(a.gameObject.components, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
				Send(b.gameObject.components, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
			}
		}

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			// A routine that yields null or anything but WaitForSeconds is due at the current
			// time. So when started during Update, it resumes later in the same frame, where Unity
			// waits for the next one.
			if (routine.MoveNext())
				routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
		}

		internal static bool Draw(string kind, Rect position, string what)
		{
			Vector2 a = GUI.matrix.Apply(position.x, position.y), b = GUI.matrix.Apply(position.x + position.width, position.y + position.height);
			var screen = new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
			Drawn.Add($"{kind} {screen} {what}");
			return Click is Vector2 click && screen.Contains(click);
		}

		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static void Send(List<Component> to, string message, params object[] args)
		{
			foreach (var c in to)
			{
				if (!messages.TryGetValue((c.GetType(), message), out var m))
					messages[(c.GetType(), message)] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (m != null && c)
					m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
		}
	}
}
