/*
 * Lazily loads and caches the asset holding the app ID and project number on the first Config
 * read.
 */
using UnityEngine;

public class OneSignalConfig : NotificationClientConfig {
	public static OneSignalConfig config;
	public static OneSignalConfig Config{
		get{
			if(OneSignalConfig.config == null){
				OneSignalConfig.config = GetConfig<OneSignalConfig>();
			}
			
			return OneSignalConfig.config;
		}
	}
	[SerializeField]
	public string appID, projectNumber;
}
