using UnityEngine;

/// <summary>
/// The player's input: the keys and axes (up/W or a positive Vertical axis is throttle, down/S
/// brake, left/right or the Horizontal axis steering), the tilt of the device in Accelerometer
/// steering, and touches held on the drive buttons, the throttle on the right half of the screen
/// and the brake on the left (Tap throttle). Input reaches the truck only while AllowInput is set
/// and it is not Blocked. ThrottleUsed counts the seconds the throttle has been held since this
/// input was made, so a throttle held before the green light shows.
/// </summary>
public class InputiPhone : InputBase
{
	public bool AllowInput;
	public float ThrottleUsed;
	InputMode steeringMode;
	InputMode throttleMode;

	public InputiPhone(InputMode steering, InputMode throttle)
	{
		SetSteeringMode(steering, throttle);
	}

	public override bool IsBase
	{
		get { return false; }
	}

	public void SetSteeringMode(InputMode steering, InputMode throttle)
	{
		steeringMode = steering;
		throttleMode = throttle;
	}

	/// <summary>
	/// The truck, its chassis and the racing line of its lane.
	/// </summary>
	public void Initialise(CarController car, Transform chassis, RacingLine line)
	{
		Initialise(car);
		racingLine = line;
	}

	bool Driving
	{
		get { return AllowInput && !Blocked; }
	}

	public override float RawThrottle
	{
		get
		{
			if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W) || Touched(true))
			{
				return 1f;
			}
			return Mathf.Clamp01(Input.GetAxis("Vertical"));
		}
	}

	public override float Throttle
	{
		get { return Driving ? RawThrottle : 0f; }
	}

	public override float Brake
	{
		get
		{
			if (!Driving)
			{
				return 0f;
			}
			if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S) || Touched(false))
			{
				return 1f;
			}
			return Mathf.Clamp01(-Input.GetAxis("Vertical"));
		}
	}

	public override float Steering
	{
		get
		{
			if (!Driving)
			{
				return 0f;
			}
			if (steeringMode == InputMode.Accelerometer)
			{
				return Mathf.Clamp(Input.acceleration.x * 2f, -1f, 1f);
			}
			if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
			{
				return -1f;
			}
			if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
			{
				return 1f;
			}
			return Mathf.Clamp(Input.GetAxis("Horizontal"), -1f, 1f);
		}
	}

	/// <summary>
	/// A touch held on the throttle (right) or brake (left) half of the screen, in Tap throttle.
	/// </summary>
	bool Touched(bool throttle)
	{
		if (throttleMode != InputMode.Tap)
		{
			return false;
		}
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled && (touch.position.x > Screen.width * 0.5f) == throttle)
			{
				return true;
			}
		}
		return false;
	}

	public override void ManualFixedUpdate()
	{
		if (RawThrottle > 0f)
		{
			ThrottleUsed += Time.fixedDeltaTime;
		}
	}
}
