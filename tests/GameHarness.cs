using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game in the engine stand-in as the start does: the scene's objects, then frames, taps and keys.
/// </summary>
public static class GameHarness
{
	/// <summary>A fresh, empty data folder for the next boot.</summary>
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "truckgame-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
		return dir;
	}

	/// <summary>Clears the scene and builds it anew on the current data folder; with boot, runs to the main menu.</summary>
	public static void Start(bool boot = true)
	{
		// A new start stands for a new run of the game: a main menu left open is closed, so its store and
		// swipe handlers don't reach into the new run, and the native platform, made once a run, is dropped,
		// as is the level the last run left current (the main menu opens on it) and the main menu's
		// first-open flag (the offer waits for its second open).
		if (Machine != null && Machine.Mode is GameModeMainMenu)
			Machine.Mode.Close(Machine);
		Host.Reset();
		typeof(NativePlatform).GetField("platform", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(GameModeMainMenu).GetField("firstLoad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		GameEntities.LevelInfo.Current = null;
		new GameObject("UICameraOrtho", typeof(Camera), typeof(UICameraOrtho));
		new GameObject("SoundManager", typeof(SoundManager));
		new GameObject("GameModeMachine", typeof(GameModeMachine));
		if (boot)
			Until(() => Machine.Mode is GameModeMainMenu && Machine.NextGameMode == null, 60);
	}

	/// <summary>A new data folder and a boot to the main menu.</summary>
	public static void Boot()
	{
		NewDataFolder();
		Start();
	}

	public static GameModeMachine Machine { get { return GameModeMachine.Instance; } }

	public static void Frames(int n) { Host.Step(n); }

	public static void Seconds(float s) { Host.RunSeconds(s); }

	/// <summary>Steps frames until the condition holds; fails after the given game seconds.</summary>
	public static void Until(Func<bool> condition, float seconds)
	{
		int frames = (int)(seconds * 60);
		for (int i = 0; i < frames; i++)
		{
			if (condition()) { Host.Step(2); return; }
			Host.Step();
		}
		Assert.True(condition(), "condition not reached in " + seconds + " s");
	}

	/// <summary>Taps a control by its object's name and steps two frames.</summary>
	public static void Tap(string name)
	{
		Assert.True(UIManager.Tap(name), "no control to tap named " + name);
		Host.Step(2);
	}

	/// <summary>Runs the action with the game's log captured, and returns that log.</summary>
	public static string Log(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	public static void Key(KeyCode key)
	{
		Input.PressKey(key);
		Host.Step(2);
	}

	/// <summary>Switches to a mode and waits until it is open.</summary>
	public static void Enter(GameModeBase mode, float seconds = 20)
	{
		Machine.Mode = mode;
		Until(() => Machine.Mode == mode && Machine.NextGameMode == null, seconds);
	}
}
