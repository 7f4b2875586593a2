using System;

/// <summary>
/// An int kept between min and max (both included). Setting Value clamps it into the range;
/// Next and Previous step by one and wrap round at the ends.
/// </summary>
public class lint
{
	int min, max, value;

	public lint(int min, int max)
	{
		this.min = min;
		this.max = max;
		value = min;
	}

	public int Value
	{
		get { return value; }
		set { this.value = Math.Min(Math.Max(value, min), max); }
	}

	/// <summary>The value Next would give, Value left as it is.</summary>
	public int PeekNext { get { return value < max ? value + 1 : min; } }

	/// <summary>The value Previous would give, Value left as it is.</summary>
	public int PeekPrevious { get { return value > min ? value - 1 : max; } }

	public void Next()
	{
		value = PeekNext;
	}

	public void Previous()
	{
		value = PeekPrevious;
	}
}
