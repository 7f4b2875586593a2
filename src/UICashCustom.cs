/*
 * Animated cash label. Setting Cash, or calling SetCash, gives a new target, and Update counts the
 * shown amount from its current value to that target with Mathf.Lerp. Update rewrites the dollar
 * text only when the shown value has changed. Finish jumps straight to the target, and reaching
 * the target runs cashFinished and then clears it.
 */
using UnityEngine;
public class UICashCustom : MonoBehaviour
{
	public delegate void UICashFinished();

	int target; //target cash (animated to)
	int cashAnimated; //temporary cash
	bool changed;
	int lastUpdate = 0;

	public int multiplier = 1;

	public UICashFinished cashFinished;
	private SpriteText cash;
	private float animateSpeed;
	private Vector3 originalPosition;

	int initialAmount = 0;
	float lerp = 0f;

	bool raised = false;
	void Awake()
	{
		cash = GetComponent<SpriteText>();
		originalPosition = transform.position;
		
		cash.Text = string.Format("{0:$#,##0}", 0);		
	}
	
	public int Cash
	{
		set
		{
			target = value;
			// Clearing changed makes the next Update restart the count from the amount shown now.
			changed = false;
		}
		get
		{
			return target;
		}
	}	
	public void SetCash(int cash)
	{
		this.Cash = cash;
	}
	public void SetCash(int cash, int multi)
	{
		this.Cash = cash;
		this.multiplier = multi;
	}
	
	public void Finish()
	{
		if (cashAnimated != target)
		{
			cashAnimated = target;
			Update();
		}
	}
	
	public void Error()
	{
		transform.position = originalPosition;
		Crash.Do(this.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.5f, 0f, null, null);
	}

	void Update ()
	{
		if (cashAnimated != lastUpdate)
		{
			// A multiplier above 1 adds a prefix; for example, 3 and 1500 show as "3x $1,500".
			if (multiplier > 1)
				cash.Text = multiplier + "x " + string.Format("{0:$#,##0}", cashAnimated);
			else
				cash.Text = string.Format("{0:$#,##0}", cashAnimated);
			lastUpdate = cashAnimated;
		}

		if (cashAnimated != target)
		{
			if (!changed)
			{
				initialAmount = cashAnimated;	
				lerp = 0f;
				changed = true;
			}

			// lerp starts again from 0 for each new target, so every amount counts over about a
			// second.
			cashAnimated = (int)Mathf.Lerp(initialAmount, target, lerp);
			this.lerp += Time.deltaTime;
		}
		else
		{
			if (cashFinished != null && !raised)
			{
				// raised is never reset, so cashFinished fires only on the first arrival in this
				// component's life.
				raised = true;
				cashFinished();
				cashFinished = null;
			}
			changed = false;
		}
	}
}
