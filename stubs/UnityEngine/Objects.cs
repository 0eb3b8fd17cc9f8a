// Stand-in for the game engine's scripting API (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, TextAsset. The lifecycle and the frame loop live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Objects compare equal to null once destroyed and hash by a per-instance id. A GameObject
	/// holds its Transform as its first component and finds components by type on itself, down
	/// through its children or up through its parents. Adding, enabling, activating and destroying
	/// objects, as well as coroutines, messages and invokes, are handed to Engine.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int s_nextId;
		internal bool destroyed;
		string _name = "";
		readonly int _id = ++s_nextId;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}
		internal virtual string GetName() { return _name; }
		internal virtual void SetName(string value) { _name = value; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null) return false;
			return this == o;
		}
		public override int GetHashCode() { return _id; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		/// <summary>
		/// The root of the target's hierarchy is kept here even when the target is a child, unlike
		/// Unity, which only keeps root objects and warns for others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindAll(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll(typeof(T)).Cast<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool inScene;
		internal bool keepOnLoad;
		Transform _transform;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			_transform = new Transform();
			_transform.gameObjectRef = this;
			this.components.Add(_transform);
			if (inScene) Engine.Adopt(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfFlag; } }
		internal bool ActiveChain { get { return activeSelfFlag && (_transform.parentRef == null || _transform.parentRef.gameObject.ActiveChain); } }
		public bool activeInHierarchy { get { return inScene && !destroyed && ActiveChain; } }
		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			Engine.ActivationChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObjectRef = this;
			Cloner.FillDefaults(c);
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Component c in Collect(type, includeInactive)) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect(typeof(T), includeInactive).Cast<T>().ToArray(); }
		IEnumerable<Component> Collect(Type type, bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) yield break;
			foreach (Component c in GetComponents(type)) yield return c;
			foreach (Transform child in _transform.children.ToArray())
				foreach (Component c in child.gameObject.Collect(type, includeInactive)) yield return c;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; t != null; t = t.parentRef)
			{
				if (!t.gameObject.ActiveChain) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Engine.SceneObjects())
					if (go.name == name && go.activeInHierarchy) return go;
				return null;
			}
			bool rooted = name.StartsWith("/");
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != first || (rooted && go.transform.parentRef != null)) continue;
				Transform t = rest == null ? go.transform : go.transform.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject gameObjectRef;

		internal override string GetName() { return gameObjectRef != null ? gameObjectRef.name : base.GetName(); }
		internal override void SetName(string value) { if (gameObjectRef != null) gameObjectRef.name = value; else base.SetName(value); }

		public GameObject gameObject { get { return gameObjectRef; } }
		public Transform transform { get { return gameObjectRef != null ? gameObjectRef.transform : null; } }

		public Renderer renderer { get { return gameObjectRef.renderer; } }
		public AudioSource audio { get { return gameObjectRef.audio; } }
		public Camera camera { get { return gameObjectRef.camera; } }

		public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				Engine.EnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// Lifecycle state kept by Engine.
		internal bool awoken;
		internal bool started;
		internal bool enabledState;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
	}

	public class ScriptableObject : Object
	{
	}

	public class TextAsset : Object
	{
		string _text = "";

		public TextAsset() { }
		public TextAsset(string text) { _text = text ?? ""; }

		public string text { get { return _text; } }
		public override string ToString() { return _text; }
	}
}
