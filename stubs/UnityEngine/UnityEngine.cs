// Stand-in for the Unity engine, not Unity: the members that src/, the example and the tests call, at a fixed 0.02 s step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public float magnitude => Mathf.Sqrt(x * x + y * y + z * z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float Angle(Vector3 from, Vector3 to)
		{
			float m = from.magnitude * to.magnitude;
			return m == 0 ? 0 : MathF.Acos(Math.Clamp((from.x * to.x + from.y * to.y + from.z * to.z) / m, -1, 1)) * 180 / MathF.PI;
		}
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float m = axis.magnitude, h = (float)(angle * Math.PI / 360);
			if (m == 0) return identity;
			float s = MathF.Sin(h) / m;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(h));
		}
		// Turns about z, then x, then y, as Unity does.
		public static Quaternion Euler(float x, float y, float z) =>
			AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public static class Mathf
	{
		public static float Abs(float f) => Math.Abs(f);
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
		public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect
	{
		/// <summary>
		/// The arguments are dropped, so this Rect holds no position or size, unlike Unity's, which
		/// stores all four.
		/// </summary>
		public Rect(float x, float y, float width, float height) { }
	}

	public class Texture2D
	{
		/// <summary>
		/// Width and height are dropped, unlike Unity, which creates a texture of that size.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public static class GUI
	{
		public static Color color = new Color(1, 1, 1, 1);
		public static int depth;
		/// <summary>
		/// Draws nothing, unlike Unity, which draws the texture over the rectangle.
		/// </summary>
		public static void DrawTexture(Rect position, Texture2D image) { }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is fixed at 800 by 600, unlike Unity, which reports the current window's
		/// size.
		/// </summary>
		public const int width = 800, height = 600;
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts 0.02 s in this stub, unlike Unity, where deltaTime is the time the
		/// last frame took.
		/// </summary>
		public static float deltaTime => 0.02f;
		public static float time => (float)Engine.now;
	}

	public static class Random
	{
		static System.Random draw = new System.Random();
		// The int form leaves the max out, the float form lets it in.
		public static int Range(int min, int max) => draw.Next(min, max);
		public static float Range(float min, float max) => min + (max - min) * draw.Next(1 << 24) / ((1 << 24) - 1);
	}

	// Set by the example and the tests.
	public static class Input
	{
		public static Dictionary<string, float> axes = new();
		public static HashSet<string> buttons = new();
		public static Vector3 mousePosition;
		/// <summary>
		/// The stored value comes back as it was set, unlike Unity, which can smooth an axis toward
		/// its target over several frames.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
		public static bool GetButton(string buttonName) => buttons.Contains(buttonName);
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> values = new();
		public static int GetInt(string key) => values.TryGetValue(key, out var v) ? v : 0;
		public static void SetInt(string key, int value) => values[key] = value;
	}

	// Standard error stands for the player's log.
	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}

	public class Object
	{
		// Fields that pointed at the original's parts point at the copy's.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var copy = new GameObject(original.name + "(Clone)", false) { tag = original.tag, active = original.active };
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
			// MemberwiseClone leaves a reference field such as a list shared between original and
			// copy, unlike Unity, which gives the clone its own copies of serialized collections.
			copy.components = original.components.Select(c => (Component)(map[c] = c.Copy())).ToList();
			foreach (var k in copy.components)
				for (var t = k.GetType(); t != null; t = t.BaseType)
					foreach (var f in t.GetFields(Engine.all | BindingFlags.DeclaredOnly))
						if (f.GetValue(k) is object v && map.TryGetValue(v, out var m)) f.SetValue(k, m);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.Enter(copy);
			return copy;
		}
		/// <summary>
		/// Only a GameObject can be passed: a component makes the cast throw, unlike Unity, which
		/// removes just that component.
		/// </summary>
		public static void Destroy(Object obj, float t) => Engine.doomed.Add(((GameObject)obj, Engine.now + t));
		public static T[] FindObjectsOfType<T>() => Engine.Live().SelectMany(o => o.components.OfType<T>()).ToArray();
	}

	public class GameObject : Object
	{
		public string name, tag = "Untagged";
		internal bool active = true, inPlay;
		internal List<Component> components = new();
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool play)
		{
			this.name = name;
			AddComponent<Transform>();
			if (play) Engine.Enter(this);
		}
		internal bool live => inPlay && active;
		public Transform transform => (Transform)components[0];
		public bool activeSelf => active;
		public void SetActive(bool value) => active = value;
		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			if (c is MonoBehaviour b) Engine.Send(b, "Awake");
			return c;
		}
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public static GameObject Find(string name) => Engine.Live().FirstOrDefault(o => o.name == name);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(o => o.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		internal virtual Component Copy() => (Component)MemberwiseClone();
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 forward => rotation * new Vector3(0, 0, 1);
		public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
		public void Rotate(float xAngle, float yAngle, float zAngle) => rotation *= Quaternion.Euler(xAngle, yAngle, zAngle);
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
		public static void print(object message) => Debug.Log(message);
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Routine { owner = this, steps = routine });
		public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this && !r.invoke);
		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Engine.Resume(new Engine.Routine { owner = this, steps = Calls(methodName, time, repeatRate), invoke = true });
		IEnumerator Calls(string methodName, float time, float repeatRate)
		{
			yield return new WaitForSeconds(time);
			while (true)
			{
				Engine.Send(this, methodName);
				if (repeatRate < 0) yield break;
				yield return new WaitForSeconds(repeatRate);
			}
		}
	}

	public class Animator : Component
	{
		public string state;	// the state that Play set last: what the animator shows
		Dictionary<string, int> integers = new();
		public void Play(string stateName) => state = stateName;
		public void SetInteger(string name, int value) => integers[name] = value;
		public int GetInteger(string name) => integers.TryGetValue(name, out var v) ? v : 0;
		internal override Component Copy()
		{
			var a = (Animator)base.Copy();
			a.integers = new Dictionary<string, int>(integers);
			return a;
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		/// <summary>
		/// isPlaying never turns back to false in this stub, unlike Unity, where it does once the
		/// system stops.
		/// </summary>
		public void Play() => isPlaying = true;
	}

	public class AudioSource : Component
	{
		public bool isPlaying;
		/// <summary>
		/// isPlaying stays true once set, unlike Unity, where it turns false when the clip ends.
		/// </summary>
		public void Play() => isPlaying = true;
	}

	public class Camera : Component
	{
		public float fieldOfView = 60, orthographicSize = 5;
		/// <summary>
		/// With no live object tagged MainCamera this throws, unlike Unity, which returns null.
		/// </summary>
		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponent<Camera>();
		// Looking straight down: x across the screen, z up it.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			// Only the position and orthographicSize are used. fieldOfView and rotation are
			// ignored, unlike Unity, where a perspective camera projects through its field of
			// view.
			var c = transform.position;
			return new Vector3(0.5f + (position.x - c.x) / (orthographicSize * 2 * Screen.width / Screen.height),
				0.5f + (position.z - c.z) / (orthographicSize * 2), c.y - position.y);
		}
	}

	public enum ForceMode { Impulse }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float drag;
		// Mass 1.
		public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
	}

	// An axis-aligned box of the given size centred on its object.
	public class Collider : Component
	{
		public Vector3 size = new Vector3(1, 1, 1);
		public bool isTrigger;
		internal Vector3 Gap(Vector3 p, Vector3 size)
		{
			var d = p - transform.position;
			return new Vector3(Math.Max(Math.Abs(d.x) - size.x / 2, 0), Math.Max(Math.Abs(d.y) - size.y / 2, 0), Math.Max(Math.Abs(d.z) - size.z / 2, 0));
		}
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new();
		public static Collider[] OverlapSphere(Vector3 position, float radius) =>
			Object.FindObjectsOfType<Collider>().Where(c => c.Gap(position, c.size).magnitude <= radius).ToArray();

		internal static void Step()
		{
			foreach (var r in Object.FindObjectsOfType<Rigidbody>())
			{
				// No gravity is applied, unlike Unity, where a Rigidbody falls unless useGravity
				// is off.
				r.transform.position += r.velocity * Time.deltaTime;
				r.velocity = r.velocity * Math.Max(0, 1 - r.drag * Time.deltaTime);
			}
			var cs = Object.FindObjectsOfType<Collider>();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < cs.Length; i++)
				for (int j = i + 1; j < cs.Length; j++)
				{
					var (a, b) = (cs[i], cs[j]);
					if (a.gameObject == b.gameObject || a.Gap(b.transform.position, a.size + b.size).magnitude > 0) continue;
					now.Add((a, b));
					bool trigger = a.isTrigger || b.isTrigger;
					if (!touching.Contains((a, b))) Tell(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
					if (!trigger) Tell(a, b, "OnCollisionStay");
				}
			foreach (var (a, b) in touching)
				if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger) && a.gameObject.live && b.gameObject.live) Tell(a, b, "OnTriggerExit");
			touching = now;
		}

		static void Tell(Collider a, Collider b, string message)
		{
			bool trigger = message.StartsWith("OnTrigger");
			Engine.Send(a.gameObject, message, trigger ? b : new Collision { gameObject = b.gameObject });
			Engine.Send(b.gameObject, message, trigger ? a : new Collision { gameObject = a.gameObject });
		}
	}

	// Unity's player: the objects in play, the frames, the timers and the scene loads.
	public static class Engine
	{
		public static Action[] scenes;	// builds each scene's objects, by scene index
		internal static int frame, scene, load = -1;
		internal static double now => frame * 0.02;
		internal static List<GameObject> objects = new();
		internal static List<Routine> routines = new();
		internal static List<(GameObject, double)> doomed = new();
		internal const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static Dictionary<(Type, string), MethodInfo> methods = new();

		internal class Routine { public MonoBehaviour owner; public IEnumerator steps; public double due; public int frame; public bool invoke; }

		// Starts afresh: time 0, no PlayerPrefs, no input.
		public static void Boot(int index)
		{
			frame = 0;
			PlayerPrefs.values.Clear();
			Input.axes.Clear();
			Input.buttons.Clear();
			Input.mousePosition = default;
			GUI.color = new Color(1, 1, 1, 1);
			Load(index);
		}

		static void Load(int index)
		{
			foreach (var o in objects) o.inPlay = false;
			objects.Clear();
			routines.Clear();
			doomed.Clear();
			scene = index;
			load = -1;
			scenes[index]();
		}

		// An object out of play, to instantiate.
		public static GameObject Prefab(string name) => new GameObject(name, false);

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / 0.02); i > 0; i--) Frame();
		}

		public static void Frame()
		{
			frame++;
			foreach (var b in Behaviours())
				if (!b.started && b.gameObject.live)
				{
					b.started = true;
					Send(b, "Start");
				}
			foreach (var b in Behaviours()) Send(b, "FixedUpdate");
			Physics.Step();
			foreach (var b in Behaviours()) Send(b, "Update");
			foreach (var r in routines.Where(r => !r.owner.gameObject.live || frame > r.frame && now >= r.due - 1e-6).ToList())
				if (routines.Remove(r) && r.owner.gameObject.live) Resume(r);
			foreach (var b in Behaviours()) Send(b, "OnGUI");
			foreach (var d in doomed.Where(d => now >= d.Item2 - 1e-6).ToList())
			{
				d.Item1.inPlay = false;
				objects.Remove(d.Item1);
				doomed.Remove(d);
			}
			if (load < 0) return;
			Load(load);
			foreach (var b in Behaviours()) Send(b, "OnLevelWasLoaded", scene);
		}

		internal static IEnumerable<GameObject> Live() => objects.Where(o => o.live);
		static List<MonoBehaviour> Behaviours() => Object.FindObjectsOfType<MonoBehaviour>().ToList();

		internal static void Enter(GameObject o)
		{
			o.inPlay = true;
			objects.Add(o);
			foreach (var b in o.components.OfType<MonoBehaviour>().ToList()) Send(b, "Awake");
		}

		// Runs a coroutine to its next yield; WaitForSeconds(0) waits for the next frame.
		internal static void Resume(Routine r)
		{
			if (!r.steps.MoveNext()) return;
			r.due = now + ((r.steps.Current as WaitForSeconds)?.seconds ?? 0);
			r.frame = frame;
			routines.Add(r);
		}

		// A message by name, only to behaviours of active objects in play.
		internal static void Send(MonoBehaviour b, string message, object arg = null)
		{
			var key = (b.GetType(), message);
			if (!methods.TryGetValue(key, out var m))
				methods[key] = m = b.GetType().GetMethod(message, all);
			if (m != null && b.gameObject.live) m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
		}

		internal static void Send(GameObject o, string message, object arg) =>
			o.components.OfType<MonoBehaviour>().ToList().ForEach(b => Send(b, message, arg));
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	public static class SceneManager
	{
		// Loads at the end of the frame.
		public static void LoadScene(int sceneBuildIndex) => Engine.load = sceneBuildIndex;
		public static Scene GetActiveScene() => new Scene { buildIndex = Engine.scene };
	}
}
