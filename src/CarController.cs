using UnityEngine;
using GameEntities;

/// <summary>
/// A truck in play, on a child of the truck prefab. Nothing simulates physics, so the truck drives
/// itself each fixed step: the throttle, its horsepower (with its upgrades) and the drivetrain's
/// power multiplier give its speed, and it moves along its input's racing line while that line is
/// being run (a drag), else ahead and turned by the steering (freestyle). Its tricks score as it
/// drives; its damage comes from the hits TrickCollision reports.
/// </summary>
public class CarController : TrickMachineOwner
{
	/// <summary>m/s² at full throttle for 400 hp at a power multiplier of 1.</summary>
	const float Acceleration = 8f;
	const float TopSpeed = 40f;
	const float Braking = 12f;
	const float Coasting = 6f;
	/// <summary>Degrees a second at full lock and a sensitivity of 1.</summary>
	const float TurnRate = 120f;

	public TruckInfo TruckInfo;
	public bool isInit;
	public float respawnTime;
	public TruckBody TruckBody;
	public Rigidbody TruckChassis;
	public Rigidbody TruckFront;
	public Rigidbody TruckBack;
	public Transform purchaseRope;
	public Wheel[] wheels;
	/// <summary>The names of the truck's cameras (made by Settings' CreateCameras), by number.</summary>
	public string[] CameraAngles = { "Chase", "Far", "Side" };
	public lint currentCamera;
	public InputBase inputController = new InputNone();
	public Drivetrain drivetrain = new Drivetrain();
	public TruckUpgrades TruckUpgrades;
	public TrickController TrickController = new TrickController();
	public AIController AIController = new AIController();

	float speed;
	Vector3 heading;
	Vector3 spawnPosition;
	Quaternion spawnRotation;
	bool steeringRead;
	float steeringSensitivity = 0.5f;
	InputMode steeringMode;
	InputMode throttleMode;
	bool vibration;

	public InputBase InputController
	{
		get { return inputController; }
	}

	public DamageController DamageController
	{
		get { return Damage; }
	}

	public Rigidbody Chassis
	{
		get { return TruckChassis; }
	}

	/// <summary>m/s along the way the truck is going.</summary>
	public float Speed
	{
		get { return speed; }
	}

	void Awake()
	{
		TruckUpgrades = new TruckUpgrades(this);
		currentCamera = new lint(0, CameraAngles.Length - 1);
		if (wheels == null)
		{
			wheels = new Wheel[0];
		}
		foreach (Wheel wheel in wheels)
		{
			wheel.car = this;
		}
	}

	/// <summary>
	/// Readies the truck to drive where it stands. power is its drivetrain's power multiplier.
	/// </summary>
	public void Initialise(bool isPlayer, Level level, LevelInfo levelInfo, float power = 1f)
	{
		drivetrain.powerMultiplier = power;
		drivetrain.AllowClutch = false;
		speed = 0f;
		Spawn();
		if (isPlayer)
		{
			GetSteeringValues(false);
		}
		isInit = true;
	}

	public void DeInitialise()
	{
		isInit = false;
		speed = 0f;
		inputController = new InputNone();
		TrickController.IsEnabled = false;
		CancelInvoke("ManualSlowUpdate");
	}

	public void MoveTo(Vector3 position, Quaternion rotation)
	{
		transform.position = position;
		transform.rotation = rotation;
		speed = 0f;
		Spawn();
	}

	void Spawn()
	{
		spawnPosition = transform.position;
		spawnRotation = transform.rotation;
		heading = transform.forward;
	}

	/// <summary>
	/// Puts the truck back at rest on its spawn point; the trick it was on is lost.
	/// </summary>
	public void Respawn()
	{
		CancelInvoke("ManualSlowUpdate");
		transform.position = spawnPosition;
		transform.rotation = spawnRotation;
		heading = transform.forward;
		speed = 0f;
		TrickController.CancelTrick();
		respawnTime = Time.time;
	}

	/// <summary>
	/// The wheels' layer.
	/// </summary>
	public void SetColliderLayers(int layer)
	{
		foreach (Wheel wheel in wheels)
		{
			wheel.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Reads the player's control settings; once only, unless reload.
	/// </summary>
	public void GetSteeringValues(bool reload)
	{
		if (reload || !steeringRead)
		{
			UIControls.Retrieve(ref steeringMode, ref throttleMode, ref steeringSensitivity, ref vibration);
			steeringRead = true;
		}
	}

	/// <summary>
	/// Switches to the camera the player prefers (the saved one, else the first).
	/// </summary>
	public void ChangePreferredCamera()
	{
		SystemProperty preferred;
		if (Database.GetSystemProperty(Database.SystemPropertyEnum.PreferredCamera, out preferred))
		{
			currentCamera.Value = preferred.valInt;
		}
		Generator.Cameras.EnableCamera(CameraAngles[currentCamera.Value]);
	}

	/// <summary>
	/// Photo mode: on to the truck's next camera.
	/// </summary>
	public void NextCameraScreenshot()
	{
		currentCamera.Next();
		Generator.Cameras.EnableCamera(CameraAngles[currentCamera.Value]);
	}

	/// <summary>
	/// Run every 0.25 s in a drag: a truck that has rolled over or fallen off the level is put back.
	/// </summary>
	public void ManualSlowUpdate()
	{
		if (transform.up.y < 0f || transform.position.y < spawnPosition.y - 50f)
		{
			Respawn();
		}
	}

	void FixedUpdate()
	{
		if (!isInit)
		{
			return;
		}
		float step = Time.fixedDeltaTime;
		inputController.ManualFixedUpdate();
		float throttle = inputController.Throttle;
		float steering = inputController.Steering;

		float accelerate = throttle * Acceleration * drivetrain.powerMultiplier * TruckUpgrades.Horsepower / 400f;
		if (drivetrain.AllowClutch && throttle > 0f)
		{
			accelerate *= 1.2f;
			drivetrain.AllowClutch = speed < 10f;
		}
		speed += (throttle > 0f ? accelerate : -Coasting) * step - inputController.Brake * Braking * step;
		speed = Mathf.Clamp(speed, 0f, TopSpeed);

		Vector3 position = transform.position;
		RacingLine line = inputController.RacingLine;
		if (line != null && line.Running)
		{
			Vector3 next = line.Drive(position, speed * step);
			if (next != position)
			{
				heading = (next - position).normalized;
			}
			position = next;
		}
		else
		{
			Quaternion turn = Quaternion.AngleAxis(steering * steeringSensitivity * 2f * TurnRate * step * Mathf.Clamp01(speed), Vector3.up);
			heading = turn * heading;
			transform.rotation = turn * transform.rotation;
			position += heading * speed * step;
		}
		transform.position = position;
		if (TruckChassis != null)
		{
			TruckChassis.velocity = heading * speed;
		}
		TrickController.ManualFixedUpdate(throttle, steering, speed * step);
	}
}
