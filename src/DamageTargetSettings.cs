using UnityEngine;

/// <summary>
/// Damage settings put on objects during a run; DestroyAll removes every one when the run ends.
/// </summary>
public class DamageTargetSettings : MonoBehaviour
{
	public static void DestroyAll()
	{
		foreach (DamageTargetSettings settings in (DamageTargetSettings[])Object.FindObjectsOfType(typeof(DamageTargetSettings)))
		{
			Destroy(settings);
		}
	}
}
