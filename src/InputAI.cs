/// <summary>
/// The AI's input: full throttle once its AIController has been started and its reaction time
/// has passed.
/// </summary>
public class InputAI : InputBase
{
	public override bool IsBase
	{
		get { return false; }
	}

	public override float RawThrottle
	{
		get { return car != null ? car.AIController.Throttle : 0f; }
	}
}
