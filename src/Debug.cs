using System;
using UnityEngine;

/// <summary>
/// The game's Debug: Unity's log calls, plus ToSafeString for log text. Being global, it is the
/// Debug the game's files see next to "using UnityEngine".
/// </summary>
public static class Debug
{
	public static bool isDebugBuild { get { return UnityEngine.Debug.isDebugBuild; } }

	public static void Log(object message) { UnityEngine.Debug.Log(message); }
	public static void LogWarning(object message) { UnityEngine.Debug.LogWarning(message); }
	public static void LogError(object message) { UnityEngine.Debug.LogError(message); }
	public static void LogException(Exception exception) { UnityEngine.Debug.LogException(exception); }
	public static void DrawRay(Vector3 start, Vector3 dir, Color color) { UnityEngine.Debug.DrawRay(start, dir, color); }

	/// <summary>
	/// The values separated by commas, or "null" for no array.
	/// </summary>
	public static string ToSafeString(string[] values)
	{
		return values == null ? "null" : string.Join(", ", values);
	}
}
