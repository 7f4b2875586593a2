/*
 * Loads the config asset named after its type from Resources, or creates an empty in-memory one
 * when none exists.
 */
using UnityEngine;

//base class
public abstract class NotificationClientConfig : ScriptableObject{
	protected static T GetConfig<T>() where T : NotificationClientConfig{
		// The full type name, including any namespace, is used as the resource path.
		string configName = typeof(T).ToString();
		
		T config = Resources.Load(configName) as T;
		if(config == null) {
			Debug.Log("No config asset located, creating a new one");
			config = ScriptableObject.CreateInstance<T>();
		}
		
		return config;
	}
}
