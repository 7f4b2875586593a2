using UnityEngine;

/// <summary>
/// The player's vibration choice; Vibrate shakes the handset only while it is on.
/// </summary>
public static class Vibration
{
	public static bool vibration;

	public static void Vibrate()
	{
		if (vibration)
			Handheld.Vibrate();
	}
}
