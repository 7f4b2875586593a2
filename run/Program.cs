// The start: the host's part of the engine. It builds the scene's objects, steps frames and reads
// typed commands from standard input: wait SECONDS, tap NAME, key KEYCODE, axis NAME VALUE, show, quit.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

static class Program
{
	static string shownMode = "";
	static System.Diagnostics.Stopwatch frameClock = System.Diagnostics.Stopwatch.StartNew();

	static int Main()
	{
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		BuildScene();

		// Boot by itself up to the main menu.
		for (int i = 0; i < 60 * 60 && !Host.QuitRequested; i++)
		{
			Step(1);
			if (GameModeMachine.Instance.Mode is GameModeMainMenu && GameModeMachine.Instance.NextGameMode == null) break;
		}
		Step(30);

		foreach (string line in lines.GetConsumingEnumerable())
		{
			if (Host.QuitRequested) break;
			string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) continue;
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "wait":
					float seconds = float.Parse(arg, CultureInfo.InvariantCulture);
					for (int f = 0; f < Mathf.RoundToInt(seconds * 60) && !Host.QuitRequested; f++) Step(1);
					break;
				case "tap":
					if (!UIManager.Tap(arg)) Console.WriteLine("(no control named " + arg + ")");
					Step(2);
					break;
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
					Step(2);
					break;
				case "axis":
					string[] axis = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Input.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
					Step(2);
					break;
				case "show":
					Show();
					break;
				case "quit":
					Host.QuitRequested = true;
					break;
				default:
					Console.WriteLine("(commands: wait SECONDS, tap NAME, key KEYCODE, axis NAME VALUE, show, quit)");
					break;
			}
			// quit (or the game's own) ends the run now, not at the next line.
			if (Host.QuitRequested) break;
		}
		Host.Quit();
		return 0;
	}

	static void BuildScene()
	{
		new GameObject("UICameraOrtho", typeof(Camera), typeof(UICameraOrtho));
		new GameObject("SoundManager", typeof(SoundManager));
		new GameObject("GameModeMachine", typeof(GameModeMachine));
	}

	// The screen: each open menu, then each label that shows text.
	static void Show()
	{
		foreach (Menu menu in UnityEngine.Object.FindObjectsOfType<Menu>())
			if (menu.Visibility) Console.WriteLine("[" + menu.name + "]");
		foreach (SpriteText label in UnityEngine.Object.FindObjectsOfType<SpriteText>())
			if (!label.IsHidden() && label.renderer.enabled && label.Text != "") Console.WriteLine(label.name + ": " + label.Text);
	}

	static void Step(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Host.Step();
			GameModeBase mode = GameModeMachine.Instance != null ? GameModeMachine.Instance.Mode : null;
			string name = mode == null ? "" : mode.GetType().Name;
			// In a match, frames keep to real time, so two starts on one machine step together.
			if (mode is GameModeMultiplayer) Thread.Sleep(Math.Max(0, 1000 / 60 - (int)frameClock.ElapsedMilliseconds));
			frameClock.Restart();
			if (name != shownMode)
			{
				shownMode = name;
				Console.WriteLine("== mode: " + name);
			}
		}
	}
}
