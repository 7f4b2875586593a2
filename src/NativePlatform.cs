/*
 * Picks one social-gaming backend from the runtime platform and forwards every call to it. The
 * constructor stores the backend in a static field, so only one facade can exist. Most operations
 * first check the backend's Availability flag and, apart from login and logout, that the user is
 * authenticated. When a check fails, the call returns without acting or invoking the callback, and
 * the friend queries return null. Overloads without a callback pass one that only writes the
 * result to the debug log.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;
using GooglePlayGames;

public class NativePlatform {
	/*
		This is the native platform manager object. It delegates functionality to the INativePlatform classes. To use, create an instance of NativePlatform and call the relevant function(s) you would like to use.
	*/
	static INativePlatform platform = null;

	/// <summary>
	/// A second construction throws even though the first already chose a backend. The no-op
	/// backend is assigned first and replaced on Android by Google Play Games and on iPhone by Game
	/// Center, so every other runtime, the editor included, keeps the no-op one.
	/// </summary>
	public NativePlatform() {
		if (platform != null) {
			throw new Exception("You only need to declare one NativePlatform!");
		}

		platform = new NativePlatformNone();
		if (Application.platform == RuntimePlatform.Android) {
			platform = new NativePlatformGPG();
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			platform = new NativePlatformApple();
		}
	}
	
	public bool IsAuthenticated {
		get { 
			return platform.IsAuthenticated;
		}
	}	

	/// <summary>
	/// Unlike IsAuthenticated, this asks the user profile itself and treats a missing profile as
	/// logged out; the no-op backend returns null here, which gives false.
	/// </summary>
	public bool IsLoggedIn {
		get { 
			return platform.UserProfile != null && platform.UserProfile.authenticated;
		}
	}	

	public ILocalUser UserProfile {
		get { 
			return platform.UserProfile;
		}
	}	

	public Texture2D ProfilePicture {
		get { 
			return platform.ProfilePicture;
		}
	}
	
	public string ProfileName {
		get { 
			return platform.ProfileName;
		}
	}
	//MARK: Functions
	public void Login() {
		// Skips quietly when the backend has no login or the user is already signed in, so the
		// logger only reports real attempts.
		if (!platform.Availability.Login || IsAuthenticated) {
			return;
		}
		Action<bool> logResult = delegate(bool success) {
			Debug.Log(string.Format("Login {0}", success));
		};
		platform.Login(logResult);

	}
	public void Login(Action<bool> callback) {
		// When skipped, the callback is never invoked, so callers must not wait on a reply.
		if (!platform.Availability.Login || platform.IsAuthenticated) {
			return;
		}

		platform.Login(callback);
	}

	public void Logout() {
		if (!platform.Availability.Logout) {
			return;
		}

		platform.Logout();
	}

	public void ShowLeaderboards() {
		if (!platform.Availability.Leaderboards || !platform.IsAuthenticated) {
			return;
		}

		platform.ShowLeaderboards();
	}

	public void ShowLeaderboard(string id) {
		if (!platform.Availability.Leaderboards || !platform.IsAuthenticated) {
			return;
		}

		platform.ShowLeaderboard(id);
	}

	public void SubmitScore(string leaderboardID, long score, Action<bool> callback = null) {
		// Each guarded method below returns before reaching the backend, so a score submitted
		// before sign-in is dropped rather than queued.
		if (!platform.Availability.Leaderboards || !platform.IsAuthenticated) {
			return;
		}

		platform.SubmitScore(leaderboardID, score, callback);
	}

	public void ShowAchievements() {
		if (!platform.Availability.Achievements || !platform.IsAuthenticated) {
			return;
		}

		platform.ShowAchievements();
	}

	public void ReportAchievementProgress(string achievementID, float progress) {
		if (!platform.Availability.Achievements || !platform.IsAuthenticated) {
			return;
		}
		Action<bool> logResult = delegate(bool result) {
			Debug.Log(string.Format("ReportAchievementProgress achievementID={0}, progress={1}, result={2}", achievementID, progress, result));
		};

		// The logging overload routes through the callback overload, which repeats the same guard.
		ReportAchievementProgress(achievementID, progress, logResult);
	}

	public void ReportAchievementProgress(string achievementID, float progress, Action<bool> callback) {
		if (!platform.Availability.Achievements || !platform.IsAuthenticated) {
			return;
		}

		platform.ReportAchievementProgress(achievementID, progress, callback);
	}

	public void UnlockAchievement(string achievementID) {
		if (!platform.Availability.Achievements || !platform.IsAuthenticated) {
			return;
		}
		Action<bool> logResult = delegate(bool result) {
			Debug.Log(string.Format("UnlockAchievement achievementID={0}, result={1}", achievementID, result));
		};
		UnlockAchievement(achievementID, logResult);
	}

	public void UnlockAchievement(string achievementID, Action<bool> callback) {
		if (!platform.Availability.Achievements || !platform.IsAuthenticated) {
			return;
		}

		// Unlocking is reported as full progress, 100, through the same call used for partial
		// progress.
		platform.ReportAchievementProgress(achievementID, 100, callback);
	}

	public void UnhideAchievement(string achievementID) {
		if (!platform.Availability.Achievements || !platform.IsAuthenticated) {
			return;
		}
		Action<bool> logResult = delegate(bool result) {
			Debug.Log(string.Format("UnlockAchievement achievementID={0}, result={1}", achievementID, result));
		};
		UnhideAchievement(achievementID, logResult);
	}

	public void UnhideAchievement(string achievementID, Action<bool> callback) {
		if (!platform.Availability.Achievements || !platform.IsAuthenticated) {
			return;
		}

		// Progress 0 reveals a hidden achievement without completing it.
		platform.ReportAchievementProgress(achievementID, 0, callback);
	}

	public void GetProfilePicture(string id, int photoDimensions) {
		if (!platform.Availability.ProfilePicture || !platform.IsAuthenticated) {
			return;
		}
		// Only the id, flag and size are logged; the returned texture is dropped.
		Action<string, bool, Texture2D> logResult = delegate(string s, bool b, Texture2D picture) {
			Debug.Log(string.Format("GetProfilePicture id={0}, photoDimensions={1}, s={2}, b={3}", id, photoDimensions, s, b));
		};

		GetProfilePicture(id, photoDimensions, logResult);
	}

	public void GetProfilePicture(string id, int photoDimensions, Action<string, bool, Texture2D> callback) {
		if (!platform.Availability.ProfilePicture || !platform.IsAuthenticated) {
			return;
		}

		platform.GetProfilePicture(id, photoDimensions, callback);
	}

	public List<FriendUser> GetFriends() {
		if (!platform.Availability.Friends || !platform.IsAuthenticated) {
			// Null, not an empty list, means friends are unavailable or the user is not signed in.
			return null;
		}

		return platform.GetFriends();
	}

	public FriendUser GetFriend(string id) {
		if (!platform.Availability.Friends || !platform.IsAuthenticated) {
			return null;
		}

		return platform.GetFriend(id);
	}

	public void PostImage(string message, string filename, Texture2D image) {
		if (!platform.Availability.Post || !platform.IsAuthenticated) {
			return;
		}

		Action<bool> logResult = delegate(bool result) {
			Debug.Log(string.Format("GetProfilePicture message={0}, filename={1}, result={2}", message, filename, result));
		};

		PostImage(message, filename, image, logResult);
	}

	public void PostImage(string message, string filename, Texture2D image, Action<bool> callback) {
		if (!platform.Availability.Post || !platform.IsAuthenticated) {
			return;
		}

		platform.PostImage(message, filename, image, callback);
	}

	public string NativePlatformName() {
		// Unguarded, so it also works before login and returns "None" for the no-op backend.
		return platform.PlatformName;
	}
}
