/*
 * Counts down from a target number of seconds, measured from Time.time at StartTimer, into the
 * SpriteText on the same object. Its owner must call ManualUpdate each frame. ManualUpdate
 * rewrites the text only when the whole-second part changes, and once time runs out it marks the
 * timer stopped and raises Stopped. Add and Subtract move the target and punch-scale the text. The
 * static instance is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;

public class UITimerCountDown : UITimer
{
	public Material blue;
	public Material white;
	
	private SpriteText timerText;
	
	protected static UITimerCountDown instance;
	
	private UITimerEventDelegate timerEvent;
	private float startedTime;
	private float currentTime;
	private int previousTime;
	private int targetTime;
	/// <summary>
	/// Set only by RaiseEvent: true after Stopped, false after any other event.
	/// </summary>
	private bool stopped = true;
	
	private TimerFormat format;
	
	public static UITimerCountDown Instance
	{
		get
		{
			return instance;
		}
		set
		{
			instance = value;
		}
	}
	
	public int TargetTime
	{
		get
		{
			return targetTime;
		}
	}
	
	public int ElapsedTime
	{
		get
		{
			return Mathf.RoundToInt(Time.time - startedTime);
		}
	}

	public UITimerEventEnum State { get; set; }

	public override void OnDestroy()
	{
		base.OnDestroy();
		instance = null;
	}
	
	public SpriteText TimerText
	{
		get
		{
			return timerText;
		}
		set
		{
			timerText = value;
		}
	}
	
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
		Instance = this;
		Visibility = true;
	}
	
	public override void StartTimer(int seconds)
	{
		// Started fires before startedTime and targetTime are updated, so listeners still see the
		// previous run's values.
		RaiseEvent(UITimerEventEnum.Started);
		startedTime = Time.time;
		targetTime = seconds;

		State = UITimerEventEnum.Started;
	}
	
	public override void StopTimer()
	{
		State = UITimerEventEnum.Stopped;
		RaiseEvent(UITimerEventEnum.Stopped);
	}
	
	public void Add(int amount)
	{
		targetTime += amount;
		
		EZAnimator.instance.Stop(timerText.gameObject);
		
		PunchScale.Do(timerText.gameObject, Vector3.one, 1.5f, 0f);
	}
	
	public void Subtract(int amount)
	{
		targetTime -= amount;
		
		EZAnimator.instance.Stop(timerText.gameObject);
		
		PunchScale.Do(timerText.gameObject, Vector3.one, 1.5f, 0f);
	}
	
	public void Subtract(int amount, int min)
	{
		targetTime -= amount;
		
		// Keeps at least min seconds left and caps the target at 1000. For example, 30 s in with a
		// target of 60, Subtract(40, 10) gives 20, which is raised to 40, leaving 10 seconds.
		targetTime = Mathf.Clamp(targetTime, (int)(Time.time - startedTime) + min, 1000);
		
		EZAnimator.instance.Stop(timerText.gameObject);
		
		PunchScale.Do(timerText.gameObject, Vector3.one, 1.5f, 0f);
	}
	
	public void SetBlue()
	{
		timerText.renderer.material = blue;
	}
	
	public void SetWhite()
	{
		timerText.renderer.material = white;
	}
	
	public override void ManualUpdate()
	{
		if(!stopped)
		{
			// Remaining seconds. For example, a target of 60 with 12.3 s elapsed gives 47.7, which
			// is truncated to 47 for the change check.
			currentTime = targetTime - (Time.time - startedTime);
			
			if((int)currentTime != previousTime)
			{
				if(currentTime <= 0)
				{
					State = UITimerEventEnum.Stopped;

					RaiseEvent(UITimerEventEnum.Stopped);
					
					if(timerText.Text != "00:00")
						timerText.Text = TimeHelperS.MMSS(0);
				}
				else
				{
					timerText.Text = TimeHelperS.MMSS(currentTime);
				}
			}
			
			previousTime = (int)currentTime;
		}
	}
	
	private void RaiseEvent(UITimerEventEnum evt)
	{
		if(evt == UITimerEventEnum.Stopped)
		{
			stopped = true;
		}
		else
		{
			stopped = false;
		}
		
		if(timerEvent != null)
		{
			timerEvent(evt);
		}
	}
	
	public override void AddDelegate(UITimerEventDelegate timerEventDelegate)
	{
		timerEvent += timerEventDelegate;
	}
}
