// Stand-in for the Bugsnag error-reporting plug-in: tab entries go to the log.
using UnityEngine;

public static class Bugsnag
{
	// Bugsnag names the user by the device; here the machine stands for the device.
	public static string UserID = System.Environment.MachineName;

	public static void AddToTab(string tabName, string attributeName, string attributeValue)
	{
		Debug.Log("Bugsnag [" + tabName + "] " + attributeName + " = " + attributeValue);
	}
}
