using System.Collections.Generic;

namespace Generator
{
	/// <summary>
	/// Timers advanced once a frame by the mode machine, until the mode clears them.
	/// </summary>
	public static class Timers
	{
		static List<UITimer> timers = new List<UITimer>();

		public static void ManualUpdate()
		{
			timers.RemoveAll(t => t == null);
			foreach (UITimer timer in timers.ToArray())
				timer.ManualUpdate();
		}

		public static void ClearAll()
		{
			timers.Clear();
		}
	}
}
