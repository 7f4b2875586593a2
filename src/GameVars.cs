using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Values the game's server hands out (advert spacing, photo reward, rate address, news), read as
/// key=value lines from the address in GAME_VARS_URL, by default the file under
/// stubs/GameServer/ that stands in for the server. News keys are read under "news."; the news
/// images may be named relative to the address.
/// </summary>
public class GameVars : MonoBehaviour
{
	public event Action onNewsLoaded;
	public event Action onNewsFailed;

	static GameVars instance;
	static Dictionary<string, string> values = new Dictionary<string, string>();
	bool retrieving;

	public static GameVars Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("GameVars");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<GameVars>();
			}
			return instance;
		}
	}

	public static bool Success { get; private set; }

	public static float AdvertDelay
	{
		get { return float.Parse(Value("advert_delay", "180"), CultureInfo.InvariantCulture); }
	}

	public static int PhotoReward
	{
		get { return int.Parse(Value("photo_reward", "0"), CultureInfo.InvariantCulture); }
	}

	public static string RateURLAndroid
	{
		get { return Value("rate_url_android", string.Empty); }
	}

	public static string NewsValue(string key)
	{
		return Value("news." + key, string.Empty);
	}

	static string Value(string key, string fallback)
	{
		string v;
		return values.TryGetValue(key, out v) ? v : fallback;
	}

	/// <summary>
	/// Starts a fresh read unless one is under way; the news events tell how it went.
	/// </summary>
	public static void Retrieve()
	{
		if (!Instance.retrieving)
			Instance.StartCoroutine(Instance.Load());
	}

	IEnumerator Load()
	{
		retrieving = true;
		string address = Address();
		WWW www = new WWW(address);
		yield return www;
		retrieving = false;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("GameVars: " + www.error);
			if (onNewsFailed != null)
				onNewsFailed();
			yield break;
		}
		values.Clear();
		foreach (string raw in www.text.Split('\n'))
		{
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (line.StartsWith("#") || eq < 1)
				continue;
			string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
			// News images may be named relative to the vars' own address.
			values[key] = key.StartsWith("news.image") && value != string.Empty ? new Uri(new Uri(address), value).AbsoluteUri : value;
		}
		Success = true;
		if (onNewsLoaded != null)
			onNewsLoaded();
	}

	/// <summary>
	/// The setting, or the stand-in file found by walking up from the program's folder or the
	/// current folder to the one holding stubs/GameServer/.
	/// </summary>
	static string Address()
	{
		string url = Environment.GetEnvironmentVariable("GAME_VARS_URL");
		if (!string.IsNullOrEmpty(url))
			return url;
		foreach (string start in new string[] { AppContext.BaseDirectory, Environment.CurrentDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string file = Path.Combine(dir.FullName, "stubs", "GameServer", "gamevars.txt");
				if (File.Exists(file))
					return new Uri(file).AbsoluteUri;
			}
		}
		return "file:///stubs/GameServer/gamevars.txt";
	}
}
