namespace Notifications
{
	/// <summary>
	/// Push tags for the notification service; the service is not rebuilt, so tags go to the log.
	/// </summary>
	public static class NotificationService
	{
		public static void SetTag(string key, string value)
		{
			Debug.Log("Notifications: tag " + key + " = " + value);
		}
	}
}
