/// <summary>
/// A stopwatch for timing code: Start, then Stop logs the milliseconds in between.
/// </summary>
public static class SmartWatch
{
	static System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

	public static void Start()
	{
		watch.Reset();
		watch.Start();
	}

	public static void Stop()
	{
		watch.Stop();
		Debug.Log("SmartWatch: " + watch.ElapsedMilliseconds + " ms");
	}
}
