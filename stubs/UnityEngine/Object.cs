// Stand-in for the Unity engine's objects, components, scenes and frame, as Blindsight's scripts use them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			var copy = Copy((GameObject)original, null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var s in copy.GetComponentsInChildren()) {
				Engine.Call(s, "Awake");
			}
			return copy;
		}

		static GameObject Copy (GameObject original, Transform parent) {
			var copy = new GameObject(original.name + (parent == null ? "(Clone)" : ""));
			copy.tag = original.tag;
			copy.transform.parent = parent;
			foreach (var c in original.components) {
				// Only public instance fields are copied, unlike Unity, which also clones private
				// fields marked SerializeField.
				var k = c is Transform ? copy.transform : copy.Add(c.GetType());
				foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					f.SetValue(k, f.GetValue(c));
				}
				if (k is Renderer) {
					((Renderer)k).material = new Material { color = ((Renderer)c).material.color };
				}
			}
			foreach (var child in original.transform.children) {
				Copy(child.gameObject, copy.transform);
			}
			return copy;
		}

		// The object goes at the end of the frame.
		public static void Destroy (Object obj) {
			// A component passed here throws an InvalidCastException, unlike Unity, which destroys
			// just that component.
			var go = (GameObject)obj;
			Engine.doomed.Add(go);
			foreach (var child in go.transform.children) {
				Destroy(child.gameObject);
			}
		}

		public static void DontDestroyOnLoad (Object target) {
			Engine.kept.Add((GameObject)target);
		}

		public static Object[] FindObjectsOfType (Type type) {
			var found = new List<Object>();
			foreach (var o in Engine.objects) {
				found.AddRange(o.components.FindAll(type.IsInstanceOfType));
			}
			var all = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(all);
			return all;
		}
	}

	public class GameObject : Object {
		public string tag;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject (string name) {
			this.name = name;
			transform = (Transform)Add(typeof(Transform));
			Engine.objects.Add(this);
		}

		internal Component Add (Type type) {
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent (Type type) {
			var c = Add(type);
			Engine.Call(c, "Awake");
			return c;
		}

		public T GetComponent<T> () where T : Component {
			return (T)components.Find(c => c is T);
		}

		public T GetComponentInChildren<T> () where T : Component {
			return (T)GetComponentsInChildren().Find(c => c is T);
		}

		internal List<Component> GetComponentsInChildren () {
			var all = new List<Component>(components);
			foreach (var child in transform.children) {
				all.AddRange(child.gameObject.GetComponentsInChildren());
			}
			return all;
		}

		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public GameObject gameObject { get { return this; } }
		public bool activeInHierarchy { get { return Engine.objects.Contains(this); } }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T> () where T : Component {
			return gameObject.GetComponentInChildren<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
	}

	// Positions and rotations are kept relative to the parent; a parent's scale is not applied to its children.
	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		Transform up;
		internal List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return up; }
			// Setting the parent keeps the local position and rotation, so the world pose moves
			// with the new parent, unlike Unity, whose parent setter keeps the world pose.
			set {
				up?.children.Remove(this);
				up = value;
				up?.children.Add(this);
			}
		}

		public Vector3 position {
			get { return up == null ? localPosition : up.position + up.rotation * localPosition; }
			set { localPosition = up == null ? value : Quaternion.Inverse(up.rotation) * (value - up.position); }
		}

		public Quaternion rotation {
			get { return up == null ? localRotation : up.rotation * localRotation; }
			set { localRotation = up == null ? value : Quaternion.Inverse(up.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }
	}

	public class Camera : Behaviour {
		public static Camera main {
			get {
				var tagged = Engine.objects.Find(o => o.tag == "MainCamera");
				return tagged == null ? null : tagged.GetComponent<Camera>();
			}
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Material : Object {
		public Color color = Color.black;
	}

	public class Mesh : Object {
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public void PlayOneShot (AudioClip clip) {
			// Prints the clip's name to standard output instead of playing it; the tests read
			// these Sound lines.
			Console.WriteLine("Sound: " + clip.name);
		}
	}

	public static class Application {
		public static OrderedDictionary<string, Action> scenes = new OrderedDictionary<string, Action>();
		public static int loadedLevel;
		internal static int? pending;

		public static void LoadLevel (string name) {
			LoadLevel(scenes.IndexOf(name));
		}

		public static void LoadLevel (int index) {
			if (index < 0 || index >= scenes.Count) {
				Debug.Log("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
			} else {
				pending = index;
			}
		}

		internal static void Load () {
			Engine.objects.RemoveAll(o => !Engine.kept.Contains(o));
			loadedLevel = pending.Value;
			pending = null;
			scenes.GetAt(loadedLevel).Value();
		}
	}

	public static class Resources {
		public static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static Object Load (string path) {
			// A missing path throws KeyNotFoundException, unlike Unity, which returns null.
			return prefabs[path];
		}

		// Keeps an object built by the start as a prefab, out of the scene.
		public static void Add (GameObject prefab) {
			Object.Destroy(prefab);
			prefabs[prefab.name] = prefab;
		}
	}

	public static class Time {
		public static float deltaTime;
	}

	public static class Debug {
		public static void Log (object message) {
			Console.Error.WriteLine(message);
		}
	}

	// The stand-in's own part: what the Unity player does around the scripts.
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>(), doomed = new List<GameObject>();
		internal static HashSet<GameObject> kept = new HashSet<GameObject>();

		// A fresh game: no objects, scenes, prefabs, input or network.
		public static void Reset () {
			objects.Clear();
			doomed.Clear();
			kept.Clear();
			Application.scenes.Clear();
			Application.pending = null;
			Resources.prefabs.Clear();
			Network.isServer = Network.isClient = false;
			MasterServer.ipAddress = MasterServer.loopback;
			MasterServer.hosts = new HostData[0];
			EndInput();
		}

		public static void Frame () {
			if (Application.pending != null) {
				Application.Load();
			}
			// Every frame lasts exactly a thirtieth of a second, unlike Unity, where deltaTime is
			// the measured frame time.
			Time.deltaTime = 1f / 30f;
			var scripts = new List<Component>();
			foreach (var o in objects) {
				scripts.AddRange(o.components.FindAll(c => c is MonoBehaviour));
			}
			Each(scripts, "Update");
			Each(scripts, "LateUpdate");
			GUILayout.Begin();
			// OnGUI runs once per frame here, unlike Unity, which calls it for each GUI event, at
			// least once for layout and once for repaint.
			Each(scripts, "OnGUI");
			EndInput();
			objects.RemoveAll(doomed.Contains);
			doomed.Clear();
		}

		// Start runs once, before a script's first other message.
		static void Each (List<Component> scripts, string message) {
			foreach (MonoBehaviour s in scripts) {
				if (s.enabled && s.gameObject.activeInHierarchy) {
					if (!s.started) {
						s.started = true;
						Call(s, "Start");
					}
					Call(s, message);
				}
			}
		}

		static void EndInput () {
			Input.keys.Clear();
			GUILayout.clicks.Clear();
			GUILayout.typed.Clear();
		}

		// Sends a message to every script, as the network does.
		public static void Send (string message, params object[] args) {
			foreach (var o in objects.ToArray()) {
				foreach (var c in o.components.ToArray()) {
					Call(c, message, args);
				}
			}
		}

		// Calls a script's method by name, private ones too; a NetworkMessageInfo is added where it takes one more argument.
		internal static void Call (Component c, string message, params object[] args) {
			var m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) {
				return;
			}
			if (m.GetParameters().Length > args.Length) {
				args = [.. args, new NetworkMessageInfo()];
			}
			try {
				m.Invoke(c, args);
			} catch (TargetInvocationException e) {
				Debug.Log(e.InnerException);
			}
		}
	}
}
