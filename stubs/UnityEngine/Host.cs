// Stand-in for Unity's player (not here): what the player does and Unity has no API for. Only the
// start (example/) and the tests call it: scene builders, frames, mouse and keys, prefab templates,
// what the game asked of the device (sounds, addresses, quit), and a reset for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Host
	{
		internal class Timer
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public string method;
			public double due;
			public int dueFrame;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Timer> timers = new List<Timer>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal static double time;
		static double fixedTime;
		static int frame;
		internal static string pendingScene;
		internal static Vector3 mouse;
		static bool pressPending, releasePending, held;
		static GameObject mouseTarget;

		public static string SceneName { get; private set; }
		public static readonly List<string> Sounds = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>Exceptions thrown by scripts: logged and passed over, as in Unity.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool QuitAsked;

		/// <summary>Every GameObject of the scene, in creation order.</summary>
		public static IEnumerable<GameObject> SceneObjects
		{
			get { return objects.Where(go => go.inScene); }
		}

		public static void Register(string scene, Action builder)
		{
			builders[scene] = builder;
		}

		/// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the scene.</summary>
		public static void LoadScene(string scene)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null && !go.kept)
					DestroyNow(go);
			}
			SceneName = scene;
			builders[scene]();
		}

		/// <summary>An object outside the scene that Instantiate copies in.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.template = true;
			return go;
		}

		/// <summary>One frame of 1/60 s: Start, fixed steps of 0.02 s, mouse, Update, coroutines and
		/// Invoke, then destroys and scene loading.</summary>
		public static void Frame()
		{
			frame++;
			time += 1.0 / 60.0;
			MonoBehaviour[] list = behaviours.OfType<MonoBehaviour>().ToArray();
			foreach (MonoBehaviour b in list)
			{
				if (!b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
			while (fixedTime + 0.02 <= time + 1e-9)
			{
				fixedTime += 0.02;
				Time.deltaTime = 0.02f;
				SendAll(list, "FixedUpdate");
			}
			Time.deltaTime = 1f / 60f;
			SendMouse();
			// No LateUpdate is sent, unlike Unity, which sends it after Update each frame.
			SendAll(list, "Update");
			RunTimers();
			keys.Clear();
			foreach (KeyValuePair<Object, double> d in destroys.ToArray())
			{
				if (d.Value <= time + 1e-6 && destroys.Remove(d))
					DestroyNow(d.Key);
			}
			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				LoadScene(scene);
			}
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds * 60.0); i > 0 && !QuitAsked; i--)
				Frame();
		}

		public static void MouseDown(float x, float y)
		{
			mouse = new Vector3(x, y, 0f);
			pressPending = true;
		}

		public static void MouseMove(float x, float y)
		{
			mouse = new Vector3(x, y, 0f);
		}

		public static void MouseUp(float x, float y)
		{
			mouse = new Vector3(x, y, 0f);
			releasePending = true;
		}

		/// <summary>The key reads as pressed during the next frame.</summary>
		public static void Key(KeyCode key)
		{
			keys.Add(key);
		}

		/// <summary>Presses the Button of the active object of that name, if it is interactable.</summary>
		public static bool Click(string name)
		{
			GameObject go = GameObject.Find(name);
			Button button = go ? go.GetComponent<Button>() : null;
			if (!button || !button.interactable || !button.isActiveAndEnabled)
				return false;
			Safe(button.onClick.Invoke);
			return true;
		}

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			timers.Clear();
			destroys.Clear();
			keys.Clear();
			Sounds.Clear();
			OpenedUrls.Clear();
			Errors.Clear();
			time = fixedTime = 0.0;
			frame = 0;
			pendingScene = SceneName = null;
			QuitAsked = pressPending = releasePending = held = false;
			mouseTarget = null;
			Screen.width = 1080;
			Screen.height = 1920;
			Random.generator = new System.Random(0);
		}

		internal static void Destroy(Object obj, float t)
		{
			if (!(obj is null))
				destroys.Add(new KeyValuePair<Object, double>(obj, time + t));
		}

		/// <summary>
		/// Sends no OnDisable or OnDestroy, which Unity sends to the destroyed scripts.
		/// </summary>
		static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			obj.destroyed = true;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyNow(c);
				go.transform.parent?.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				c.gameObject.components.Remove(c);
				if (c is Behaviour b)
					behaviours.Remove(b);
			}
		}

		/// <summary>Copies the whole hierarchy: new components with their public fields, references
		/// into the copy pointed at the copies; the root is named "(Clone)" and Awake runs.</summary>
		internal static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Copy(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (!(pair.Value is Component c))
					continue;
				// Only public fields are copied, and lists or arrays keep the same instance; Unity
				// also copies [SerializeField] private fields and gives the clone new lists and
				// arrays.
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					object value = f.GetValue(pair.Key);
					Object mapped;
					if (value is Object o && map.TryGetValue(o, out mapped))
						value = mapped;
					if (!f.IsInitOnly)
						f.SetValue(c, value);
				}
				if (c is Transform t)
					t.angle = ((Transform)pair.Key).angle;
			}
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			AwakeAll(copy);
			return (T)map[original];
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.transform.SetParent(parent, false);
			go.SetActive(source.activeSelf);
			map[source] = go;
			foreach (Component c in source.components)
				map[c] = c is Transform ? go.transform : go.Attach(c.GetType());
			foreach (Transform child in source.transform.children)
				Copy(child.gameObject, go.transform, map);
			return go;
		}

		internal static void Awake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
		}

		internal static void AwakeAll(GameObject go)
		{
			if (!go.activeInHierarchy || !go.inScene)
				return;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b)
					Awake(b);
			}
			foreach (Transform child in go.transform.children.ToArray())
				AwakeAll(child.gameObject);
		}

		/// <summary>Runs a coroutine to its next yield: null waits a frame, WaitForSeconds that long.</summary>
		internal static void Step(MonoBehaviour owner, IEnumerator routine)
		{
			bool more = false;
			Safe(() => more = routine.MoveNext());
			if (!more)
				return;
			Timer t = new Timer { owner = owner, routine = routine };
			// Any yield other than WaitForSeconds waits one frame; Unity waits for a yielded
			// Coroutine to finish.
			if (routine.Current is WaitForSeconds w)
				t.due = time + w.seconds;
			else
				t.dueFrame = frame + 1;
			timers.Add(t);
		}

		static void RunTimers()
		{
			foreach (Timer t in timers.ToArray())
			{
				if (!t.owner || (t.routine != null && !t.owner.gameObject.activeInHierarchy))
					timers.Remove(t);
				else if (frame >= t.dueFrame && time + 1e-6 >= t.due && timers.Remove(t))
				{
					if (t.routine != null)
						Step(t.owner, t.routine);
					else
						Send(t.owner, t.method);
				}
			}
		}

		/// <summary>
		/// Only OnMouseDown, OnMouseDrag and OnMouseUp are sent; Unity also sends OnMouseEnter,
		/// OnMouseOver, OnMouseExit and OnMouseUpAsButton.
		/// </summary>
		static void SendMouse()
		{
			if (pressPending)
			{
				pressPending = false;
				held = true;
				Collider2D front = null;
				foreach (Behaviour b in behaviours)
				{
					if (b is Collider2D c && c.isActiveAndEnabled && c.Contains(mouse) && (!front || c.transform.position.z < front.transform.position.z))
						front = c;
				}
				mouseTarget = front ? front.gameObject : null;
				SendAll(mouseTarget, "OnMouseDown");
			}
			else if (releasePending)
			{
				releasePending = held = false;
				SendAll(mouseTarget, "OnMouseUp");
				mouseTarget = null;
			}
			else if (held)
			{
				SendAll(mouseTarget, "OnMouseDrag");
			}
		}

		static void SendAll(GameObject go, string message)
		{
			if (go)
				SendAll(go.components.OfType<MonoBehaviour>().ToArray(), message);
		}

		static void SendAll(MonoBehaviour[] list, string message)
		{
			foreach (MonoBehaviour b in list)
			{
				if (b.started && b.isActiveAndEnabled)
					Send(b, message);
			}
		}

		static void Send(MonoBehaviour b, string message)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(b.GetType(), message);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				// Only parameterless methods are found, and a Start that returns IEnumerator is
				// called but its body never runs; Unity runs such a Start as a coroutine.
				for (Type t = b.GetType(); m == null && t != null; t = t.BaseType)
					m = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[key] = m;
			}
			if (m != null)
				Safe(() => m.Invoke(b, null));
		}

		static void Safe(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Errors.Add(cause);
				Console.Error.WriteLine(cause);
			}
		}
	}
}
