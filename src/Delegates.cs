using UnityEngine;

public delegate void GameModeLoaded(int skipFrames);

public delegate void GameModeProgress(float progress);

public delegate void CallBackTruckCreated(CarController truck, int id);

public delegate void CallBackLevelCreated(Level level, int id);

public delegate void CallBackObjectCreated(GameObject obj, int id);

public delegate void OnDone();

public delegate void PauseMenuDelegate(PauseMenuAction action);

public enum PauseMenuAction
{
	Restart,
	EndRun
}

public delegate void UITimerEventDelegate(UITimerEventEnum evt);

/// <summary>
/// None comes first so that a timer that never ran does not read as Stopped.
/// </summary>
public enum UITimerEventEnum
{
	None,
	Started,
	Stopped
}

public enum TimerFormat
{
}

/// <summary>
/// Stored as an int in the saved settings, so the order is fixed.
/// </summary>
public enum InputMode
{
	Tap,
	Joystick,
	Accelerometer
}

public enum SoundGroup
{
	MainMenu,
	Game
}
