using UnityEngine;

/// <summary>
/// Tells whether the game runs as a Windows 10 store app, where the screen always keeps its full
/// resolution.
/// </summary>
public static class Win10Helper
{
	public static bool IsWindows10
	{
		get
		{
			return Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM;
		}
	}
}
