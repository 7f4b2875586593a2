// Stand-in for the Android Goodies plug-in (DeadMosquito.AndroidGoodies): a toast goes to the log.
using UnityEngine;

namespace DeadMosquito.AndroidGoodies
{
	public static class AndroidGoodiesMisc
	{
		public enum ToastLength
		{
			Short, Long
		}

		public static void ShowToast(string text, ToastLength length = ToastLength.Short)
		{
			Debug.Log("Toast (" + length + "): " + text);
		}
	}
}
