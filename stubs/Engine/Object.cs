// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, behaviours, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
#pragma warning disable 660, 661

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; } = "";

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return Host.Clone(original, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Host.Clone(original, parent, null); }
		/// <summary>
		/// The rotation argument is ignored in this stub, unlike Unity, which gives the copy that
		/// rotation as well as the position.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Host.Clone(original, null, position); }
		public static void Destroy(Object obj) { Host.destroyQueue.Add(obj); }
		public static void DontDestroyOnLoad(Object target) { (target as GameObject ?? ((Component)target).gameObject).Root.sceneName = null; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal string sceneName = Host.building;
		internal bool isPrefab, active = true;

		/// <summary>
		/// Every object built here gets a RectTransform as its transform, unlike Unity, which gives
		/// a plain Transform unless a RectTransform is asked for.
		/// </summary>
		public GameObject(string name = "New Game Object", params Type[] components)
		{
			this.name = name;
			transform = new RectTransform { gameObject = this };
			this.components.Add(transform);
			Host.objects.Add(this);
			foreach (var type in components)
			{
				AddComponent(type);
			}
		}

		public Transform transform { get; private set; }
		public Scene scene { get { return new Scene(Root.sceneName); } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal GameObject Root { get { return transform.parent == null ? this : transform.parent.gameObject.Root; } }
		internal bool IsPrefab { get { return Root.isPrefab; } }

		public void SetActive(bool value)
		{
			active = value;
			Host.WakeTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			var component = (Component)Activator.CreateInstance(componentType, true);
			component.gameObject = this;
			components.Add(component);
			Host.Added(component as MonoBehaviour);
			return component;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return includeInactive || activeInHierarchy
				? components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray()
				: new T[0];
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();

		[field: SerializeField] public Vector3 localPosition { get; set; }
		[field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;
		public Transform parent { get; private set; }
		public int childCount { get { return children.Count; } }

		public Vector3 position
		{
			// World position here is just the sum of local positions up the parent chain, unlike
			// Unity, where each parent's rotation and scale also apply.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public Transform GetChild(int index) { return children[index]; }
		public int GetSiblingIndex() { return parent == null ? 0 : parent.children.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			if (parent != null)
			{
				parent.children.Remove(this);
				parent.children.Insert(Math.Max(0, Math.Min(index, parent.children.Count)), this);
			}
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			for (var t = p; t != null; t = t.parent)
			{
				if (t == this)
				{
					return;
				}
			}
			var world = position;
			if (parent != null)
			{
				gameObject.sceneName = gameObject.Root.sceneName;
				parent.children.Remove(this);
			}
			parent = p;
			if (p != null)
			{
				p.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = world;
			}
			Host.WakeTree(gameObject);
		}
	}

	public class RectTransform : Transform
	{
		[field: SerializeField] public Vector2 sizeDelta { get; set; }
		[field: SerializeField] public Vector2 anchorMin { get; set; }
		[field: SerializeField] public Vector2 anchorMax { get; set; }
		/// <summary>
		/// The rect here is always centred and sized from sizeDelta alone, and anchoredPosition
		/// below is just localPosition, unlike Unity, where pivot and anchors shift the rect and
		/// the anchored position and stretched anchors add to the size.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}

	public class Behaviour : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { Host.coroutines.ForEach(c => c.done |= c.owner == this); }
		public void Invoke(string methodName, float time) { Host.invokes.Add(Tuple.Create(this, methodName, Time.time + time)); }

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.done = true;
			}
		}
	}

	public class ScriptableObject : Object { }
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal object wait;
		internal float resumeAt;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		internal LoadSceneMode mode;

		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
	}
}
