using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Engine state is static: each test resets the engine, a fresh data folder and the host's scenes.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	protected readonly List<string> log = new List<string>();
	protected readonly List<string> scenesLoaded = new List<string>();

	// The game's static fields as a fresh process has them, put back before each test.
	static readonly List<(FieldInfo field, object value)> gameStatics = typeof(FPStage).Assembly.GetTypes()
		.Where(t => !t.ContainsGenericParameters)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		.Where(f => !f.IsLiteral && !f.IsInitOnly)
		.Select(f => (f, Copy(f.GetValue(null)))).ToList();

	static object Copy(object value) => value is Array a ? a.Clone() : value;

	protected GameTest()
	{
		foreach (var (field, value) in gameStatics) field.SetValue(null, Copy(value));
		Engine.Reset();
		Directory.CreateDirectory(dataPath);
		Engine.PersistentDataPath = dataPath;
		Engine.LogHandler = line => log.Add(line);
		Engine.SceneLoaded += name => scenesLoaded.Add(name);
		Engine.Seed(1);
		Scenes.RegisterAll();
	}

	/// <summary>Presses key for the given frames, then releases it and steps once more.</summary>
	protected static void Tap(KeyCode key, int frames = 1)
	{
		Engine.Press(key);
		Engine.Run(frames);
		Engine.Release(key);
		Engine.Step();
	}

	/// <summary>Steps until the condition holds; fails after max frames.</summary>
	protected static void RunUntil(Func<bool> condition, int max = 1200)
	{
		for (int i = 0; i < max; i++)
		{
			if (condition()) return;
			Engine.Step();
		}
		Assert.True(condition(), "condition not met after " + max + " frames");
	}

	protected static FPPlayer Player => GameObject.Find("Player 1")?.GetComponent<FPPlayer>();

	/// <summary>Loads a stage and runs until the title card hands the player over.</summary>
	protected static FPPlayer Enter(string scene = Scenes.DemoStage)
	{
		FPStage.checkpointEnabled = false;
		Engine.LoadScene(scene);
		Engine.Step();
		RunUntil(() => FPStage.timeEnabled, 400);
		return Player;
	}

	/// <summary>Holds key until the condition holds, then releases it.</summary>
	protected static void Hold(KeyCode key, Func<bool> until, int max = 600)
	{
		Engine.Press(key);
		RunUntil(until, max);
		Engine.Release(key);
	}

	/// <summary>Taps each key in turn, a few frames apart (menus wait for input between presses).</summary>
	protected static void Keys(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
		{
			Tap(key);
			Engine.Run(6);
		}
	}

	protected static T Find<T>() where T : UnityEngine.Object => (T)UnityEngine.Object.FindObjectOfType(typeof(T));

	/// <summary>Errors the game's scripts raised (the engine logs them and goes on).</summary>
	protected IEnumerable<string> Errors => log.Where(l => l.StartsWith("Error"));

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
