/*
 * Shows an integer on a SpriteText and counts it up or down to a target over several frames.
 * Setting Number starts an animated move from the shown value, while SetNumber jumps there at
 * once. When the shown value first reaches the target, numberFinished is raised; the raised flag
 * is never cleared, so it fires only that once.
 */
using UnityEngine;

public class UINumber : MonoBehaviour
{
	private int target;

	private int numberAnimated = 1;

	private bool changed;

	private int lastUpdate;

	private bool raised;

	public UINumber.UINumberFinished numberFinished;

	private SpriteText number;

	private float animateSpeed;

	private Vector3 originalPosition;

	public int Number
	{
		get
		{
			return this.target;
		}
		set
		{
			this.target = value;
			this.changed = false;
		}
	}

	public UINumber()
	{
	}

	private void Awake()
	{
		this.number = base.GetComponent<SpriteText>();
		this.originalPosition = base.transform.position;
	}

	public void Error()
	{
		base.transform.position = this.originalPosition;
		Crash.Do(base.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.5f, 0f, null, null);
	}

	public void SetNumber(int number)
	{
		this.numberAnimated = number;
		this.target = number;
		this.changed = false;
	}

	private void Update()
	{
		if (this.numberAnimated != this.lastUpdate)
		{
			this.number.Text = Mathf.RoundToInt(this.numberAnimated).ToString();
			this.lastUpdate = this.numberAnimated;
		}
		if (this.numberAnimated != this.target)
		{
			if (!this.changed)
			{
				this.changed = true;
				// Speed is five times the gap per second, so a move from 0 to 100 runs at 500 per
				// second and takes about a fifth of a second, whatever the size of the gap.
				this.animateSpeed = Mathf.Abs(this.target - this.numberAnimated) * 5;
			}
			// The step is rounded up to a whole unit, so a step smaller than 1 per frame still makes
			// progress through the int cast.
			this.numberAnimated = (int)Mathf.MoveTowards(this.numberAnimated, this.target, Mathf.CeilToInt(Time.deltaTime * this.animateSpeed));
			return;
		}
		if (this.numberFinished != null && !this.raised)
		{
			this.raised = true;
			this.numberFinished();
		}
		this.changed = false;
	}

	public delegate void UINumberFinished();
}
