// Stand-in for the Unity engine (UnityEngine): the objects, components and messages that the game's
// scripts use, run headless one frame at a time by the host through Engine.Step. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		static bool Gone (Object o)
		{
			return (object)o == null || o.destroyed;
		}

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator == (Object a, Object b)
		{
			return Gone (a) || Gone (b) ? Gone (a) && Gone (b) : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals (object o)
		{
			return o is Object b && this == b;
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		/// <summary>
		/// Destruction happens at once in this stub, so the object compares equal to null on the
		/// next line. Unity destroys it only after the current Update loop, by the end of the
		/// frame.
		/// </summary>
		public static void Destroy (Object o)
		{
			if (o is GameObject g) {
				g.SetActive (false);
				g.transform.SetParent (null, false);
				Engine.Kill (g);
			} else if (o is Component c) {
				if (c is Behaviour b)
					b.enabled = false;
				c.gameObject.components.Remove (c);
				c.destroyed = true;
			}
		}

		public static T[] FindObjectsOfType<T> () where T : Component
		{
			return Engine.objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components).OfType<T> ().ToArray ();
		}

		public static T FindObjectOfType<T> () where T : Component
		{
			return FindObjectsOfType<T> ().FirstOrDefault ();
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component> ();
		bool active = true;
		public string tag = "Untagged";
		public readonly Transform transform;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add (transform);
			Engine.objects.Add (this);
		}

		public bool activeSelf => active;

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value)
		{
			if (active == value)
				return;
			active = value;
			Engine.Refresh (this);
		}

		public T AddComponent<T> () where T : Component, new ()
		{
			var c = new T { gameObject = this };
			components.Add (c);
			Engine.Refresh (this);
			return c;
		}

		public T GetComponent<T> () where T : class
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		// Calls the method of that name on every script of this object that has one.
		public void SendMessage (string method, object value = null)
		{
			// A method that no component has is skipped silently here. Unity's SendMessage by
			// default logs an error when nothing receives the message.
			foreach (var c in components.ToList ())
				Engine.Send (c, method, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;

		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public string tag { get => gameObject.tag; set => gameObject.tag = value; }

		public T GetComponent<T> () where T : class
		{
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component
	{
		bool on = true;
		internal bool awake, live, started;

		public bool enabled {
			get => on;
			set {
				if (on == value)
					return;
				on = value;
				Engine.Refresh (gameObject);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke (string method, float time)
		{
			InvokeRepeating (method, time, -1f);
		}

		public void InvokeRepeating (string method, float time, float repeatRate)
		{
			Engine.invokes.Add (new Engine.Call { owner = this, method = method, at = Time.time + time, rate = repeatRate });
		}

		public void CancelInvoke (string method)
		{
			Engine.invokes.RemoveAll (i => i.owner == this && i.method == method);
		}

		public void StartCoroutine (string method, object value = null)
		{
			var m = Engine.Find (GetType (), method);
			StartCoroutine ((IEnumerator)m.Invoke (this, m.GetParameters ().Length == 0 ? null : new[] { value }), method);
		}

		public void StartCoroutine (IEnumerator routine)
		{
			StartCoroutine (routine, null);
		}

		void StartCoroutine (IEnumerator routine, string method)
		{
			if (!gameObject.activeInHierarchy) {
				Debug.Log ("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return;
			}
			var r = new Engine.Routine { owner = this, method = method, body = routine };
			Engine.routines.Add (r);
			Engine.Resume (r);
		}

		public void StopCoroutine (string method)
		{
			Engine.Stop (r => r.owner == this && r.method == method);
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform up;
		readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Quaternion rotation;

		public Transform parent => up;

		public Vector3 position {
			// Only parent positions add up in this stub. Unity also applies each parent's rotation
			// and scale to the local position.
			get => up == null ? localPosition : up.position + localPosition;
			set => localPosition = up == null ? value : value - up.position;
		}

		public void SetParent (Transform p, bool worldPositionStays)
		{
			var world = position;
			up?.children.Remove (this);
			up = p;
			p?.children.Add (this);
			if (worldPositionStays)
				position = world;
		}

		public int childCount => children.Count;

		public Transform GetChild (int index)
		{
			return children [index];
		}

		public Transform FindChild (string path)
		{
			Transform t = this;
			foreach (var n in path.Split ('/'))
				t = t?.children.FirstOrDefault (c => c.name == n);
			return t;
		}

		public IEnumerator GetEnumerator ()
		{
			return children.ToList ().GetEnumerator ();
		}
	}

	// The frame loop that Unity runs: the host calls Step once a frame.
	public static class Engine
	{
		internal class Call
		{
			public MonoBehaviour owner;
			public string method;
			public float at, rate;
		}

		internal class Routine
		{
			public MonoBehaviour owner;
			public string method;
			public IEnumerator body;
			public object wait;
			public float at;
			public int frame;
			public bool dead;
		}

		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<Call> invokes = new List<Call> ();
		internal static List<Routine> routines = new List<Routine> ();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		static int frame;

		internal static MethodInfo Find (Type type, string name)
		{
			if (!methods.TryGetValue ((type, name), out var m)) {
				for (var t = type; m == null && t != null; t = t.BaseType)
					m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault (x => x.Name == name);
				methods [(type, name)] = m;
			}
			return m;
		}

		// Sends a message by name, as Unity does; a script that throws is logged and the frame goes on.
		internal static void Send (Component c, string name, object value = null)
		{
			var m = Find (c.GetType (), name);
			try {
				m?.Invoke (c, m.GetParameters ().Length == 0 ? null : new[] { value });
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine (e.InnerException);
			}
		}

		// Awake, OnEnable and OnDisable for an object and its children after a change of state.
		internal static void Refresh (GameObject g)
		{
			bool on = g.activeInHierarchy;
			foreach (var b in g.components.OfType<Behaviour> ().ToList ()) {
				if (on && !b.awake) {
					b.awake = true;
					Send (b, "Awake");
				}
				bool live = on && b.enabled && !b.destroyed;
				if (live != b.live) {
					b.live = live;
					Send (b, live ? "OnEnable" : "OnDisable");
				}
				if (!on)
					Stop (r => r.owner == b);
			}
			foreach (Transform t in g.transform)
				Refresh (t.gameObject);
		}

		internal static void Kill (GameObject g)
		{
			g.destroyed = true;
			g.components.ForEach (c => c.destroyed = true);
			objects.Remove (g);
			foreach (Transform t in g.transform)
				Kill (t.gameObject);
		}

		internal static void Stop (Predicate<Routine> which)
		{
			routines.FindAll (which).ForEach (r => r.dead = true);
			routines.RemoveAll (which);
		}

		internal static void Resume (Routine r)
		{
			bool more = false;
			try {
				more = r.body.MoveNext ();
			} catch (Exception e) {
				Console.Error.WriteLine (e);
			}
			if (!more || r.dead) {
				routines.Remove (r);
				return;
			}
			r.wait = r.body.Current;
			r.frame = frame;
			r.at = Time.time + (r.wait is WaitForSeconds w ? w.seconds : 0f);
		}

		static List<Behaviour> Live ()
		{
			return objects.SelectMany (g => g.components).OfType<Behaviour> ().Where (b => b.live).ToList ();
		}

		public static void Step ()
		{
			frame++;
			Time.deltaTime = Time.timeScale / 60f;
			Time.time += Time.deltaTime;
			Input.Frame ();
			foreach (var b in Live ())
				if (!b.started && b.live) {
					b.started = true;
					Send (b, "Start");
				}
			// Physics runs once a frame with that frame's deltaTime, and no FixedUpdate is sent.
			// Unity steps physics on its own fixed timestep and calls FixedUpdate with it.
			Physics.Step ();
			foreach (var b in Live ())
				if (b.started && b.live)
					Send (b, "Update");
			invokes.RemoveAll (i => i.owner.destroyed);
			foreach (var i in invokes.ToList ())
				if (invokes.Contains (i) && Time.time >= i.at) {
					if (i.rate < 0)
						invokes.Remove (i);
					i.at += i.rate;
					Send (i.owner, i.method);
				}
			foreach (var r in routines.ToList ())
				if (!r.dead && !(r.wait is WaitForEndOfFrame) && r.frame < frame && Time.time >= r.at)
					Resume (r);
			DG.Tweening.DOTween.Update (Time.deltaTime);
			foreach (var b in Live ())
				if (b.started && b.live)
					Send (b, "LateUpdate");
			foreach (var r in routines.ToList ())
				if (!r.dead && r.wait is WaitForEndOfFrame)
					Resume (r);
		}

		// Destroys every object and clears time, timers and tweens, so that a scene can be built anew.
		public static void Reset ()
		{
			objects.ToList ().ForEach (Kill);
			invokes.Clear ();
			routines.Clear ();
			DG.Tweening.DOTween.tweens.Clear ();
			Physics.touching.Clear ();
			Time.time = 0f;
			Time.timeScale = 1f;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame
	{
	}
}
