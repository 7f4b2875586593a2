/// <summary>
/// Leaderboard and achievement ids. The code names a score or achievement by a key ("OWN5",
/// "DRAG_3", "TOTAL_FREESTYLE"); the native platforms register it under the key in lower case.
/// </summary>
public static class Scoring
{
	public static string GetKey(string key)
	{
		return key.ToLowerInvariant();
	}
}
