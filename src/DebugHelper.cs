/// <summary>
/// The store's log lines, marked so they can be picked out of the log.
/// </summary>
public static class DebugHelper
{
	public static void StoreLog(string message)
	{
		Debug.Log("[Store] " + message);
	}
}
