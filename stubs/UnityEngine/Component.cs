// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started, enabledCalled, dying;

		public GameObject gameObject => destroyed ? throw Engine.Missing(this) : go;
		public Transform transform => gameObject.tr;

		/// <summary>
		/// Reads and writes the object's tag without the destroyed check that gameObject makes.
		/// </summary>
		public string tag
		{
			get => go.tag;
			set => go.tag = value;
		}

		/// <summary>
		/// Any string is compared here; Unity reports an error for a tag not defined in its tag
		/// list.
		/// </summary>
		public bool CompareTag(string tag) => go.tag == tag;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

		// Enabled flag that decides OnEnable/OnDisable and Update (Behaviour only; other components are always on).
		internal virtual bool On => true;
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		internal override bool On => on;

		public bool enabled
		{
			get => on;
			set { if (on == value) return; on = value; Engine.SyncComponent(this); }
		}

		public bool isActiveAndEnabled => on && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = null;
			for (Type t = GetType(); m == null && t != null; t = t.BaseType)
				m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal AsyncOperation wait;
		internal int startFrame;
		internal bool done;
	}
}
