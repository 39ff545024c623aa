// Stand-in for Unity (not here): the object model the scripts use. Objects, GameObjects,
// components, behaviours with their messages, coroutines and Invoke, and 2D transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static implicit operator bool(Object obj)
		{
			return !(obj is null) && !obj.destroyed;
		}

		/// <summary>A destroyed object equals null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b)
		{
			if (!a || !b)
				return !a && !b;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			Host.Destroy(obj, t);
		}

		/// <summary>
		/// Keeps the whole root of a child's hierarchy; Unity only accepts root objects and warns
		/// for others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.root.gameObject.kept = true;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return Host.Instantiate(original, position, rotation);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Host.objects.ToArray())
			{
				if (go.activeInHierarchy && go.inScene && go.GetComponent<T>() is T found)
					return found;
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		internal bool template;

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			transform.gameObject = this;
			this.components.Add(transform);
			Host.objects.Add(this);
			foreach (Type type in components)
			{
				if (type != typeof(RectTransform))
					AddComponent(type);
			}
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>Templates (Host.Prefab) and their children are outside the scene.</summary>
		internal bool inScene
		{
			get { return !destroyed && !transform.root.gameObject.template; }
		}

		/// <summary>
		/// Sends no OnEnable or OnDisable, which Unity sends when activity changes.
		/// </summary>
		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			activeSelf = value;
			if (!was && activeInHierarchy)
				Host.AwakeAll(this);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T found && c)
					return found;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = Attach(type);
			if (activeInHierarchy && inScene && c is MonoBehaviour mb)
				Host.Awake(mb);
			return c;
		}

		internal Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b)
				Host.behaviours.Add(b);
			return c;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects)
			{
				if (go.name == name && go.activeInHierarchy && go.inScene)
					return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A field here, so turning it on or off sends nothing; Unity's enabled property sends
		/// OnEnable and OnDisable.
		/// </summary>
		public bool enabled = true;

		public bool isActiveAndEnabled
		{
			get { return this && enabled && gameObject.activeInHierarchy && gameObject.inScene; }
		}
	}

	public class Coroutine
	{
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		/// <summary>Runs to the first yield now; Host resumes it.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Host.Step(this, routine);
			return new Coroutine();
		}

		public void Invoke(string methodName, float time)
		{
			Host.timers.Add(new Host.Timer { owner = this, method = methodName, due = Host.time + time });
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		/// <summary>The local rotation about z in degrees: 0 is up, 90 is left.</summary>
		internal float angle;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
		}

		public Transform root
		{
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		float worldAngle
		{
			get { return parentTransform == null ? angle : parentTransform.worldAngle + angle; }
		}

		Vector3 lossyScale
		{
			get
			{
				if (parentTransform == null)
					return localScale;
				Vector3 s = parentTransform.lossyScale;
				return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return new Quaternion(worldAngle); }
			set { angle = value.angle - (parentTransform == null ? 0f : parentTransform.worldAngle); }
		}

		public Vector3 eulerAngles
		{
			get { return new Vector3(0f, 0f, ((worldAngle % 360f) + 360f) % 360f); }
			set { rotation = new Quaternion(value.z); }
		}

		public Vector3 up
		{
			get
			{
				float r = worldAngle * Mathf.Deg2Rad;
				return new Vector3(-Mathf.Sin(r), Mathf.Cos(r), 0f);
			}
			set { rotation = new Quaternion(Mathf.Atan2(-value.x, value.y) * Mathf.Rad2Deg); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			float r = worldAngle * Mathf.Deg2Rad;
			float x = p.x * s.x, y = p.y * s.y;
			Vector3 o = position;
			return new Vector3(o.x + x * Mathf.Cos(r) - y * Mathf.Sin(r), o.y + x * Mathf.Sin(r) + y * Mathf.Cos(r), o.z + p.z * s.z);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			float r = -worldAngle * Mathf.Deg2Rad;
			Vector3 o = position;
			float x = p.x - o.x, y = p.y - o.y;
			return new Vector3((x * Mathf.Cos(r) - y * Mathf.Sin(r)) / s.x, (x * Mathf.Sin(r) + y * Mathf.Cos(r)) / s.y, (p.z - o.z) / s.z);
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// Looks only at direct children by exact name; Unity's Find also takes paths such as
		/// "a/b".
		/// </summary>
		public Transform Find(string n)
		{
			return children.Find(c => c.name == n);
		}

		/// <summary>
		/// localScale is kept as it is even when worldPositionStays is true; Unity changes it so
		/// the world scale stays.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position;
			float a = worldAngle;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				angle = a - (p == null ? 0f : p.worldAngle);
			}
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin;
		public Vector2 anchorMax;
		public Vector2 sizeDelta;

		/// <summary>
		/// Just sizeDelta at the origin here; Unity works rect out from anchors, parent size and
		/// pivot.
		/// </summary>
		public Rect rect
		{
			get { return new Rect(0f, 0f, sizeDelta.x, sizeDelta.y); }
		}

		/// <summary>
		/// The same as localPosition here; Unity measures it from the anchors to the pivot.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}
