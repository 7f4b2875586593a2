using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Measures the frame rate over a short run of frames on first start. PERFORMANCE_CHECKED is saved
/// with the value GameModeMachine looks for, so the check runs once.
/// </summary>
public static class PerformanceChecker
{
	const float duration = 2f;

	public static float AverageFPS { get; private set; }
	public static float MedianFPS { get; private set; }

	public static IEnumerator TestPerformance()
	{
		List<float> samples = new List<float>();
		float elapsed = 0f;
		while (elapsed < duration)
		{
			yield return null;
			if (Time.deltaTime <= 0f)
				continue;
			elapsed += Time.deltaTime;
			samples.Add(1f / Time.deltaTime);
		}
		samples.Sort();
		float sum = 0f;
		foreach (float s in samples)
			sum += s;
		AverageFPS = sum / samples.Count;
		MedianFPS = samples[samples.Count / 2];
		PlayerPrefs.SetFloat("PERFORMANCE_CHECKED", 263.12f);
		PlayerPrefs.Save();
		Debug.Log("Performance checked over " + samples.Count + " frames");
	}
}
