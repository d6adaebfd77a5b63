// Stand-in for the Unity engine, which is not rebuilt here: only the members that the scripts, the
// other stand-ins and the player call, with a scene of objects and Unity's frame loop (Engine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;

		/// <summary>
		/// Copies original's GameObject and components into the scene; returns original's copy.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var source = original as GameObject ?? ((Component)original).gameObject;
			var clone = new GameObject(source.name + "(Clone)");
			clone.transform.position = position;
			foreach (var c in source.components.Skip(1)) {
				var copy = (Component)c.MemberwiseClone();
				copy.gameObject = clone;
				copy.awoken = copy.started = false;
				clone.components.Add(copy);
			}
			if (source.activeSelf)
				Engine.Enable(clone);
			else
				clone.SetActive(false);
			return original == source ? clone : clone.components[source.components.IndexOf((Component)original)];
		}

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj) {
			Engine.destroyed.Add(obj);
		}
	}

	public class GameObject : Object {
		public Transform transform;
		internal List<Component> components = new List<Component>();
		private bool active = true;

		/// <summary>
		/// A new object stands in the scene; the player takes prefabs out of it.
		/// </summary>
		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value) {
			bool wake = value && !active && Engine.objects.Contains(this);
			active = value;
			if (wake)
				Engine.Enable(this);
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new() {
			var c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool awoken, started;

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component {
	}

	public class Transform : Component {
		public Vector3 position;
		public Transform parent;
	}

	public class Renderer : Component {
		public Bounds bounds;
	}

	public struct Bounds {
		public Vector3 size;
	}

	/// <summary>
	/// Plays for one second of game time each time it is played or its object is activated.
	/// </summary>
	public class ParticleSystem : Component {
		private float left;

		public bool isPlaying { get { return left > 0; } }

		public void Play() {
			left = 1;
		}

		void OnEnable() {
			Play();
		}

		void Update() {
			left -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Orthographic: orthographicSize is half the height it shows.
	/// </summary>
	public class Camera : Component {
		public float orthographicSize;

		public static Camera main {
			get { return Engine.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float unit = 2 * orthographicSize / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
	}

	/// <summary>
	/// The running scene and Unity's frame loop. A level is built by buildLevel (the player's).
	/// </summary>
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject>();
		public static Action<int> buildLevel;
		public static int level;
		public static bool quit;
		internal static int nextLevel = -1;
		internal static List<Object> destroyed = new List<Object>();

		public static void Load(int index) {
			objects.Clear();
			level = index;
			buildLevel(index);
			foreach (var o in objects.ToArray())
				if (o.activeSelf)
					Enable(o);
		}

		/// <summary>
		/// Start, Update and OnGUI for active objects; then Destroy and LoadLevel take effect, and a
		/// loaded level returns true.
		/// </summary>
		public static bool Frame() {
			foreach (var c in Active().Where(c => !c.started).ToList()) {
				c.started = true;
				Send(c, "Start");
			}
			foreach (var method in new[] { "Update", "OnGUI" })
				foreach (var c in Active().Where(c => c.started).ToList())
					if (c.gameObject.activeSelf)
						Send(c, method);
			foreach (var o in destroyed)
				if (o is GameObject)
					objects.Remove((GameObject)o);
				else
					((Component)o).gameObject.components.Remove((Component)o);
			destroyed.Clear();
			Input.touches = new Touch[0];
			Input.keyDown = KeyCode.None;
			if (nextLevel < 0)
				return false;
			Load(nextLevel);
			nextLevel = -1;
			return true;
		}

		internal static void Enable(GameObject o) {
			foreach (var c in o.components.ToArray()) {
				if (!c.awoken) {
					c.awoken = true;
					Send(c, "Awake");
				}
				Send(c, "OnEnable");
			}
		}

		static IEnumerable<Component> Active() {
			return objects.Where(o => o.activeSelf).SelectMany(o => o.components);
		}

		static void Send(Component c, string method) {
			var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m != null)
				m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	public static class Application {
		public static void LoadLevel(int index) {
			Engine.nextLevel = index;
		}

		public static void Quit() {
			Engine.quit = true;
		}

		/// <summary>
		/// No store or browser here: prints the URL.
		/// </summary>
		public static void OpenURL(string url) {
			Debug.Log("OpenURL " + url);
		}
	}

	public enum KeyCode { None, Escape }

	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>
	/// Set by the player from typed input; a key is down for one frame.
	/// </summary>
	public static class Input {
		public static Touch[] touches = new Touch[0];
		public static KeyCode keyDown;

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index) {
			return touches[index];
		}

		public static bool GetKeyDown(KeyCode key) {
			return key == keyDown;
		}
	}

	public static class Screen {
		public static int width = 480;
		public static int height = 800;
		public static int sleepTimeout;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	/// <summary>
	/// A fixed step, exact in binary, so runs repeat and tweens end on a frame.
	/// </summary>
	public static class Time {
		public static float deltaTime = 1f / 32;
	}

	/// <summary>
	/// Kept in a file, so the values outlast the run.
	/// </summary>
	public static class PlayerPrefs {
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlayerPrefs.txt");

		public static int GetInt(string key, int defaultValue) {
			var line = Lines().FirstOrDefault(l => l.StartsWith(key + "="));
			return line == null ? defaultValue : int.Parse(line.Substring(key.Length + 1));
		}

		public static void SetInt(string key, int value) {
			var lines = Lines().Where(l => !l.StartsWith(key + "=")).Append(key + "=" + value).ToArray();
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, lines);
		}

		static string[] Lines() {
			return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
		}
	}

	/// <summary>
	/// Range(int, int) leaves the maximum out.
	/// </summary>
	public static class Random {
		private static System.Random generator = new System.Random();

		public static int seed { set { generator = new System.Random(value); } }

		public static int Range(int min, int max) {
			return generator.Next(min, max);
		}
	}

	public static class Mathf {
		public static int FloorToInt(float f) {
			return (int)Math.Floor(f);
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public static Vector3 zero = new Vector3(0, 0, 0);

		public Vector3(float x, float y) : this(x, y, 0) {
		}

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Quaternion {
		public static Quaternion identity = new Quaternion();
	}

	/// <summary>
	/// Prints the message. There is no editor for Break to pause.
	/// </summary>
	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogWarning(object message) {
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message) {
			Console.WriteLine("Error: " + message);
		}

		public static void Break() {
		}
	}
}

namespace UnityEngine.UI {

	public class Text : Component {
		public string text;
	}
}
