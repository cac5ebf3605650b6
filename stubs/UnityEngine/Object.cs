// Stand-in for the Unity engine: UnityEngine.Object (destroyed-is-null, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int id = ++lastId;
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get => this is Component c ? c.go.name : objectName;
			set { if (this is Component c) c.go.name = value; else objectName = value; }
		}

		public int GetInstanceID() => id;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		// ---- Instantiate ----
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, t => { t.position = position; t.rotation = rotation; });
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			Transform src = (original as GameObject)?.tr ?? (original as Component)?.go.tr;
			Vector3 p = src == null ? default : src.position;
			Quaternion r = src == null ? default : src.rotation;
			if (worldPositionStays) return (T)Clone(original, parent, t => { t.position = p; t.rotation = r; });
			return (T)Clone(original, parent, t => { t.localPosition = p; t.localRotation = r; });
		}

		// Clones the whole GameObject tree of original (or copies an asset), remaps references into the tree,
		// then runs Awake/OnEnable on the clone if it is active.
		static Object Clone(Object original, Transform parent, Action<Transform> place)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.go;
			if (srcRoot == null)
			{
				// An asset is copied field by field, so its arrays, lists and other reference
				// fields are shared with the original; Unity's clone goes through serialization
				// and gets its own copies.
				Object copy = (Object)original.MemberwiseClone();
				copy.id = ++lastId;
				copy.objectName = original.objectName + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<Component>();
			GameObject root = CloneTree(srcRoot, map, pairs);
			foreach (Component c in pairs) CopyFields(c, (Component)map[c], map);
			root.name = srcRoot.name + "(Clone)";
			root.tr.position = srcRoot.tr.position;
			root.tr.rotation = srcRoot.tr.rotation;
			if (parent != null) root.tr.Attach(parent);
			place?.Invoke(root.tr);
			Engine.Sync(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> pairs)
		{
			var g = new GameObject(src.name) { layer = src.layer, tag = src.tag, self = src.self };
			map[src] = g;
			map[src.tr] = g.tr;
			g.tr.localPosition = src.tr.localPosition;
			g.tr.localRotation = src.tr.localRotation;
			g.tr.localScale = src.tr.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				map[c] = g.AddRaw(c.GetType());
				pairs.Add(c);
			}
			foreach (Transform child in src.tr.children) CloneTree(child.go, map, pairs).tr.Attach(g.tr);
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// Instance fields of t and its bases, stopping at the engine's own base classes.
		static FieldInfo[] Fields(Type t)
		{
			if (fieldCache.TryGetValue(t, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type b = t; b != null && b != typeof(Object) && b != typeof(Component) && b != typeof(Behaviour) && b != typeof(MonoBehaviour); b = b.BaseType)
				list.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return fieldCache[t] = list.ToArray();
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			// Every instance field is copied here, private and [NonSerialized] ones and delegates
			// included, while Unity's clone carries over only serialized fields.
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
			if (src is Behaviour b) ((Behaviour)dst).on = b.on;
		}

		static bool IsUserType(Type t) =>
			!t.IsPrimitive && !t.IsEnum && !t.IsPointer && t.Assembly != typeof(object).Assembly && t.Assembly != typeof(Object).Assembly
			&& !(t.Namespace ?? "").StartsWith("System") && (t.IsValueType || Attribute.IsDefined(t, typeof(SerializableAttribute), false));

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string) return v;
			if (map.TryGetValue(v, out object mapped)) return mapped;
			if (v is Object) return v;
			if (v is Delegate d) return Rebind(d, map);
			Type t = v.GetType();
			if (v is Array a && a.Rank == 1)
			{
				Type e = t.GetElementType();
				if (e.IsPrimitive || e.IsEnum || e == typeof(string) || (e.IsValueType && !IsUserType(e))) return map[a] = a.Clone();
				Array n = Array.CreateInstance(e, a.Length);
				map[a] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object e in (IList)v) n.Add(CopyValue(e, map));
				return n;
			}
			if (!IsUserType(t)) return v;
			object copy = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType) map[v] = copy;
			for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, CopyValue(f.GetValue(v), map));
			return copy;
		}

		// A delegate bound to a component inside the cloned tree is bound to that component's clone.
		static Delegate Rebind(Delegate d, Dictionary<object, object> map)
		{
			Delegate[] list = d.GetInvocationList();
			if (list.Length > 1)
			{
				Delegate r = null;
				foreach (Delegate x in list) r = Delegate.Combine(r, Rebind(x, map));
				return r;
			}
			return d.Target is Object && map.TryGetValue(d.Target, out object t) ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d;
		}

		// ---- Destroy / Find ----
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.go;
			// On an object with a parent this marks its whole root tree to be kept, whereas Unity
			// only does this for root objects and warns otherwise.
			if (g != null) g.tr.root.go.keep = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			// For a type that GameObject is assignable to, Object included, this returns only
			// GameObjects, while Unity's search for Object returns components as well.
			if (type.IsAssignableFrom(typeof(GameObject)))
				foreach (GameObject g in Engine.objects) { if (!g.destroyed && g.Live) found.Add(g); }
			else
				foreach (List<Component> list in Engine.ListsOf(type))
					foreach (Component c in list) if (!c.destroyed && c.go.Live) found.Add(c);
			return found.ToArray();
		}
	}
}
