// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI), so the game's scripts can run here
// without Unity: only the members that the scripts, the example and the tests call. Engine.Frame and
// Engine.Clear play the host's frame loop and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 v, float f) => new Vector3 (v.x * f, v.y * f, v.z * f);
		public static float Distance (Vector3 a, Vector3 b) => (float) Math.Sqrt ((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
	}

	// Plain: a turn about the up axis only, enough to carry a facing.
	public struct Quaternion {
		public float yaw;
		public static Quaternion LookRotation (Vector3 forward) => new Quaternion { yaw = (float) Math.Atan2 (forward.x, forward.z) };
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			float c = (float) Math.Cos (q.yaw), s = (float) Math.Sin (q.yaw);
			return new Vector3 (v.x * c + v.z * s, v.y, v.z * c - v.x * s);
		}
	}

	public static class Time {
		public static float deltaTime, time, timeScale = 1;
	}

	public class Object {
		public string name;
		internal bool destroyed;
		// GameObjects only here.
		public static void Destroy (Object obj) => Engine.Destroy ((GameObject) obj);
		// As in Unity, a destroyed object equals null.
		public static bool operator == (Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals (a, b);
		public static bool operator != (Object a, Object b) => !(a == b);
		public override bool Equals (object o) => o is Object b && this == b;
		public override int GetHashCode () => base.GetHashCode ();
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		public string tag = "Untagged";
		public Transform transform;
		public GameObject gameObject => this;
		public bool activeSelf { get; private set; } = true;
		internal bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		/// <summary>
		/// Only sets the flag; Unity also calls OnEnable or OnDisable on the object's scripts.
		/// </summary>
		public void SetActive (bool value) => activeSelf = value;
		/// <summary>
		/// Awake and OnEnable are not called here, unlike Unity, which calls them at once on an
		/// active object.
		/// </summary>
		public T AddComponent<T> () where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add (c);
			return c;
		}
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		/// <summary>
		/// Any tag string is accepted here; Unity throws for a tag not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag (string tag) => Engine.objects.FirstOrDefault (g => g.tag == tag && g.activeInHierarchy);
		/// <summary>
		/// A script without the method is skipped silently; Unity's SendMessage by default logs an
		/// error when nothing on the object receives it.
		/// </summary>
		public void SendMessage (string methodName, object value) {
			foreach (var s in components.OfType<MonoBehaviour> ().ToList ())
				Engine.Method (s, methodName)?.Invoke (s, new[] { value });
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	// Positions are world positions; children don't follow a moved parent.
	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform> ();
		public Transform parent {
			get => parentTransform;
			set { parentTransform?.children.Remove (this); parentTransform = value; value?.children.Add (this); }
		}
		public Transform GetChild (int index) => children[index];
		public void Translate (Vector3 translation) => position += rotation * translation;
		public void LookAt (Vector3 worldPosition) => rotation = Quaternion.LookRotation (worldPosition - position);
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		public void Invoke (string methodName, float time) => Engine.pending.Add ((this, methodName, Time.time + time));
		public static void print (object message) => Console.WriteLine (message);
	}

	public class Animator : Behaviour {
		// The state last played, for the example to show.
		public string state;
		public void Play (string stateName) => state = stateName;
	}

	public class Rigidbody : Component {
		public bool isKinematic;
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class BoxCollider : Collider { }

	public class Collision {
		public GameObject gameObject;
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Held in memory for the process only, unlike Unity, which saves the values to disk.
		/// </summary>
		static readonly Dictionary<string, object> saved = new Dictionary<string, object> ();
		public static string GetString (string key, string defaultValue) => saved.TryGetValue (key, out var v) && v is string s ? s : defaultValue;
		public static void SetString (string key, string value) => saved[key] = value;
		public static int GetInt (string key, int defaultValue = 0) => saved.TryGetValue (key, out var v) && v is int i ? i : defaultValue;
		public static void SetInt (string key, int value) => saved[key] = value;
		public static void DeleteAll () => saved.Clear ();
	}

	// The host's part: Frame advances the game by one step, Clear unloads the scene.
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<(MonoBehaviour target, string method, float at)> pending = new List<(MonoBehaviour, string, float)> ();

		public static void Frame (float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			var scripts = objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<MonoBehaviour> ()).Where (s => s.enabled).ToList ();
			foreach (var s in scripts.Where (s => !s.started).ToList ()) {
				s.started = true;
				Method (s, "Start")?.Invoke (s, null);
			}
			foreach (var s in scripts.Where (s => !s.gameObject.destroyed))
				Method (s, "Update")?.Invoke (s, null);
			for (var due = Due (); due.target is not null; due = Due ()) {
				pending.Remove (due);
				var m = Method (due.target, due.method);
				if (m is null)
					Console.Error.WriteLine ("Trying to Invoke method: " + due.target.GetType ().Name + "." + due.method + " couldn't be called.");
				else
					m.Invoke (due.target, null);
			}
		}

		public static void Clear () {
			objects.Clear ();
			pending.Clear ();
			Time.time = 0;
			Time.timeScale = 1;
		}

		static (MonoBehaviour target, string method, float at) Due () => pending.Where (p => p.at <= Time.time).OrderBy (p => p.at).FirstOrDefault ();

		internal static MethodInfo Method (object script, string name) => script.GetType ().GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

		internal static void Destroy (GameObject g) {
			foreach (var o in objects.Where (o => IsUnder (o.transform, g)).ToList ()) {
				o.destroyed = true;
				objects.Remove (o);
			}
			g.transform.parent = null;
			pending.RemoveAll (p => p.target.gameObject.destroyed);
		}

		static bool IsUnder (Transform t, GameObject g) => t is not null && (ReferenceEquals (t.gameObject, g) || IsUnder (t.parent, g));
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text;
	}

	public class Image : Behaviour { }
}
