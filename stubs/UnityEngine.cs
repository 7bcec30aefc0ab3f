// Stand-in for the Unity engine: a plain scene of GameObjects and components, the engine's frame
// loop (Awake, Start, Update, coroutines) and the few engine services the game calls. No renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		public static void Destroy(Object obj)
		{
			// Only GameObjects are destroyed here, at once and without their children. Unity also
			// destroys components passed to it, delays destruction to the end of the frame and
			// destroys children too.
			if (obj is not GameObject go)
				return;
			go.SetActive(false);
			Engine.objects.Remove(go);
			foreach (var b in go.components.OfType<MonoBehaviour>())
				Engine.Send(b, "OnDestroy");
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return Engine.objects.SelectMany(go => go.components).OfType<T>().FirstOrDefault();
		}

		/// <summary>Copies the object with its components and children; references among them point at the copies.</summary>
		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			var copy = Copy(original, parent, map);
			foreach (var c in map.Values.OfType<Component>())
				foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
					if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped))
						f.SetValue(c, mapped);
			// Awake goes to every copied behaviour here, inactive ones included, whereas Unity
			// sends it only to those on active objects.
			foreach (var b in map.Values.OfType<MonoBehaviour>())
				Engine.Send(b, "Awake");
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(original.name);
			go.SetActive(original.activeSelf);
			go.transform.localPosition = original.transform.localPosition;
			go.transform.SetParent(parent);
			map[original] = go;
			map[original.transform] = go.transform;
			foreach (var c in original.components.Skip(1))
			{
				var clone = c.Clone();
				clone.gameObject = go;
				go.components.Add(clone);
				map[c] = clone;
			}
			for (int i = 0; i < original.transform.childCount; ++i)
				Copy(original.transform.GetChild(i).gameObject, go.transform, map);
			return go;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		internal Component Clone() => (Component)MemberwiseClone();
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public void SetActive(bool value) => activeSelf = value;
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b)
				Engine.Send(b, "Awake");
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Transform parent { get; private set; }
		List<Transform> _children = new List<Transform>();
		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];

		public void SetParent(Transform newParent)
		{
			parent?._children.Remove(this);
			parent = newParent;
			newParent?._children.Add(this);
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Rect
	{
		public Rect(float x, float y, float width, float height) { }
	}

	public enum KeyCode { None, Escape }
	public enum TextureFormat { RGB24 }

	public static class Input
	{
		internal static KeyCode keyUp;
		public static bool GetKeyUp(KeyCode key) => key != KeyCode.None && key == keyUp;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed here, unlike Unity, which reports the device's size.
		/// </summary>
		public static int width = 720, height = 1280;
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts a fixed 0.1 seconds here, unlike Unity's measured frame time.
		/// </summary>
		public static float deltaTime = 0.1f;
		public static float time { get; internal set; }
	}

	public static class Application
	{
		public static bool quitAsked { get; internal set; }
		public static void Quit() => quitAsked = true;
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
		/// <summary>
		/// Does nothing here; Unity copies the pixels from the screen.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : TextAsset, new()
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new T { name = path, text = File.ReadAllText(file) } : null;
		}
	}

	public class WaitForEndOfFrame { }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>The engine's own loop, driven by the host: one Frame call is one frame.</summary>
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static HashSet<MonoBehaviour> _started = new HashSet<MonoBehaviour>();
		static List<(MonoBehaviour owner, IEnumerator routine, float wakeTime)> _routines = new List<(MonoBehaviour, IEnumerator, float)>();

		/// <summary>Runs one frame; key is the key that goes up in it.</summary>
		public static void Frame(KeyCode key = KeyCode.None)
		{
			Input.keyUp = key;
			Time.time += Time.deltaTime;
			var routines = _routines.ToArray();
			var behaviours = objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<MonoBehaviour>().ToArray();
			foreach (var b in behaviours)
				if (_started.Add(b))
					Send(b, "Start");
			foreach (var b in behaviours)
				Send(b, "Update");
			foreach (var r in routines)
			{
				if (!r.owner.gameObject.activeInHierarchy)
					_routines.Remove(r);
				else if (Time.time >= r.wakeTime)
				{
					_routines.Remove(r);
					StartCoroutine(r.owner, r.routine);
				}
			}
			Input.keyUp = KeyCode.None;
		}

		/// <summary>Unloads the scene.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToArray())
				Object.Destroy(go);
			objects.Clear();
			_started.Clear();
			_routines.Clear();
			Time.time = 0;
			Application.quitAsked = false;
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				_routines.Add((owner, routine, routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0));
		}

		internal static void Send(MonoBehaviour behaviour, string message)
		{
			for (var type = behaviour.GetType(); type != null; type = type.BaseType)
			{
				var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				if (method != null)
				{
					method.Invoke(behaviour, null);
					return;
				}
			}
		}
	}
}
