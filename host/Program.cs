// The start: does the engine's part for the game (registers the scenes, feeds keys, runs frames).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = "MainMenu", keys = "", data = null;
		// A negative count runs frames until the engine requests a quit.
		int frames = -1;
		bool show = false;
		for (int i = 0; i < args.Length; i++)
		{
			// Each value option reads the following argument; an unknown option stops with exit
			// code 2 before the engine is reset.
			switch (args[i])
			{
				case "--scene": scene = args[++i]; break;
				case "--frames": frames = int.Parse(args[++i]); break;
				case "--keys": keys = args[++i]; break;
				case "--data": data = args[++i]; break;
				case "--show": show = true; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		data = data ?? Path.Combine(Path.GetTempPath(), "game-data");
		Directory.CreateDirectory(data);
		Engine.Reset();
		Engine.PersistentDataPath = data;
		Scenes.RegisterAll();
		Engine.SceneLoaded += name => Console.WriteLine("[scene] " + name);
		var script = KeyScript.Parse(keys);
		var watcher = show ? new Watcher() : null;
		Engine.LoadScene(scene);
		// Frames count from 1, the numbering the key script uses; keys are applied before the step
		// so that frame sees them.
		for (int f = 1; frames < 0 || f <= frames; f++)
		{
			script.Apply(f);
			Engine.Step();
			watcher?.Print(f);
			if (Engine.QuitRequested) { Console.WriteLine("[quit] frame " + f); return 0; }
		}
		return 0;
	}
}

/// <summary>Keys from "--keys": "F:Key" taps a key for one frame at frame F, "F-G:Key" holds it from F to G.</summary>
public class KeyScript
{
	readonly List<(int from, int to, KeyCode key)> spans = new List<(int, int, KeyCode)>();

	public static KeyScript Parse(string text)
	{
		var s = new KeyScript();
		// For "10:Space,20-25:Left" this gives spans (10,10,Space) and (20,25,Left); key names
		// match case-insensitively.
		foreach (string part in text.Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] fk = part.Trim().Split(':');
			string[] range = fk[0].Split('-');
			int from = int.Parse(range[0]), to = range.Length > 1 ? int.Parse(range[1]) : from;
			s.spans.Add((from, to, (KeyCode)Enum.Parse(typeof(KeyCode), fk[1], true)));
		}
		return s;
	}

	/// <summary>
	/// A key is pressed on its first frame and released on the frame after its last, so "20-25" is
	/// held through frames 20 to 25 and a tap lasts exactly one frame.
	/// </summary>
	public void Apply(int frame)
	{
		foreach (var sp in spans)
		{
			if (frame == sp.from) Engine.Press(sp.key);
			if (frame == sp.to + 1) Engine.Release(sp.key);
		}
	}
}
