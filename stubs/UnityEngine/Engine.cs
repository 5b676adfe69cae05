// Stand-in for the engine: the frame loop that calls the scripts, time, input, the log, and the
// engine's small services. Engine.Frame and Engine.Reset are the stand-in's own entry points.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float frameSeconds = 0.02f;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> toDestroy = new List<Object>();

		// One frame: time and audio move on, then Start, Update, coroutines, OnGUI, OnDrawGizmos,
		// the destroys of the frame, and this frame's input is cleared.
		public static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = frameSeconds * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (AudioSource source in Live().OfType<AudioSource>()) source.Advance(Time.deltaTime);
			if (Input.GetMouseButtonDown(0)) MouseDown();
			foreach (Behaviour b in Running())
				if (!b.started) { b.started = true; Call(b, "Start"); }
			foreach (Behaviour b in Running()) if (b.enabled) Call(b, "Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner && c.owner.gameObject.activeInHierarchy && Time.frameCount >= c.resumeFrame && Time.time >= c.resumeAt && !Resume(c))
					coroutines.Remove(c);
			coroutines.RemoveAll(c => !c.owner);
			GUI.BeginFrame();
			// The script with the lower GUI.depth (as last set) takes the click first.
			foreach (Behaviour b in Running().OrderBy(b => b.guiDepth))
				if (b.enabled) { GUI.BeginScript(); Call(b, "OnGUI"); b.guiDepth = GUI.depth; }
			Gizmos.drawn.Clear();
			foreach (Behaviour b in Running()) if (b.enabled) Call(b, "OnDrawGizmos");
			foreach (Object o in toDestroy) Remove(o);
			toDestroy.Clear();
			Input.EndFrame();
		}

		// For the tests: objects, time, input, prefs and records start anew.
		public static void Reset()
		{
			objects.Clear(); coroutines.Clear(); toDestroy.Clear();
			Time.time = Time.deltaTime = 0; Time.timeScale = 1; Time.frameCount = 0;
			Input.EndFrame(); Input.mousePosition = new Vector3();
			PlayerPrefs.prefs.Clear();
			Debug.logged.Clear(); GUI.drawn.Clear(); Gizmos.drawn.Clear();
			Cursor.texture = null; WWW.requests.Clear(); Application.loadedLevels.Clear();
			Resources.cache.Clear();
			Random.generator = new System.Random(1);
		}

		static IEnumerable<Component> Live()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.ToArray()).Where(c => !c.destroyed).ToList();
		}

		static List<Behaviour> Running() { return Live().OfType<Behaviour>().Where(b => b.enabled && b.awoken).ToList(); }

		// The engine's OnMouseDown: the nearest collider under the click, seen through the main camera.
		static void MouseDown()
		{
			Camera cam = Camera.main;
			if (!cam) return;
			Collider hit = null;
			float nearest = float.MaxValue;
			foreach (Collider c in Live().OfType<Collider>())
			{
				Vector3 p = cam.WorldToScreenPoint(c.transform.position);
				float dx = p.x - Input.mousePosition.x, dy = p.y - Input.mousePosition.y;
				if (p.z > 0 && p.z < nearest && Math.Sqrt(dx * dx + dy * dy) <= cam.focalLength * c.radius / p.z) { hit = c; nearest = p.z; }
			}
			if (hit) hit.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
		}

		static void Remove(Object o)
		{
			o.destroyed = true;
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (c != null) c.gameObject.components.Remove(c);
			if (go == null) return;
			objects.Remove(go);
			foreach (Component part in go.components) part.destroyed = true;
			foreach (Transform child in go.transform.children.ToArray()) Remove(child.gameObject);
		}

		internal static void Wake(Component c)
		{
			c.awoken = true;
			Call(c, "Awake");
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled) Call(c, "OnEnable");
		}

		internal static void Call(Component c, string methodName)
		{
			MethodInfo m = c is MonoBehaviour ? FindMethod(c.GetType(), methodName, null, false) : null;
			if (m != null) Call(c, m, new object[0]);
		}

		// As the engine, a script's exception is logged and the frame goes on.
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		// Public or not; with a value, the method that takes it, else the one without a parameter.
		internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name).ToArray();
				MethodInfo one = found.FirstOrDefault(m => hasValue && m.GetParameters().Length == 1 && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
				if (one != null) return one;
				MethodInfo none = found.FirstOrDefault(m => m.GetParameters().Length == 0);
				if (none != null) return none;
			}
			return null;
		}

		// A component type by name, in any loaded assembly.
		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types)
					if (t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
			}
			throw new ArgumentException("No component type named " + name);
		}

		// Runs the coroutine up to its next yield; false when it has ended.
		internal static bool Resume(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext()) return false;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
			WaitForSeconds wait = c.routine.Current as WaitForSeconds;
			c.resumeFrame = Time.frameCount + 1;
			c.resumeAt = wait == null ? 0 : Time.time + wait.seconds;
			return true;
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1;
		public static int frameCount;
	}

	public static class Input
	{
		static HashSet<string> keys = new HashSet<string>();
		static bool mouseDown;
		internal static string typed = "";
		// Pixels, y up.
		public static Vector3 mousePosition;

		// The stand-in's own input, for the next frame: a key, a click at a GUI point (from the top
		// left), typed text.
		public static void PressKey(string name) { keys.Add(name); }
		public static void Click(float x, float y) { mousePosition = new Vector3(x, Screen.height - y, 0); mouseDown = true; }
		public static void Type(string text) { typed += text; }

		internal static void EndFrame() { keys.Clear(); mouseDown = false; typed = ""; }

		public static bool GetKeyDown(string name) { return keys.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key.ToString().ToLower()); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
	}

	public static class Debug
	{
		// What was logged, for the tests.
		public static List<string> logged = new List<string>();

		static void Write(string kind, object message)
		{
			string line = kind + message;
			logged.Add(line);
			Console.WriteLine(line);
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}

	public static class Random
	{
		internal static System.Random generator = new System.Random(1);

		// The maximum is left out.
		public static int Range(int min, int max) { return min >= max ? min : generator.Next(min, max); }
		// The maximum is kept.
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Physics
	{
		// The colliders of active objects whose position lies within the radius.
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Engine.objects.Where(o => o.activeInHierarchy && (o.transform.position - position).magnitude <= radius)
				.SelectMany(o => o.components.OfType<Collider>()).ToArray();
		}
	}

	public static class Gizmos
	{
		// What OnDrawGizmos drew this frame: "Cube" or "Icon", with colour, place, size and icon name.
		public static List<string> drawn = new List<string>();
		public static Color color = new Color(1, 1, 1, 1);

		public static void DrawCube(Vector3 center, Vector3 size) { drawn.Add("Cube " + color + " at " + center + " size " + size); }
		public static void DrawIcon(Vector3 center, string name) { drawn.Add("Icon " + name + " at " + center); }
	}

	public static class Cursor
	{
		// The cursor texture last set; null for the default one.
		public static Texture2D texture;

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static string GetString(string key) { object v; return prefs.TryGetValue(key, out v) && v is string ? (string)v : ""; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static int GetInt(string key) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int)v : 0; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string absoluteURL = "http://localhost/game/game.unity3d";
		public static string srcValue = "game.unity3d";
		// The levels asked for; no scenes exist here.
		public static List<string> loadedLevels = new List<string>();

		public static void LoadLevel(string name)
		{
			Debug.Log("LoadLevel " + name);
			loadedLevels.Add(name);
		}
	}
}
