// Stand-in for the EZ GUI plug-in: its animations (AnimatePosition, AnimateRotation, AnimateScale, FadeTextAlpha,
// Crash, PunchScale) and EZAnimator, the hidden object whose Update drives them. An animation waits its delay,
// moves its object from the start to the end value over its duration (as its interpolator says), then calls its
// completion delegate. Time is the frame time, unscaled, as EZ GUI animates menus while the game is paused.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class EZAnimation
{
	public enum ANIM_MODE
	{
		To, FromTo
	}

	public delegate float Interpolator(float time, float start, float delta, float duration);
	public delegate void CompletionDelegate(EZAnimation anim);

	public static float linear(float time, float start, float delta, float duration)
	{
		return delta * time / duration + start;
	}

	internal GameObject subject;
	float duration;
	float delay;
	float elapsed;
	bool started;
	Interpolator interpolator;
	CompletionDelegate startDelegate;
	CompletionDelegate completedDelegate;

	// Reads the start value (for To) when the delay is over.
	protected abstract void Begin();

	// Puts the object at this fraction of the way (0 start, 1 end).
	protected abstract void Apply(float f);

	protected void Run(GameObject sub, bool fromTo, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		subject = sub;
		interpolator = interp ?? linear;
		duration = dur;
		this.delay = delay;
		startDelegate = startDel;
		completedDelegate = del;
		if (fromTo)
		{
			started = true;
			Apply(0f);
		}
		EZAnimator.instance.Add(this);
	}

	void BeginOnce()
	{
		if (!started)
		{
			started = true;
			Begin();
		}
		if (startDelegate != null)
		{
			CompletionDelegate d = startDelegate;
			startDelegate = null;
			d(this);
		}
	}

	/// Advances by dt; true once the end value is reached.
	internal bool Step(float dt)
	{
		elapsed += dt;
		if (elapsed < delay)
			return false;
		BeginOnce();
		float t = Math.Min(elapsed - delay, duration);
		Apply(duration > 0f ? interpolator(t, 0f, 1f, duration) : 1f);
		return elapsed - delay >= duration;
	}

	/// Puts the object at the end value at once; the completion delegate is called if asked.
	internal void End(bool callDelegate)
	{
		if (subject == null)
			return;
		BeginOnce();
		Apply(1f);
		if (callDelegate && completedDelegate != null)
			completedDelegate(this);
	}
}

/// Animates a Vector3 of the object's transform from a start to an end value.
public abstract class EZVectorAnimation : EZAnimation
{
	protected Vector3 from;
	protected Vector3 to;

	protected abstract Vector3 Value { get; set; }

	protected override void Begin()
	{
		from = Value;
	}

	protected override void Apply(float f)
	{
		Value = from + (to - from) * f;
	}

	protected T Setup<T>(GameObject sub, ANIM_MODE mode, Vector3 start, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del) where T : EZAnimation
	{
		from = start;
		to = dest;
		Run(sub, mode == ANIM_MODE.FromTo, interp, dur, delay, startDel, del);
		return (T)(EZAnimation)this;
	}
}

public class AnimatePosition : EZVectorAnimation
{
	protected override Vector3 Value
	{
		get { return subject.transform.localPosition; }
		set { subject.transform.localPosition = value; }
	}

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return new AnimatePosition().Setup<AnimatePosition>(sub, mode, Vector3.zero, dest, interp, dur, delay, startDel, del);
	}

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 start, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return new AnimatePosition().Setup<AnimatePosition>(sub, mode, start, dest, interp, dur, delay, startDel, del);
	}
}

public class AnimateRotation : EZVectorAnimation
{
	protected override Vector3 Value
	{
		get { return subject.transform.localEulerAngles; }
		set { subject.transform.localEulerAngles = value; }
	}

	public static AnimateRotation Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return new AnimateRotation().Setup<AnimateRotation>(sub, mode, Vector3.zero, dest, interp, dur, delay, startDel, del);
	}

	public static AnimateRotation Do(GameObject sub, ANIM_MODE mode, Vector3 start, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return new AnimateRotation().Setup<AnimateRotation>(sub, mode, start, dest, interp, dur, delay, startDel, del);
	}
}

public class AnimateScale : EZVectorAnimation
{
	protected override Vector3 Value
	{
		get { return subject.transform.localScale; }
		set { subject.transform.localScale = value; }
	}

	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return new AnimateScale().Setup<AnimateScale>(sub, mode, Vector3.zero, dest, interp, dur, delay, startDel, del);
	}
}

/// Shakes the object's position around where it was, by up to magnitude, settling back there at the end.
public class Crash : EZVectorAnimation
{
	protected override Vector3 Value
	{
		get { return subject.transform.localPosition; }
		set { subject.transform.localPosition = value; }
	}

	protected override void Apply(float f)
	{
		Value = from + to * (Mathf.Sin(f * 40f) * (1f - f));
	}

	public static Crash Do(GameObject sub, Vector3 magnitude, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return new Crash().Setup<Crash>(sub, ANIM_MODE.To, Vector3.zero, magnitude, linear, dur, delay, startDel, del);
	}
}

/// Swells the object's scale by magnitude and brings it back to where it was.
public class PunchScale : EZVectorAnimation
{
	protected override Vector3 Value
	{
		get { return subject.transform.localScale; }
		set { subject.transform.localScale = value; }
	}

	protected override void Apply(float f)
	{
		Value = from + to * Mathf.Sin(f * Mathf.PI);
	}

	public static PunchScale Do(GameObject sub, Vector3 magnitude, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return new PunchScale().Setup<PunchScale>(sub, ANIM_MODE.To, Vector3.zero, magnitude, linear, dur, delay, startDel, del);
	}
}

/// Fades a text's alpha from the start colour's alpha to the end colour's.
public class FadeTextAlpha : EZAnimation
{
	SpriteText text;
	float from;
	float to;

	protected override void Begin()
	{
		from = text.color.a;
	}

	protected override void Apply(float f)
	{
		Color c = text.color;
		c.a = from + (to - from) * f;
		text.SetColor(c);
	}

	public static FadeTextAlpha Do(SpriteText text, ANIM_MODE mode, Color start, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		FadeTextAlpha anim = new FadeTextAlpha { text = text, from = start.a, to = dest.a };
		anim.Run(text.gameObject, mode == ANIM_MODE.FromTo, interp, dur, delay, startDel, del);
		return anim;
	}
}

public class EZAnimator : MonoBehaviour
{
	static EZAnimator s_instance;
	readonly List<EZAnimation> animations = new List<EZAnimation>();

	public static EZAnimator instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new GameObject("EZAnimator").AddComponent<EZAnimator>();
			return s_instance;
		}
	}

	internal void Add(EZAnimation anim)
	{
		animations.Add(anim);
	}

	void Update()
	{
		float dt = Time.unscaledDeltaTime;
		foreach (EZAnimation anim in animations.ToArray())
		{
			if (!animations.Contains(anim))
				continue;
			if (anim.subject == null)
				animations.Remove(anim);
			else if (anim.Step(dt))
			{
				animations.Remove(anim);
				anim.End(true);
			}
		}
	}

	/// Every animation jumps to its end and calls its completion delegate.
	public void EndAll()
	{
		Finish(a => true, true);
	}

	/// Every animation jumps to its end; no completion delegate is called.
	public void StopAll()
	{
		Finish(a => true, false);
	}

	/// The animations of this object jump to their end; no completion delegate is called.
	public void Stop(GameObject obj)
	{
		Finish(a => a.subject == obj, false);
	}

	void Finish(Predicate<EZAnimation> which, bool callDelegates)
	{
		List<EZAnimation> done = animations.FindAll(which);
		animations.RemoveAll(which);
		foreach (EZAnimation anim in done)
			anim.End(callDelegates);
	}
}
