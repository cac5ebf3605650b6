// Stand-in for the Unity engine: GameObject (components, activity, hierarchy look-ups, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly Transform tr;
		internal bool self = true, keep, prefab, dying;

		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here; Unity rejects a tag missing from its tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			tr = (Transform)AddRaw(typeof(Transform));
		}

		public Transform transform => destroyed ? throw Engine.Missing(this) : tr;
		public GameObject gameObject => this;
		public bool activeSelf => self;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parent) if (!t.go.self) return false;
				return true;
			}
		}

		// Active in the hierarchy of a scene: not an asset (prefab) and not being destroyed.
		internal bool Live
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parent) if (!t.go.self || t.go.dying || t.go.prefab) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			Engine.Sync(this);
		}

		internal Component AddRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Engine.Register(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			Component c = AddRaw(componentType);
			Engine.SyncComponent(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			foreach (Component c in g.components) if (c is T t) list.Add(t);
			foreach (Transform child in g.tr.children) Collect(child.go, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parent)
			{
				if (!t.go.activeInHierarchy) continue;
				T found = t.go.GetComponent<T>();
				if (found != null) return found;
			}
			return default;
		}

		public static GameObject Find(string name)
		{
			// Only the whole name is matched here; Unity also takes a path through the hierarchy
			// with slashes.
			foreach (GameObject g in Engine.objects) if (!g.destroyed && g.name == name && g.Live) return g;
			return null;
		}
	}
}
