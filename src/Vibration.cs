/// <summary>
/// The player's vibration choice.
/// </summary>
public static class Vibration
{
	public static bool vibration;
}
