/*
 * Counts up from StartTimer, showing elapsed time through TimeHelperS.SSmm each time its owner
 * calls ManualUpdate. It stops itself once elapsed time reaches the target seconds. Updates are
 * skipped while stopped or while UIPause reports a pause.
 */
using UnityEngine;

public class UITimerCountUp : UITimer
{
	private SpriteText timerText;
	
	private UITimerEventDelegate timerEvent;
	private float startedTime;
	private float currentTime;
	private int targetTime;
	private bool stopped = true;
	
	private TimerFormat format;
	
	public TimerFormat Format
	{
		get
		{
			return format;
		}
		
		set
		{
			format = value;
		}
	}
	
	public float CurrentTime
	{
		get
		{
			return currentTime;
		}
	}
	
	public bool Stopped
	{
		get
		{
			return stopped;
		}
	}
	
	public void RemoveDelegate()
	{
		timerEvent = null;
	}
	
	public override void Awake()
	{
		timerText = GetComponent<SpriteText>();
	}
	
	public override void StartTimer(int seconds)
	{
		RaiseEvent(UITimerEventEnum.Started);
		startedTime = Time.time;
		// Set directly here because this class's RaiseEvent does not change the flag.
		stopped = false;
		targetTime = seconds;
	}
	
	public override void StopTimer()
	{
		stopped = true;
		RaiseEvent(UITimerEventEnum.Stopped);
	}
	
	public override void ManualUpdate()
	{
		if(!stopped && !UIPause.IsPaused)
		{
			currentTime = Time.time - startedTime;
			
			// With a target of 90, the first update at or past 90 s calls StopTimer and leaves the
			// last text written.
			if(currentTime >= targetTime)
			{
				StopTimer();
			}
			else
			{
				timerText.Text = TimeHelperS.SSmm(Time.time - startedTime);
			}
		}
	}
	
	private void RaiseEvent(UITimerEventEnum evt)
	{
		if(timerEvent != null)
		{
		}
	}
	
	public override void AddDelegate(UITimerEventDelegate timerEventDelegate)
	{
		timerEvent += timerEventDelegate;
	}
}
