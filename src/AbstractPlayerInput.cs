/// <summary>
/// A source of the player's driving input: throttle, brake, steering and pitch.
/// </summary>
public abstract class AbstractPlayerInput
{
	public abstract void GetPlayerInput(out float throttle, out float brake, out float steering, out float pitch);
}
