using UnityEngine;

/// <summary>
/// The engine sound of a truck: its pitch follows the truck's speed. SetVolume sets the volume of
/// every engine.
/// </summary>
public class TruckEngine : MonoBehaviour
{
	static float volume = 1f;
	CarController car;
	AudioSource source;

	void Awake()
	{
		car = GetComponent<CarController>();
		source = GetComponent<AudioSource>();
	}

	void Update()
	{
		if (source != null && car != null)
		{
			source.volume = volume;
			source.pitch = 0.5f + car.Speed / 40f;
		}
	}

	public static void SetVolume(float value)
	{
		volume = value;
	}
}
