using UnityEngine;
using System.Collections.Generic;

namespace Generator
{
	/// <summary>
	/// The levels in play. A level is built from "Assets/Levels/" + its prefab at once: the callback
	/// runs before Create returns.
	/// </summary>
	public static class Levels
	{
		static List<LevelContainer> levels = new List<LevelContainer>();

		public static Level Create(string prefab, string type, Vector3 position, Quaternion rotation, CallBackLevelCreated callback = null, int id = 0)
		{
			LevelContainer ctr = new LevelContainer(type, position, rotation, callback, prefab, id);
			GameObject o = (GameObject)Object.Instantiate(Resources.Load("Assets/Levels/" + prefab));
			o.name = prefab;
			o.transform.position = position;
			o.transform.rotation = rotation;

			ctr.level = o.GetComponentInChildren<Level>();
			ctr.creationTime = Time.time;
			levels.Add(ctr);

			if (callback != null)
				callback(ctr.level, id);

			return ctr.level;
		}

		public static void ClearAll()
		{
			foreach (LevelContainer ctr in levels)
			{
				if (ctr.level != null)
					Object.Destroy(ctr.level.transform.root.gameObject);
			}
			levels.Clear();
		}
	}
}
