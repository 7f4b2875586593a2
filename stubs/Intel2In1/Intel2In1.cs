// Stand-in for the Intel 2-in-1 plug-in, which watches a convertible PC switch between laptop and tablet mode.
// The headless start is neither, so Start only reports that.
using UnityEngine;

public class Intel2In1
{
	public static void Start()
	{
		Debug.Log("Intel2In1: not a 2-in-1 device, no mode changes to watch");
	}
}
