using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The crowd in a level: a looping murmur that Applause lifts to a cheer for a while before it
/// settles back.
/// </summary>
public class Crowd : MonoBehaviour
{
	public enum CrowdExcitement { Low, Medium, High }

	static List<Crowd> crowds = new List<Crowd>();

	public AudioSource source;
	public float[] volumes = new float[] { 0.2f, 0.5f, 1f };

	CrowdExcitement excitement = CrowdExcitement.Low;
	float loudness = 1f;
	float until;

	/// <summary>
	/// Every crowd cheers at the given excitement for duration seconds, at volume times that
	/// excitement's level.
	/// </summary>
	public static void Applause(CrowdExcitement excitement, float duration, float volume)
	{
		foreach (Crowd crowd in crowds)
		{
			crowd.excitement = excitement;
			crowd.loudness = volume;
			crowd.until = Time.time + duration;
			if (crowd.source != null && !crowd.source.isPlaying)
			{
				crowd.source.Play();
			}
		}
	}

	void OnEnable()
	{
		crowds.Add(this);
	}

	void OnDisable()
	{
		crowds.Remove(this);
	}

	void Update()
	{
		if (excitement != CrowdExcitement.Low && Time.time >= until)
		{
			excitement = CrowdExcitement.Low;
			loudness = 1f;
		}
		if (source != null)
		{
			source.volume = Mathf.MoveTowards(source.volume, volumes[(int)excitement] * loudness, Time.deltaTime);
		}
	}
}
