using UnityEngine;

/// <summary>
/// A game camera registered with Generator.Cameras. On its own it is a fixed camera (the static
/// and pan cameras); the subclasses move it. Effects are the extra behaviours put on the camera's
/// object (image effects and the like); RemoveEffects switches them off and restores the field of
/// view.
/// </summary>
public class CameraBase : MonoBehaviour
{
	public float defaultFov = 60f;

	/// <summary>
	/// The camera and its movement switched together.
	/// </summary>
	public bool Enabled
	{
		get { return enabled; }
		set
		{
			enabled = value;
			if (camera != null)
			{
				camera.enabled = value;
			}
		}
	}

	public void RemoveEffects()
	{
		foreach (MonoBehaviour effect in GetComponents<MonoBehaviour>())
		{
			if (!(effect is CameraBase))
			{
				effect.enabled = false;
			}
		}
		if (camera != null)
		{
			camera.fieldOfView = defaultFov;
		}
	}
}
