/*
 * Backend for Google Play Games through its Unity plugin. Construction sets up and activates the
 * plugin, which is why authentication is read from UnityEngine.Social.localUser. Other members
 * call PlayGamesPlatform.Instance. Friends come back asynchronously: GetFriends returns a list
 * that the plugin's callback fills later. GetFriend and image posting are unsupported and only log
 * warnings, but the Friends flag is true, so the facade still forwards GetFriend.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class NativePlatformGPG : INativePlatform {

	readonly NativePlatformGPGAvailability availability = new NativePlatformGPGAvailability();

	/// <summary>
	/// The configuration uses builder defaults. Plugin logging is turned on only in debug builds,
	/// and Activate runs last, after initialization.
	/// </summary>
	public NativePlatformGPG() {
        var config = new PlayGamesClientConfiguration.Builder()
                .Build();

        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.DebugLogEnabled = Debug.isDebugBuild;
		
		PlayGamesPlatform.Activate();
	}

	public bool IsAuthenticated {
		get { 
			return  UnityEngine.Social.localUser.authenticated;
		}
	}

	public INativePlatformAvailability Availability {
		get { 
			return availability;
		}
	}

	public string PlatformName {
		get { 
			return "Google Play Games";
		}
	}

	public ILocalUser UserProfile {
		get { 
			return PlayGamesPlatform.Instance.localUser;
		}
	}

	public string ProfileName {
		get { 
			return PlayGamesPlatform.Instance.localUser.userName;
		}
	}

	public Texture2D ProfilePicture {
		get { 
			return PlayGamesPlatform.Instance.localUser.image;
		}
	}

	public FriendUser GetFriend(string id) {
		// Returns null even though Friends is flagged as available.
		Debug.LogWarning("NativePlatformGPG.GetFriend(): Not supported");
		return null;
	}
	public List<FriendUser> GetFriends() {
		List<FriendUser> friends = new List<FriendUser>();
		// The list is filled only when LoadFriends calls back, so it may still be empty when the
		// caller first reads it.
		PlayGamesPlatform.Instance.LoadFriends(PlayGamesPlatform.Instance.localUser, delegate(bool ok) {
			foreach (IUserProfile user in PlayGamesPlatform.Instance.localUser.friends) {
				FriendUser friend = new FriendUser();
				friend.profilePicture = user.image;
				friend.firstName = user.userName;
				friend.id = user.id;
				friends.Add(friend);
			}				
		});	

		return friends;
	}

	public void GetProfilePicture(string id, int photoDimensions, Action<string, bool, Texture2D> callback) {
		// Searches friends already loaded by the plugin; the callback is invoked without a null
		// check, so callers must supply one, as the facade's logging overload does.
		foreach (IUserProfile user in PlayGamesPlatform.Instance.GetFriends()) {
			if(user.id == id){
				callback.Invoke(id, true, user.image);
				return;
			}
		}
		callback.Invoke(id, false, null);
	}

	public void Login(Action<bool> callback) {
		// The callback is invoked without a null check, so a null callback is not accepted here.
		PlayGamesPlatform.Instance.Authenticate(delegate(bool success) {
			callback.Invoke(success);
		});
	}

	public void Logout() {
		PlayGamesPlatform.Instance.SignOut();
	}

	public void PostImage(string message, string filename, UnityEngine.Texture2D image, Action<bool> callback) {
		Debug.LogWarning("NativePlatformGPG.PostImage(): Not supported");
	}

	public void ShowLeaderboards() {
		PlayGamesPlatform.Instance.ShowLeaderboardUI();
	}

	public void ShowLeaderboard(string id) {
		PlayGamesPlatform.Instance.ShowLeaderboardUI(id);
	}

	public void SubmitScore(string leaderboardID, long score, System.Action<bool> callback) {
		// The plugin takes the score before the leaderboard id.
		PlayGamesPlatform.Instance.ReportScore(score, leaderboardID, callback);
	}

	public void ShowAchievements() {
		PlayGamesPlatform.Instance.ShowAchievementsUI();
	}

	public void ReportAchievementProgress(string achievementID, float progress, Action<bool> callback) {
		PlayGamesPlatform.Instance.ReportProgress(achievementID, progress, callback);
	}


	/// <summary>
	/// Every feature is reported as supported except Post.
	/// </summary>
	class NativePlatformGPGAvailability : INativePlatformAvailability {
		public NativePlatformGPGAvailability () {
		}

		public bool Achievements {
			get { 
				return true;
			}
		}

		public bool Friends {
			get { 
				return true;
			}
		}

		public bool Leaderboards {
			get { 
				return true;
			}
		}

		public bool Login {
			get { 
				return true;
			}
		}

		public bool Logout {
			get { 
				return true;
			}
		}

		public bool Post {
			get { 
				return false;
			}
		}
		public bool Profile {
			get { 
				return true;
			}
		}

		public bool ProfilePicture {
			get { 
				return true;
			}
		}

	}
}
