/*
 * Init logs one session line per run of the program; the static flag is never cleared, so later
 * calls do nothing. Each report method logs one line naming the level and truck by OID, for a drag
 * or a freestyle result.
 */
using GameEntities;

/// <summary>
/// Play reports. The analytics service is not rebuilt, so the reports go to the log.
/// </summary>
public static class Analytics
{
	static bool started;

	public static void Init()
	{
		if (started)
			return;
		started = true;
		Debug.Log("Analytics: session started");
	}

	public static void ReportDrag(float last, float best, float worst, float average, string round, int position, TruckInfo truck, LevelInfo level)
	{
		// Times print to three decimals, so 12.3456 logs as 12.346.
		Debug.Log(string.Format("Analytics: drag level={0} truck={1} round={2} position={3} last={4:0.000} best={5:0.000} worst={6:0.000} average={7:0.000}",
			level.OID, truck.OID, round, position, last, best, worst, average));
	}

	public static void ReportFreestyle(int points, int position, int seconds, TruckInfo truck, LevelInfo level)
	{
		Debug.Log(string.Format("Analytics: freestyle level={0} truck={1} position={2} points={3} seconds={4}",
			level.OID, truck.OID, position, points, seconds));
	}
}
