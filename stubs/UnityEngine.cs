// Stand-in for the Unity engine, the host of this game: only the members the game calls, with the
// engine behaviour they rely on (Awake/OnEnable/Start/Update, activation, coroutines, scenes), and
// the host calls Unity has no name for (Host) that the start and the tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		internal virtual bool destroyed => false;

		// as in Unity, a destroyed object equals null
		public static bool operator ==(Object a, Object b)
		{
			return ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void DontDestroyOnLoad(Object target)
		{
			(target as GameObject ?? ((Component)target).gameObject).scene = null;
		}

		// the components of type T on active objects
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Scene scene;
		internal bool isDestroyed;
		public Transform transform;

		public bool activeSelf { get; private set; } = true;

		internal override bool destroyed => isDestroyed;

		// a new object belongs to the scene that is loading, else to the first loaded one
		public GameObject(string name)
		{
			this.name = name;
			scene = Host.loading ?? Host.scenes.FirstOrDefault();
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && !isDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		// public arrays start empty, as the serializer leaves them; Awake waits for the end of a load
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this, name = name };
			foreach (FieldInfo field in typeof(T).GetFields().Where(f => f.FieldType.IsArray && f.GetValue(component) == null))
				field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
			components.Add(component);
			if (component is Behaviour behaviour)
			{
				behaviour.pending = Host.loading != null;
				if (behaviour.pending) Host.pending.Add(behaviour);
				behaviour.Refresh();
			}
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public void SetActive(bool value)
		{
			activeSelf = value;
			Refresh();
		}

		internal void Destroy()
		{
			isDestroyed = true;
			Host.objects.Remove(this);
			Refresh();
		}

		internal void Refresh()
		{
			foreach (Behaviour behaviour in components.OfType<Behaviour>().ToArray()) behaviour.Refresh();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Refresh();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		internal override bool destroyed => gameObject.isDestroyed;

		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }

		public void SetParent(Transform newParent)
		{
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			gameObject.Refresh();
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true, awoken;
		internal bool pending, started, isOn;

		public bool enabled
		{
			get => isEnabled;
			set { isEnabled = value; Refresh(); }
		}

		// Awake the first time the object is active, OnEnable/OnDisable when active-and-enabled changes
		internal void Refresh()
		{
			if (pending) return;
			bool active = gameObject.activeInHierarchy;
			if (active && !awoken)
			{
				awoken = true;
				Call("Awake");
			}
			bool on = awoken && active && isEnabled;
			if (on == isOn) return;
			isOn = on;
			Call(on ? "OnEnable" : "OnDisable");
		}

		// the most derived class's own method hides a base class's, as Unity looks it up
		internal void Call(string message)
		{
			for (Type type = GetType(); type != typeof(Behaviour); type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				if (method != null)
				{
					method.Invoke(this, null);
					return;
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// runs to the first yield; an inactive object starts none, as in Unity
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because " + name + " is inactive");
				return null;
			}
			Coroutine coroutine = new Coroutine { owner = this };
			coroutine.stack.Push(routine);
			Host.coroutines.Add(coroutine);
			coroutine.Run();
			return coroutine;
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		int frame;
		float until;

		internal bool Ready => Host.frame > frame && Host.time >= until - 0.0001f;

		// null and AsyncOperation resume next frame, WaitForSeconds after its game time, an IEnumerator at once
		internal void Run()
		{
			while (stack.Count > 0)
			{
				if (!stack.Peek().MoveNext())
				{
					stack.Pop();
					continue;
				}
				object current = stack.Peek().Current;
				if (current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				frame = Host.frame;
				until = current is WaitForSeconds wait ? Host.time + wait.seconds : 0f;
				return;
			}
			Host.coroutines.Remove(this);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class AsyncOperation
	{
	}

	public class SpriteRenderer : Component
	{
		public bool enabled = true;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	// host calls: a fresh world, scene builders and frames
	public static class Host
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Behaviour> pending = new List<Behaviour>();
		internal static List<Scene> scenes = new List<Scene>();
		internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static Scene loading;
		internal static float time;
		internal static int frame;

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) g.Destroy();
			coroutines.Clear();
			scenes.Clear();
			builders.Clear();
			pending.Clear();
			loading = null;
			Input.pressed.Clear();
		}

		public static void Register(string scene, Action builder)
		{
			builders[scene] = builder;
		}

		// one frame: Start then Update of active enabled behaviours, then coroutines
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			time += deltaTime;
			frame++;
			foreach (Behaviour behaviour in objects.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray())
			{
				if (!behaviour.isOn) continue;
				if (!behaviour.started)
				{
					behaviour.started = true;
					behaviour.Call("Start");
				}
				if (behaviour.isOn) behaviour.Call("Update");
			}
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (!coroutine.owner.gameObject.activeInHierarchy) coroutines.Remove(coroutine);
				else if (coroutine.Ready && coroutines.Contains(coroutine)) coroutine.Run();
			}
			Input.pressed.Clear();
		}
	}
}
