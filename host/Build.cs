// Scene-building helpers of the host: named children with components, prefabs, and blank stand-ins
// for the inspector values (art, sounds, sub-objects) that the engine's scene data would hold.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Build
{
	/// <summary>A live scene object holding T.</summary>
	public static T Obj<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

	/// <summary>A prefab (an asset: it runs only once instantiated) holding T.</summary>
	public static T Prefab<T>(string name, params object[] spec) where T : Component
	{
		T c = Engine.CreatePrefab(name).AddComponent<T>();
		Fill(c, spec);
		return c;
	}

	/// <summary>A child of parent named name, holding T (and what a part of its kind shows with).</summary>
	public static T Child<T>(Component parent, string name) where T : Component => (T)Child(parent, name, typeof(T));

	static Component Child(Component parent, string name, Type type)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		if (type == typeof(Transform)) return go.transform;
		if (IsGamePart(type))
		{
			go.AddComponent<SpriteRenderer>();
			if (type.Name == "MenuText") { go.AddComponent<TextMesh>(); go.AddComponent<SuperTextMesh>(); }
		}
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		if (c is MenuText shown) shown.textMesh = go.GetComponent<TextMesh>(); // its own text, not a blank child
		if (IsGamePart(type)) Fill(c);
		if (c is MenuText text) text.paragraph = new string[10].Select(_ => "").ToArray();
		return c;
	}

	// Small display parts of the game's menus and HUD that a scene holds many of.
	static bool IsGamePart(Type t) => t.Name is "MenuText" or "MenuCursor" or "MenuOption" or "FPHudDigit" or "MenuButtonGraphic" or "Ready";

	/// <summary>
	/// Sets fields from spec pairs ("field", value): an int for an array field gives an array of that length
	/// filled with blank parts; any other value is assigned. Then every public field still null whose type is
	/// an engine asset, a GameObject, an engine or library component or a game display part gets a blank one.
	/// </summary>
	public static void Fill(Component c, params object[] spec)
	{
		Type t = c.GetType();
		for (int i = 0; i < spec.Length; i += 2)
		{
			FieldInfo f = t.GetField((string)spec[i]) ?? throw new ArgumentException(t.Name + " has no field " + spec[i]);
			object v = spec[i + 1];
			if (f.FieldType.IsArray && v is int n)
			{
				Type e = f.FieldType.GetElementType();
				Array a = Array.CreateInstance(e, n);
				for (int k = 0; k < n; k++) a.SetValue(e == typeof(string) ? "" : Blank(c, f.Name + " " + k, e), k);
				v = a;
			}
			f.SetValue(c, v);
		}
		foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(c) == null && !f.FieldType.IsArray) f.SetValue(c, Blank(c, f.Name, f.FieldType));
		}
	}

	static object Blank(Component owner, string name, Type type)
	{
		if (type == typeof(GameObject)) return Child(owner, name, typeof(SpriteRenderer)).gameObject;
		if (typeof(Component).IsAssignableFrom(type))
		{
			bool library = type.Assembly != typeof(Build).Assembly && type.Assembly.GetName().Name != "Game";
			return library || IsGamePart(type) ? Child(owner, name, type) : null;
		}
		if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract)
		{
			var asset = (UnityEngine.Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}
		return null;
	}
}
