using System;
using UnityEngine;

/// <summary>
/// The driving HUD: pause, respawn and photo buttons, the steering and throttle controls of the
/// chosen control type, and in a drag race an arrow pointing at the next checkpoint.
/// </summary>
public class UIButtonDrive : Menu
{
	public static UIButtonDrive Instance;

	public UIButton ButtonPause;
	public UIButton ButtonRespawn;
	public UIButton ButtonScreenshot;

	public GameObject steerTap;
	public GameObject steerJoystick;
	public GameObject throttleTap;
	public GameObject throttleJoystick;
	public GameObject arrow;

	static InputMode steering = InputMode.Tap;
	static InputMode throttle = InputMode.Tap;

	bool drag;
	Transform arrowCamera;
	Vector3 arrowTarget;

	public override void Awake()
	{
		base.Awake();
		Instance = this;
		float sensitivity = 0f;
		bool vibration = false;
		UIControls.Retrieve(ref steering, ref throttle, ref sensitivity, ref vibration);
		ButtonRespawn.SetInputDelegate(Respawn);
		ButtonScreenshot.gameObject.SetActive(false);
		arrow.SetActive(false);
		ShowControls();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// A drag race is throttle only: no steering and no respawn.
	/// </summary>
	public void Mode(Type mode)
	{
		drag = mode == typeof(GameModeDrag);
		ButtonRespawn.gameObject.SetActive(!drag);
		ShowControls();
	}

	public static void SetControls(InputMode steer, InputMode throttleMode)
	{
		steering = steer;
		throttle = throttleMode;
		if (Instance != null)
		{
			Instance.ShowControls();
		}
	}

	void ShowControls()
	{
		steerTap.SetActive(!drag && steering == InputMode.Tap);
		steerJoystick.SetActive(!drag && steering == InputMode.Joystick);
		throttleTap.SetActive(throttle != InputMode.Joystick);
		throttleJoystick.SetActive(throttle == InputMode.Joystick);
	}

	public void SetScreenshot(EZInputDelegate screenshot)
	{
		ButtonScreenshot.SetInputDelegate(screenshot);
		ButtonScreenshot.gameObject.SetActive(true);
	}

	void Respawn(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && Generator.Trucks.PlayerTruck != null)
		{
			Generator.Trucks.PlayerTruck.Respawn();
		}
	}

	public void InitialiseArrow(Transform camera, Vector3 target)
	{
		arrowCamera = camera;
		arrowTarget = target;
		arrow.SetActive(true);
	}

	public void ArrowPosition(Vector3 target)
	{
		arrowTarget = target;
	}

	public void DeinitialiseArrow()
	{
		arrowCamera = null;
		arrow.SetActive(false);
	}

	/// <summary>
	/// Turns the arrow in the screen's plane toward the target as the camera sees it.
	/// </summary>
	public override void Update()
	{
		base.Update();
		if (arrowCamera != null)
		{
			Vector3 direction = arrowCamera.InverseTransformDirection(arrowTarget - arrowCamera.position);
			arrow.transform.localRotation = Quaternion.Euler(0f, 0f, -Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg);
		}
	}
}
