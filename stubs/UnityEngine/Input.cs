// Stand-in for the Unity engine: Input (keys held by the host; the button and axis names the game reads).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();

		/// <summary>
		/// Buttons here are a fixed table of names and keys, whereas Unity reads them from the
		/// project's input settings; any name not in the table throws, as it does in Unity.
		/// </summary>
		static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
		{
			["Confirm"] = new[] { KeyCode.Return },
			["Cancel"] = new[] { KeyCode.Escape },
			["Jump"] = new[] { KeyCode.Z },
			["Attack 1"] = new[] { KeyCode.X },
		};

		// Key edges of this frame, from the keys held now against those held at the previous frame.
		internal static void Next()
		{
			down.Clear();
			up.Clear();
			foreach (KeyCode k in held) if (!previous.Contains(k)) down.Add(k);
			foreach (KeyCode k in previous) if (!held.Contains(k)) up.Add(k);
			previous.Clear();
			previous.UnionWith(held);
		}

		internal static void Clear()
		{
			held.Clear();
			Next();
			up.Clear();
		}

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);

		public static bool GetButtonDown(string buttonName)
		{
			if (!buttons.TryGetValue(buttonName, out KeyCode[] keys))
				throw new ArgumentException("Input Button " + buttonName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
			return Array.Exists(keys, GetKeyDown);
		}

		public static float GetAxisRaw(string axisName)
		{
			if (axisName == "Horizontal") return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
			if (axisName == "Vertical") return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
			throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
		}

		static float Axis(KeyCode pos, KeyCode altPos, KeyCode neg, KeyCode altNeg) =>
			(GetKey(pos) || GetKey(altPos) ? 1f : 0f) - (GetKey(neg) || GetKey(altNeg) ? 1f : 0f);
	}
}
