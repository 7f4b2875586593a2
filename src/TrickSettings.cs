using UnityEngine;

/// <summary>
/// The trick and damage settings in play. damageMultiplier turns a hit's speed (m/s) into damage.
/// </summary>
public class TrickSettings : MonoBehaviour
{
	static TrickSettings instance;
	public float damageMultiplier = 0.001f;

	/// <summary>
	/// The settings in the scene, if any.
	/// </summary>
	public static TrickSettings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (TrickSettings)Object.FindObjectOfType(typeof(TrickSettings));
			}
			return instance;
		}
	}
}
