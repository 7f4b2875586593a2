/*
 * Holds one debug key, its value and an interval, set by the constructor.
 */
using UnityEngine;

public class DebugLog  
{
	public string debugKey;
	public string debugValue;
	public float debugInterval;
	public  DebugLog(string key, string val, float interval)
	{
		this.debugKey = key;
		debugValue = val;
		debugInterval = interval;
	}
}
