using System.Collections;
using UnityEngine;

/// <summary>
/// The drag start tree. Drag runs the sequence pre-stage, stage, three ambers half a second apart
/// and green, reporting each change once for each lane (Left, then Right). The red light marks a
/// jump start; Flash blinks the green light and React shows whether the start earned the boost.
/// </summary>
public class UILights : Menu
{
	public enum Side { Left, Right }

	public enum Lights { None, PreStage, Stage, Amber1, Amber2, Amber3, Go }

	public delegate void LightChangedDelegate(Side side, Lights light);

	public GameObject preStage;
	public GameObject stage;
	public GameObject amber1;
	public GameObject amber2;
	public GameObject amber3;
	public GameObject go;
	public GameObject red;
	public GameObject perfect;

	LightChangedDelegate lightChanged;

	public void AddLightChangedDelegate(LightChangedDelegate del)
	{
		lightChanged += del;
	}

	/// <summary>
	/// Starts the sequence: pre-stage now, stage after half the delay, the ambers after the delay.
	/// </summary>
	public void Drag(float delay)
	{
		Visibility = true;
		StopAllCoroutines();
		red.SetActive(false);
		perfect.SetActive(false);
		StartCoroutine(Sequence(delay));
	}

	IEnumerator Sequence(float delay)
	{
		Change(Lights.PreStage);
		yield return new WaitForSeconds(delay * 0.5f);
		Change(Lights.Stage);
		yield return new WaitForSeconds(delay * 0.5f);
		for (Lights light = Lights.Amber1; light < Lights.Go; light++)
		{
			Change(light);
			yield return new WaitForSeconds(0.5f);
		}
		Change(Lights.Go);
	}

	void Change(Lights light)
	{
		preStage.SetActive(light >= Lights.PreStage);
		stage.SetActive(light >= Lights.Stage);
		amber1.SetActive(light == Lights.Amber1);
		amber2.SetActive(light == Lights.Amber2);
		amber3.SetActive(light == Lights.Amber3);
		go.SetActive(light == Lights.Go);
		if (lightChanged != null)
		{
			lightChanged(Side.Left, light);
			lightChanged(Side.Right, light);
		}
	}

	/// <summary>
	/// Grows the tree in over duration seconds after delay.
	/// </summary>
	public void Show(float duration, float delay)
	{
		Visibility = true;
		transform.localScale = Vector3.zero;
		AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.linear, duration, delay, null, null);
	}

	public void Hide(float delay)
	{
		StartCoroutine(HideAfter(delay));
	}

	IEnumerator HideAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		Visibility = false;
	}

	/// <summary>
	/// Blinks the green light for duration seconds, then leaves it on.
	/// </summary>
	public void Flash(float duration)
	{
		StartCoroutine(Blink(duration));
	}

	IEnumerator Blink(float duration)
	{
		for (float t = 0f; t < duration; t += 0.1f)
		{
			go.SetActive(!go.activeSelf);
			yield return new WaitForSeconds(0.1f);
		}
		go.SetActive(true);
	}

	public void React(bool boost)
	{
		perfect.SetActive(boost);
	}
}
