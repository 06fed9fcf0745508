//Stand-in for the Unity engine: objects, components, scripts and the transform hierarchy
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		//A destroyed object, or a component of one, tests false
		public static implicit operator bool(Object o)
		{
			return o != null && !o.destroyed && !(o is Component c && c.gameObject.destroyed);
		}

		//Takes effect at the end of the frame
		public static void Destroy(Object obj)
		{
			Engine.doomed.Add((GameObject)obj);
		}

		//A deep copy at the root with the original's activeSelf; an active copy wakes at once
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = ((GameObject)original).Copy();
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.Refresh(copy);
			return copy;
		}

		//Components of active objects, in creation order
		public static T[] FindObjectsOfType<T>()
		{
			List<T> found = new List<T>();
			foreach (GameObject o in Engine.objects)
				if (o.activeInHierarchy)
					foreach (Component c in o.components)
						if (c is T t) found.Add(t);
			return found.ToArray();
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t) return t;
			return default(T);
		}

		//This object first, then its children depth first
		public T GetComponentInChildren<T>()
		{
			T found = GetComponent<T>();
			foreach (Transform child in transform.children)
				if (found == null) found = child.gameObject.GetComponentInChildren<T>();
			return found;
		}

		//Calls the method of that name on each script of this object at once
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m) Engine.Send(m, methodName, value == null ? new object[0] : new[] { value });
		}

		//Active objects only
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.FindAll(o => o.tag == tag && o.activeInHierarchy).ToArray();
		}

		internal GameObject Copy()
		{
			GameObject copy = new GameObject(name);
			copy.tag = tag;
			copy.active = active;
			copy.transform.local = transform.local;
			copy.transform.rotation = transform.rotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component c in components)
				if (c != transform) copy.components.Add(c.Copy(copy));
			foreach (Transform child in transform.children)
			{
				Transform t = child.gameObject.Copy().transform;
				t.parentT = copy.transform;
				copy.transform.children.Add(t);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awoken, live, started;

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		//Field values copied; the copy belongs to owner and has not woken yet
		internal Component Copy(GameObject owner)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = owner;
			c.awoken = c.live = c.started = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		//Runs the method of that name after time seconds, in a later frame
		public void Invoke(string methodName, float time)
		{
			InvokeRepeating(methodName, time, -1);
		}

		//A negative repeatRate runs it once
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.calls.Add(new Engine.Call { owner = this, method = methodName, due = Engine.time + time, repeat = repeatRate, frame = Engine.frame });
		}

		//Drops the pending calls of that method
		public void CancelInvoke(string methodName)
		{
			Engine.calls.RemoveAll(call => call.owner == this && call.method == methodName);
		}

		//Runs to the first yield now, then one step a frame while this object stays active
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext()) Engine.routines.Add((this, routine, Engine.frame));
		}

		//Drops this script's running coroutines
		public void StopAllCoroutines()
		{
			Engine.routines.RemoveAll(r => r.owner == this);
		}
	}

	public class Transform : Component
	{
		internal Vector3 local;
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		//Positions only translate through the hierarchy
		public Vector3 position
		{
			get { return parentT == null ? local : parentT.position + local; }
			set { local = parentT == null ? value : value - parentT.position; }
		}

		//Keeps the world position; the object wakes or sleeps with its new parent
		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 world = position;
				if (parentT != null) parentT.children.Remove(this);
				parentT = value;
				if (value != null) value.children.Add(this);
				position = world;
				Engine.Refresh(gameObject);
			}
		}

		//Direct children only
		public Transform Find(string n) { return children.Find(c => c.gameObject.name == n); }

		public Transform GetChild(int index) { return children[index]; }

		public int childCount { get { return children.Count; } }

		public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
	}
}
