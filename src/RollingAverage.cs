/// <summary>
/// Mean of the last size values added.
/// </summary>
public class RollingAverage
{
	float[] values;
	int count;
	int next;
	float sum;

	public RollingAverage(int size)
	{
		values = new float[size];
	}

	public void AddValue(float value)
	{
		if (count == values.Length)
			sum -= values[next];
		else
			count++;
		values[next] = value;
		sum += value;
		next = (next + 1) % values.Length;
	}
}
