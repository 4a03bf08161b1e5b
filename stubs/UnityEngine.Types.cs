// Stand-in for the Unity engine (UnityEngine): values, time, input, physics, camera, sprites,
// animation, audio, saved preferences and files, enough for the game's scripts to run headless.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z = 0f)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 up => new Vector3 (0, 1);
		public static Vector3 right => new Vector3 (1, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float k) => new Vector3 (a.x * k, a.y * k, a.z * k);
		public static Vector3 operator / (Vector3 a, float k) => new Vector3 (a.x / k, a.y / k, a.z / k);

		public static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

		public float magnitude => MathF.Sqrt (Dot (this, this));

		public Vector3 normalized => magnitude > 0f ? this / magnitude : this;

		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		// The shortest rotation that turns direction a into direction b.
		public static Quaternion FromToRotation (Vector3 a, Vector3 b)
		{
			var q = new Quaternion {
				x = a.y * b.z - a.z * b.y, y = a.z * b.x - a.x * b.z, z = a.x * b.y - a.y * b.x,
				w = a.magnitude * b.magnitude + Vector3.Dot (a, b)
			};
			float n = MathF.Sqrt (q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return n > 0f ? new Quaternion { x = q.x / n, y = q.y / n, z = q.z / n, w = q.w / n } : new Quaternion { x = 1 };
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public static bool operator == (Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		public static bool operator != (Rect a, Rect b) => !(a == b);
		public override bool Equals (object o) => o is Rect r && this == r;
		public override int GetHashCode () => HashCode.Combine (x, y, width, height);
	}

	public static class Mathf
	{
		public static float Min (float a, float b) => Math.Min (a, b);

		public static float Repeat (float t, float length) => t - MathF.Floor (t / length) * length;
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random ();

		public static int Range (int min, int max) => random.Next (min, max);
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine (message);
	}

	public static class Time
	{
		public static float time, deltaTime, timeScale = 1f;
	}

	// The host sets the touch: touching and mousePosition, in screen pixels.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool touching;
		static bool was, up;

		/// <summary>
		/// The button number is ignored in this stub, so any button reads the one touch. In Unity,
		/// 0, 1 and 2 are the left, right and middle buttons.
		/// </summary>
		public static bool GetMouseButton (int button) => touching;

		public static bool GetMouseButtonUp (int button) => up;

		internal static void Frame ()
		{
			up = was && !touching;
			was = touching;
		}
	}

	public static class Screen
	{
		public static int width, height;
	}

	public static class Application
	{
		public static int targetFrameRate;
		static string dataPath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "puzzle");

		// The folder exists whenever it is asked for, as on a device.
		public static string persistentDataPath {
			get => Directory.CreateDirectory (dataPath).FullName;
			set => dataPath = value;
		}

		public static string streamingAssetsPath => Path.Combine (AppContext.BaseDirectory, "StreamingAssets");
	}

	// Kept in a file under Application.persistentDataPath, so that values survive a restart.
	public static class PlayerPrefs
	{
		static string Path => System.IO.Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, int> Load ()
		{
			return File.Exists (Path) ? File.ReadAllLines (Path).Select (l => l.Split ('=')).ToDictionary (p => p [0], p => int.Parse (p [1])) : new Dictionary<string, int> ();
		}

		static void Save (Dictionary<string, int> prefs)
		{
			File.WriteAllLines (Path, prefs.Select (p => p.Key + "=" + p.Value));
		}

		public static int GetInt (string key, int defaultValue) => Load ().TryGetValue (key, out var v) ? v : defaultValue;

		/// <summary>
		/// Each SetInt rewrites the whole file at once here. Unity keeps changes in memory and
		/// writes them on PlayerPrefs.Save or when the application quits.
		/// </summary>
		public static void SetInt (string key, int value)
		{
			var prefs = Load ();
			prefs [key] = value;
			Save (prefs);
		}

		public static void DeleteAll () => Save (new Dictionary<string, int> ());
	}

	// Reads a local file at once.
	public class WWW
	{
		public readonly byte[] bytes;

		/// <summary>
		/// The url is opened as a local path and read before the constructor returns. Unity's WWW
		/// loads in the background and has its bytes only once isDone is true.
		/// </summary>
		public WWW (string url)
		{
			bytes = File.ReadAllBytes (url);
		}
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public int sortingOrder;
		public bool enabled = true;
	}

	// Named clips with their lengths in seconds; the default clip plays when the object is shown.
	public class Animation : Behaviour
	{
		public string clip;
		public Dictionary<string, float> clips = new Dictionary<string, float> ();
		string playing;
		float end;

		void OnEnable ()
		{
			if (clip != null)
				Play (clip);
		}

		public void Play (string name)
		{
			playing = name;
			end = Time.time + clips [name];
		}

		public bool isPlaying => playing != null && Time.time < end;

		public bool IsPlaying (string name) => playing == name && isPlaying;
	}

	// No sound device: a source only keeps its clip and whether it plays.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying;

		public void Play () => isPlaying = true;

		public void Pause () => isPlaying = false;

		public void PlayOneShot (AudioClip clip)
		{
		}
	}

	// Orthographic only, looking along +z from its position.
	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;
		public Rect rect = new Rect (0, 0, 1, 1);

		public static Camera main => FindObjectsOfType<Camera> ().FirstOrDefault (c => c.enabled && c.tag == "MainCamera");

		float PixelsPerUnit => Screen.height * rect.height / (2f * orthographicSize);

		Vector3 Middle => new Vector3 ((rect.x + rect.width / 2f) * Screen.width, (rect.y + rect.height / 2f) * Screen.height);

		public Vector3 WorldToScreenPoint (Vector3 p)
		{
			var s = Middle + (p - transform.position) * PixelsPerUnit;
			s.z = p.z - transform.position.z;
			return s;
		}

		public Ray ScreenPointToRay (Vector3 p)
		{
			var o = transform.position + (p - Middle) / PixelsPerUnit;
			o.z = transform.position.z;
			return new Ray (o, Vector3.forward);
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true, isKinematic;
		internal Vector3 velocity;
	}

	public static class Physics
	{
		internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();

		static List<SphereCollider> Colliders () => Object.FindObjectsOfType<SphereCollider> ().Where (c => c.enabled).ToList ();

		// Falling bodies, then OnTriggerEnter to both objects of each pair that starts to overlap.
		internal static void Step ()
		{
			foreach (var b in Object.FindObjectsOfType<Rigidbody> ()) {
				b.velocity = b.useGravity && !b.isKinematic ? b.velocity + new Vector3 (0, -9.81f * Time.deltaTime) : new Vector3 ();
				b.transform.position += b.velocity * Time.deltaTime;
			}
			var all = Colliders ();
			var now = new HashSet<(Collider, Collider)> ();
			foreach (var a in all)
				foreach (var b in all)
					if (a != b && a.GetComponent<Rigidbody> () != null && Vector3.Distance (a.transform.position, b.transform.position) < a.radius + b.radius)
						now.Add (a.GetHashCode () < b.GetHashCode () ? (a, b) : (b, a));
			// Every new overlap is sent as OnTriggerEnter here, whether or not either collider is
			// a trigger. Unity sends OnCollisionEnter instead when neither collider is a trigger.
			foreach (var (a, b) in now.Except (touching).ToList ()) {
				a.gameObject.SendMessage ("OnTriggerEnter", b);
				b.gameObject.SendMessage ("OnTriggerEnter", a);
			}
			touching = now;
		}

		// The nearest enabled collider on an active object that the ray meets.
		public static bool Raycast (Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit ();
			float best = float.MaxValue;
			// Only SphereColliders are tested in this stub, while Unity's Raycast meets every
			// collider type.
			foreach (var c in Colliders ()) {
				var d = c.transform.position - ray.origin;
				float along = Vector3.Dot (d, ray.direction), off = (d - ray.direction * along).magnitude;
				float t = along - MathF.Sqrt (MathF.Max (0f, c.radius * c.radius - off * off));
				if (off <= c.radius && t >= 0f && t < best) {
					best = t;
					hit.collider = c;
				}
			}
			return hit.collider != null;
		}
	}

	public class SerializeField : Attribute
	{
	}

	public class Multiline : Attribute
	{
	}

	public class ExecuteInEditMode : Attribute
	{
	}

	public class RequireComponent : Attribute
	{
		public RequireComponent (Type type)
		{
		}
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu (string menuName)
		{
		}
	}
}
