// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and ScriptableObject, with Unity's rules for lifetime, activation and look-ups.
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
		string _name = "";

		public virtual string name {
			get { return _name; }
			set { _name = value; }
		}

		// A destroyed object compares equal to null and is false as a bool, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) { return aNull && bNull; }
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public override bool Equals(object other) { return ReferenceEquals(this, other); }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Uses the type's short name, as "Cube (GameObject)"; Unity writes the full name with its
		/// namespace, as "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) { return Host.Clone(go); }
			Component c = (Component)original;
			GameObject clone = Host.Clone(c.gameObject);
			return clone.GetComponent(c.GetType());
		}

		public static void Destroy(Object obj) { Host.Destroy(obj); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type) { return Host.FindAll(type).FirstOrDefault(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Component> found = Host.FindAll(type).ToList();
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) { result.SetValue(found[i], i); }
			return (Object[])result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return Host.FindAll(typeof(T)).Cast<T>().ToArray(); }
	}

	public class ScriptableObject : Object { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type argument is dropped and AddComponent never reads this attribute, so adding a
		/// component here does not also add the components it requires, as Unity does.
		/// </summary>
		public RequireComponent(Type type) { }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		// Made by the stand-in where a script looked up a path that nobody made.
		internal bool auto;
		// Part of a registered prefab, not of the scene.
		internal bool asset;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Host.Register(this);
		}

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy {
			get { return activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) { return; }
			List<Component> before = Host.Subtree(this).Where(c => c.gameObject.activeInHierarchy).ToList();
			activeSelfFlag = value;
			Host.ActivationChanged(this, before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Host.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			Component c = components.FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed);
			// On an object made for an unknown path, a missing concrete component is added and
			// returned; Unity's GetComponent returns null and adds nothing.
			if (c == null && auto && !type.IsAbstract && !type.IsInterface) { c = AddComponent(type); }
			return c;
		}

		public T[] GetComponents<T>() { return components.Where(x => x is T && !x.destroyed).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>()
		{
			T found = GetComponentsInChildren<T>().FirstOrDefault();
			// On such made-up objects, a concrete T that no child holds is added to this object,
			// where Unity would return null.
			if (found == null && auto && !typeof(T).IsAbstract) { return GetComponent<T>(); }
			return found;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) { return new T[0]; }
			return Host.Subtree(this, includeInactive).OfType<T>().ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		public void SendMessage(string methodName, object value)
		{
			if (!Host.Send(this, methodName, value)) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string path) { return Host.FindPath(path); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) { return; }
				_enabled = value;
				Host.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object wait;
		internal float resumeAt;
		internal int startFrame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

		public void StopCoroutine(Coroutine routine) { Host.StopCoroutines(c => c == routine); }

		public void StopAllCoroutines() { Host.StopCoroutines(c => c.owner == this); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
