// Stand-in for the Unity engine: Resources.Load (registered assets, else blank placeholders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		internal static readonly Dictionary<(string, Type), Object> made = new Dictionary<(string, Type), Object>();

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path) => registered.TryGetValue(path, out Object o) ? o : null;

		// A registered asset of the asked type (or a registered prefab holding that component); otherwise a
		// blank placeholder named path, made once: an asset, a prefab holding the component, or a blank prefab.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if (registered.TryGetValue(path, out Object o))
			{
				if (type.IsInstanceOfType(o)) return o;
				if (o is GameObject g && g.GetComponent(type) is Component c) return c;
			}
			if (made.TryGetValue((path, type), out o)) return o;
			if (typeof(Component).IsAssignableFrom(type)) o = Engine.CreatePrefab(path).AddComponent(type);
			else if (type == typeof(GameObject)) o = Engine.CreatePrefab(path);
			else if (type.IsAbstract || type == typeof(Object)) return null;
			else
			{
				o = (Object)Activator.CreateInstance(type, true);
				o.name = path;
			}
			return made[(path, type)] = o;
		}
	}
}
