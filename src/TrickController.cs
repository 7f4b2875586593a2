using UnityEngine;

/// <summary>
/// The tricks of a truck's run. While enabled, a trick runs as long as the truck is driven under
/// throttle, scoring the metres covered, more when turning; letting off the throttle sticks it:
/// its points go to Total and StuckTricks counts it. Enable starts a new run. On Disable a trick
/// still running is stuck when OverTimeAllowed, else dropped.
/// </summary>
public class TrickController : TrickMachine
{
	const float PointsPerMetre = 10f;
	const float TurningPointsPerMetre = 40f;

	public bool IsEnabled;
	public bool OverTimeAllowed = true;
	public int Total;
	public int StuckTricks;
	public float Current;

	public void Enable()
	{
		Total = 0;
		StuckTricks = 0;
		Current = 0f;
		IsEnabled = true;
	}

	public void Disable()
	{
		if (OverTimeAllowed)
		{
			StickTrick();
		}
		else
		{
			CancelTrick();
		}
		IsEnabled = false;
	}

	public void CancelTrick()
	{
		Current = 0f;
	}

	public void StickTrick()
	{
		if (Current >= 1f)
		{
			Total += (int)Current;
			StuckTricks++;
		}
		Current = 0f;
	}

	/// <summary>
	/// One step of the run: the throttle and steering used and the metres covered.
	/// </summary>
	public void ManualFixedUpdate(float throttle, float steering, float metres)
	{
		if (!IsEnabled)
		{
			return;
		}
		if (throttle > 0f && metres > 0f)
		{
			Current += metres * (PointsPerMetre + TurningPointsPerMetre * Mathf.Abs(steering));
		}
		else if (Current > 0f)
		{
			StickTrick();
		}
		RunState();
	}
}
