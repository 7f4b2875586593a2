/*
 * Checks whether the app runs outside Android, logging a warning in that case and returning true.
 */
using UnityEngine;

namespace AndroidGoodiesExamples {
	public static class AndroidGoodiesExampleUtils {
		public static bool IfNotAndroid() {
			var notAndroid = Application.platform != RuntimePlatform.Android;
			if (notAndroid) {
				Debug.LogWarning("You must run the demo on Android device or emulator to work");
			}

			return notAndroid;
		}
	}
}
