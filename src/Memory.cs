using System;
using UnityEngine;

/// <summary>
/// Lets go of assets nothing uses any more and collects the garbage, between modes and after
/// heavy screens.
/// </summary>
public static class Memory
{
	public static void Free()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
}
