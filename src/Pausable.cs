using UnityEngine;

/// <summary>
/// A component told about the game's pause. By default it holds the sound playing on its object
/// and starts it again on unpause; subclasses add their own.
/// </summary>
public class Pausable : MonoBehaviour
{
	bool heldSound;

	public virtual void OnPause()
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source != null && source.isPlaying)
		{
			source.Pause();
			heldSound = true;
		}
	}

	public virtual void OnUnpause()
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source != null && heldSound)
			source.Play();
		heldSound = false;
	}
}
