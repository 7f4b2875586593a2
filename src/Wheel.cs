using UnityEngine;

/// <summary>
/// A wheel of a truck: it turns with the truck's speed and leaves a skid mark while it spins at a
/// launch (throttle on, under 5 m/s).
/// </summary>
public class Wheel : MonoBehaviour
{
	public float radius = 0.9f;
	internal CarController car;

	void Update()
	{
		if (car == null)
		{
			return;
		}
		transform.Rotate(car.Speed / radius * Mathf.Rad2Deg * Time.deltaTime, 0f, 0f);
		if (car.Speed < 5f && car.inputController.Throttle > 0f)
		{
			Skidmarks.Add(transform.position);
		}
	}
}
