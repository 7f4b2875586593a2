using UnityEngine;

/// <summary>
/// The damage a truck has taken. Total runs from 0 (as new) towards 1 (a wreck); each hit a
/// TrickCollision reports through Set adds to it. Every maxWheelDamage thousandths of it costs a
/// wheel (four at most).
/// </summary>
public class DamageController
{
	public float Total;
	public int maxWheelDamage = 250;

	public int destroyedWheels
	{
		get { return Mathf.Min(4, (int)(Total * 1000f) / maxWheelDamage); }
	}

	public void Set(float damage, TrickCollision source)
	{
		Total += damage;
	}

	/// <summary>
	/// Repairs percent of the damage.
	/// </summary>
	public void RemoveDamage(float percent)
	{
		Total -= Total * Mathf.Clamp01(percent / 100f);
	}
}
