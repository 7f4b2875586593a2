using System.Collections;
using UnityEngine;

/// <summary>
/// The start lights of freestyle, practice and multiplayer: once shown they count down red, amber,
/// go, a second apart, and report each change.
/// </summary>
public class UILightSimple : Menu
{
	public enum Lights { None, Red, Amber, Go }

	public delegate void LightChangedDelegate(Lights light);

	public GameObject red;
	public GameObject amber;
	public GameObject go;

	LightChangedDelegate lightChanged;

	public void AddLightChangedDelegate(LightChangedDelegate del)
	{
		lightChanged += del;
	}

	public void Set(Lights light)
	{
		red.SetActive(light == Lights.Red);
		amber.SetActive(light == Lights.Amber);
		go.SetActive(light == Lights.Go);
		if (lightChanged != null)
		{
			lightChanged(light);
		}
	}

	/// <summary>
	/// Grows the lights in over duration seconds after delay, then counts down to Go.
	/// </summary>
	public void Show(float duration, float delay)
	{
		Visibility = true;
		StopAllCoroutines();
		transform.localScale = Vector3.zero;
		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.linear, duration, delay, null, null);
		StartCoroutine(Countdown(duration + delay));
	}

	IEnumerator Countdown(float wait)
	{
		yield return new WaitForSeconds(wait);
		for (Lights light = Lights.Red; light < Lights.Go; light++)
		{
			Set(light);
			yield return new WaitForSeconds(1f);
		}
		Set(Lights.Go);
	}

	/// <summary>
	/// Shrinks the lights away over duration seconds after delay.
	/// </summary>
	public void Hide(float duration, float delay)
	{
		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.linear, duration, delay, null, (EZAnimation anim) => Visibility = false);
	}
}
