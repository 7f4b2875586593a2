// Stand-in for the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi): signing in signs in a
// local player ("LocalPlayer") with no friends; the scores and achievement progress reported while signed in are
// kept (Scores, Progress) and written to the log; the Play Games screens are only logged.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public string userName { get { return "LocalPlayer"; } }
		public string id { get { return "local-player"; } }
		public Texture2D image { get { return null; } }
		public IUserProfile[] friends { get; } = new IUserProfile[0];
		public bool authenticated { get; internal set; }

		/// <summary>
		/// Signs in at once, with no sign-in screen, and always calls back true, whereas the real
		/// plug-in can fail and call back false.
		/// </summary>
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			PlayGamesPlatform.Log(userName + " signed in");
			if (callback != null)
				callback(true);
		}

		public void LoadFriends(Action<bool> callback)
		{
			if (callback != null)
				callback(authenticated);
		}
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;
		readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
		readonly List<KeyValuePair<string, long>> scores = new List<KeyValuePair<string, long>>();
		readonly Dictionary<string, double> progress = new Dictionary<string, double>();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get { return instance ?? (instance = new PlayGamesPlatform()); }
		}

		public ILocalUser localUser
		{
			get { return user; }
		}

		/// Every score reported, as (leaderboard, score), in order.
		public IReadOnlyList<KeyValuePair<string, long>> Scores
		{
			get { return scores; }
		}

		/// The last progress reported for each achievement.
		public IReadOnlyDictionary<string, double> Progress
		{
			get { return progress; }
		}

		internal static void Log(string message)
		{
			Debug.Log("PlayGames: " + message);
		}

		/// <summary>
		/// The configuration is ignored here. A fresh instance replaces the earlier one, which
		/// drops its sign-in and the recorded scores and progress.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform();
		}

		/// Makes Play Games the platform behind UnityEngine.Social.
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public void Authenticate(Action<bool> callback)
		{
			user.Authenticate(callback);
		}

		public void SignOut()
		{
			user.authenticated = false;
			Log(user.userName + " signed out");
		}

		public void LoadFriends(ILocalUser unused, Action<bool> callback)
		{
			user.LoadFriends(callback);
		}

		public IUserProfile[] GetFriends()
		{
			return user.friends;
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.authenticated)
			{
				scores.Add(new KeyValuePair<string, long>(board, score));
				Log("score " + score + " on " + board);
			}
			if (callback != null)
				callback(user.authenticated);
		}

		public void ReportProgress(string achievementID, double progressDone, Action<bool> callback)
		{
			if (user.authenticated)
			{
				progress[achievementID] = progressDone;
				Log("achievement " + achievementID + " at " + progressDone);
			}
			if (callback != null)
				callback(user.authenticated);
		}

		public void ShowAchievementsUI()
		{
			Log("achievements screen");
		}

		public void ShowLeaderboardUI()
		{
			Log("leaderboards screen");
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			Log("leaderboard screen " + leaderboardId);
		}
	}
}
