using System;
using UnityEngine;

/// <summary>
/// The AI driver of a drag truck. Initialise sets its truck on the competitor's racing line and
/// draws its reaction time (0.2 to 0.4 s, shorter for a harder AI); once started (isInit, at the
/// green light) it gives full throttle after that reaction time.
/// </summary>
public class AIController
{
	public float lastReactionTime;
	public Action onCrashed;
	bool started;
	float startTime;

	public bool isInit
	{
		get { return started; }
		set
		{
			started = value;
			startTime = Time.time;
		}
	}

	public void Initialise(CarController car, RacingLine line, float difficulty)
	{
		car.inputController.Initialise(car);
		car.inputController.racingLine = line;
		lastReactionTime = UnityEngine.Random.Range(0.2f, 0.4f) / Mathf.Max(difficulty, 0.5f);
		started = false;
	}

	public float Throttle
	{
		get { return started && Time.time - startTime >= lastReactionTime ? 1f : 0f; }
	}
}
