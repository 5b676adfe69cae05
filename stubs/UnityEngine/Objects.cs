// Stand-in for the engine: objects, components and messages, as the scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name = "";
		internal bool destroyed;

		// False for null or destroyed, as the engine's objects are.
		public static implicit operator bool(Object obj) { return obj != null && obj.Alive(); }
		internal virtual bool Alive() { return !destroyed; }

		// Done at the end of the frame.
		public static void Destroy(Object obj) { if (obj != null) Engine.toDestroy.Add(obj); }

		/// <summary>
		/// ToString gives only the name in this stub, while Unity's Object.ToString also appends
		/// the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		internal bool active = true;
		internal List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public GameObject() : this("New Game Object") { }

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		// Components added while the object is inactive wake (Awake, OnEnable) when it is activated.
		public void SetActive(bool value)
		{
			// Deactivating calls no OnDisable in this stub, and reactivating wakes only components
			// not yet awoken, so OnEnable runs once per component; Unity calls OnDisable on
			// deactivation and OnEnable again on every reactivation.
			active = value;
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray())
				if (!c.awoken) Engine.Wake(c);
		}

		public void SetActiveRecursively(bool state)
		{
			SetActive(state);
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(required.requiredType) == null) AddComponent(required.requiredType);
			Component c = (Component)Activator.CreateInstance(type);
			// As the engine's serializer leaves them: empty arrays and new instances of serializable classes.
			foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t.IsArray)
					f.SetValue(c, System.Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(t));
			}
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}

		// A name, or a path of names such as "Village/Jennifer"; active objects only.
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.objects)
			{
				if (!go.activeInHierarchy) continue;
				Transform t = go.transform;
				int i = path.Length - 1;
				while (i >= 0 && t != null && t.gameObject.name == path[i]) { t = t.parent; i--; }
				if (i < 0) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.objects)
				if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}

		public void SendMessage(string methodName) { Deliver(methodName, null, false, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, SendMessageOptions options) { Deliver(methodName, null, false, options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Deliver(methodName, value, true, options, false); }
		public void BroadcastMessage(string methodName) { Deliver(methodName, null, false, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, object parameter) { Deliver(methodName, parameter, true, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Deliver(methodName, null, false, options, true); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Deliver(methodName, parameter, true, options, true); }

		void Deliver(string methodName, object value, bool hasValue, SendMessageOptions options, bool children)
		{
			List<GameObject> targets = new List<GameObject> { this };
			for (int i = 0; children && i < targets.Count; i++)
				foreach (Transform child in targets[i].transform.children)
					if (child.gameObject.activeInHierarchy) targets.Add(child.gameObject);
			int received = 0;
			foreach (GameObject go in targets)
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					MethodInfo m = mb == null ? null : Engine.FindMethod(c.GetType(), methodName, value, hasValue);
					if (m == null || c.destroyed) continue;
					received++;
					object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { value };
					object result = Engine.Call(c, m, args);
					if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
				}
			if (received == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		internal bool awoken, started;

		internal override bool Alive() { return !destroyed && gameObject != null && !gameObject.destroyed; }

		public Transform transform { get { return gameObject.transform; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal int guiDepth;

		// Turning it on calls OnEnable.
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				bool wasEnabled = isEnabled;
				isEnabled = value;
				// Turning it off calls nothing in this stub, while Unity calls OnDisable.
				if (value && !wasEnabled && awoken && gameObject.activeInHierarchy) Engine.Call(this, "OnEnable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs the coroutine at once up to its first yield.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = this, routine = routine };
			if (Engine.Resume(c)) Engine.coroutines.Add(c);
			return c;
		}

		// Stops this behaviour's coroutines made by the method of that name.
		public void StopCoroutine(string methodName)
		{
			Engine.coroutines.RemoveAll(c => c.owner == this && c.routine.GetType().Name.StartsWith("<" + methodName + ">"));
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component
	{
		Vector3 local;
		Vector3 scale = new Vector3(1, 1, 1);
		Vector3 forwardDirection = new Vector3(0, 0, 1);
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return local; } set { local = value; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }
		/// <summary>
		/// A stored vector in this stub, independent of any rotation; in Unity forward is derived
		/// from the transform's rotation.
		/// </summary>
		public Vector3 forward { get { return forwardDirection; } set { forwardDirection = value; } }

		// The parent's position plus the local one.
		public Vector3 position
		{
			// Only positions add up in this stub and the parent's rotation and scale are ignored,
			// unlike Unity, where the world position goes through the parent's full transform.
			get { return parentTransform == null ? local : parentTransform.position + local; }
			set { local = parentTransform == null ? value : value - parentTransform.position; }
		}

		// Setting it keeps the world position.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		/// <summary>
		/// Subtracts the position only, while Unity's InverseTransformPoint also undoes rotation
		/// and scale.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 point) { return point - position; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Dictionary<int, float> weights = new Dictionary<int, float>();

		public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
		public float GetBlendShapeWeight(int index) { float value; return weights.TryGetValue(index, out value) ? value : 0f; }
	}

	public class Sprite : Object
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public int sortingOrder;
	}

	public class Collider : Component
	{
		// The size that a mouse click on the object is tested against.
		public float radius = 0.5f;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		// The camera of the object tagged MainCamera.
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		internal float focalLength { get { return Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360); } }

		// A pinhole camera at the transform, looking along +z; y measured from the bottom.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = position - transform.position;
			return new Vector3(Screen.width / 2f + focalLength * d.x / d.z, Screen.height / 2f + focalLength * d.y / d.z, d.z);
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;
		internal int resumeFrame;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
