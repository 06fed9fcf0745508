//Stand-in for the Unity engine: the frame loop, time, input, settings, logging and saved values
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	//Not the engine's own interface: what the start program and the tests use to play its part
	public static class Engine
	{
		internal class Call
		{
			public MonoBehaviour owner;
			public string method;
			public float due, repeat;
			public int frame;
		}

		//The mouse button (a touch), as the start program sets it
		public static bool mouse;

		internal static bool mouseDown, mouseBefore, running;
		internal static int frame;
		internal static float time;
		internal static List<GameObject> objects = new List<GameObject>(), doomed = new List<GameObject>();
		internal static List<Call> calls = new List<Call>();
		internal static List<(MonoBehaviour owner, IEnumerator routine, int frame)> routines = new List<(MonoBehaviour, IEnumerator, int)>();
		static List<MonoBehaviour> live = new List<MonoBehaviour>(), pending = new List<MonoBehaviour>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static void Frame()
		{
			frame++;
			time += Time.deltaTime;
			mouseDown = mouse && !mouseBefore;
			mouseBefore = mouse;

			//Objects built before the first frame wake now, in creation order
			if (!running)
			{
				running = true;
				foreach (GameObject o in objects.ToArray()) Refresh(o, false);
			}

			while (pending.Count > 0)
			{
				MonoBehaviour[] starting = pending.ToArray();
				pending.Clear();
				foreach (MonoBehaviour m in starting)
					if (m.live && !m.started)
					{
						m.started = true;
						Send(m, "Start");
					}
			}

			Triggers();
			Each("Update");

			foreach (Call call in calls.ToArray())
			{
				if (call.owner.gameObject.destroyed) calls.Remove(call);
				else if (call.frame < frame && call.due <= time + 0.0001f)
				{
					if (call.repeat < 0) calls.Remove(call);
					else call.due += call.repeat;
					Send(call.owner, call.method);
				}
			}

			foreach (var r in routines.ToArray())
				if (r.frame < frame && routines.Contains(r) && !r.routine.MoveNext()) routines.Remove(r);

			Each("LateUpdate");

			foreach (GameObject o in doomed.ToArray())
				if (!o.destroyed)
				{
					o.destroyed = true;
					o.transform.parent = null;
					Remove(o);
				}
			doomed.Clear();
		}

		//Every object destroyed at once, their scripts disabled; the next frame wakes a new scene
		public static void EndScene()
		{
			foreach (GameObject o in objects.ToArray()) Remove(o);
			doomed.Clear();
			calls.Clear();
			routines.Clear();
			pending.Clear();
			touching.Clear();
			running = mouse = mouseBefore = false;
		}

		static void Remove(GameObject o)
		{
			o.destroyed = true;
			Refresh(o, false);
			objects.Remove(o);
			foreach (Transform child in o.transform.children) Remove(child.gameObject);
		}

		//Runs Awake, OnEnable and OnDisable for the scripts whose object became active or inactive
		internal static void Refresh(GameObject o, bool children = true)
		{
			if (!running) return;
			bool on = o.activeInHierarchy;
			foreach (Component c in o.components.ToArray())
			{
				if (!(c is MonoBehaviour m) || m.live == on) continue;
				m.live = on;
				if (on)
				{
					if (!m.awoken)
					{
						m.awoken = true;
						Send(m, "Awake");
					}
					live.Add(m);
					Send(m, "OnEnable");
					if (!m.started) pending.Add(m);
				}
				else
				{
					live.Remove(m);
					routines.RemoveAll(r => r.owner == m);
					Send(m, "OnDisable");
				}
			}
			if (children)
				foreach (Transform child in o.transform.children.ToArray()) Refresh(child.gameObject);
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour m in live.ToArray())
				if (m.live && m.started) Send(m, message);
		}

		//Calls a message method by name, private ones too; a script without it is skipped
		internal static void Send(MonoBehaviour m, string name, params object[] args)
		{
			MethodInfo method;
			if (!methods.TryGetValue((m.GetType(), name), out method))
				methods[(m.GetType(), name)] = method = m.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) method.Invoke(m, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null);
		}

		//Colliders of simulated bodies against every other active collider, as boxes;
		//OnTriggerEnter2D goes to both objects when a pair begins to overlap
		static void Triggers()
		{
			List<Collider2D> colliders = new List<Collider2D>();
			foreach (GameObject o in objects)
				if (o.activeInHierarchy)
					foreach (Component c in o.components)
						if (c is Collider2D col && col.enabled) colliders.Add(col);

			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			List<(Collider2D, Collider2D)> begun = new List<(Collider2D, Collider2D)>();
			foreach (Collider2D a in colliders)
			{
				Rigidbody2D body = a.GetComponent<Rigidbody2D>();
				if (body == null || !body.simulated) continue;
				foreach (Collider2D b in colliders)
					if (b.gameObject != a.gameObject && a.Overlaps(b) && now.Add((a, b)) && !touching.Contains((a, b)))
						begun.Add((a, b));
			}
			touching = now;

			//A pair is left out when a handler already disabled one side or stopped the body
			foreach ((Collider2D a, Collider2D b) in begun)
				if (a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy && a.GetComponent<Rigidbody2D>().simulated)
				{
					a.gameObject.SendMessage("OnTriggerEnter2D", b);
					b.gameObject.SendMessage("OnTriggerEnter2D", a);
				}
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60); } }

		public static float smoothDeltaTime { get { return deltaTime; } }
	}

	public static class Input
	{
		public static bool GetMouseButton(int button) { return button == 0 && Engine.mouse; }

		//True only in the first frame of a press
		public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.mouseDown; }
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

	public static class Application
	{
		public static int targetFrameRate = -1;

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	//Kept in a file so that the next start finds them; PLAYERPREFS_FILE names another file
	public static class PlayerPrefs
	{
		static string FilePath
		{
			get
			{
				return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "snake", "playerprefs.json");
			}
		}

		static Dictionary<string, string> Load()
		{
			return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
		}

		static void Set(string key, string value)
		{
			Dictionary<string, string> values = Load();
			values[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		public static int GetInt(string key) { string v; return Load().TryGetValue(key, out v) ? int.Parse(v) : 0; }

		public static string GetString(string key) { string v; return Load().TryGetValue(key, out v) ? v : ""; }

		public static void SetInt(string key, int value) { Set(key, value.ToString()); }

		public static void SetString(string key, string value) { Set(key, value); }
	}
}
