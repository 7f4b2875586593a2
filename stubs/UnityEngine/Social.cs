// Stand-in for the Unity engine: UnityEngine.SocialPlatforms (Social, the local platform where the local user signs in when asked) and .GameCenter.
using System;

namespace UnityEngine
{
	public static class Social
	{
		static SocialPlatforms.ISocialPlatform active;
		public static SocialPlatforms.ISocialPlatform Active
		{
			get { return active ?? (active = new SocialPlatforms.Local()); }
			set { active = value; }
		}
		public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope { Today, Week, AllTime }

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	public class UserProfile : IUserProfile
	{
		public string userName { get; set; } = "Player";
		public string id { get; set; } = "0";
		public Texture2D image { get; set; }
	}

	/// <summary>The local user: signs in when asked, has no friends.</summary>
	public class LocalUser : UserProfile, ILocalUser
	{
		public LocalUser() { userName = "Local Player"; id = "local-player"; image = new Texture2D(2, 2); }
		public IUserProfile[] friends { get; private set; } = new IUserProfile[0];
		public bool authenticated { get; private set; }
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Debug.Log("Social: " + userName + " signed in");
			if (callback != null) callback(true);
		}
	}

	/// <summary>Unity's default platform: reports go to the log and succeed once the user is signed in.</summary>
	public class Local : ISocialPlatform
	{
		readonly LocalUser user = new LocalUser();
		public ILocalUser localUser { get { return user; } }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social: achievement " + achievementID + " progress " + progress);
			if (callback != null) callback(user.authenticated);
		}
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social: score " + score + " on " + board);
			if (callback != null) callback(user.authenticated);
		}
		public void ShowAchievementsUI() { Debug.Log("Social: achievements UI"); }
		public void ShowLeaderboardUI() { Debug.Log("Social: leaderboard UI"); }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform : Local
	{
		public static void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope) { Debug.Log("GameCenter: leaderboard " + leaderboardID + " (" + timeScope + ")"); }
	}
}
