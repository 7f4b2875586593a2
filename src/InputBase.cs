using UnityEngine;

/// <summary>
/// The input a truck is driven by. This base reads nothing (IsBase); InputiPhone reads the player
/// and InputAI the AI. Blocked holds the truck's throttle, brake and steering at zero while
/// RawThrottle still tells whether the throttle is pressed. The racing line is the lane the truck
/// runs in a drag; TrackPercentage is how far along it the truck is (0 to 1).
/// </summary>
public class InputBase
{
	public enum InputEvent
	{
		Pressed,
		Released
	}

	public bool Blocked;
	public RacingLine racingLine;
	protected CarController car;

	public virtual bool IsBase
	{
		get { return true; }
	}

	public RacingLine RacingLine
	{
		get { return racingLine; }
	}

	public virtual float RawThrottle
	{
		get { return 0f; }
	}

	public virtual float Throttle
	{
		get { return Blocked ? 0f : RawThrottle; }
	}

	public virtual float Brake
	{
		get { return 0f; }
	}

	public virtual float Steering
	{
		get { return 0f; }
	}

	public float TrackPercentage
	{
		get { return racingLine != null && car != null ? racingLine.Percentage(car.transform.position) : 0f; }
	}

	public virtual void Initialise(CarController car)
	{
		this.car = car;
	}

	/// <summary>
	/// Called by the truck each fixed step.
	/// </summary>
	public virtual void ManualFixedUpdate()
	{
	}
}
