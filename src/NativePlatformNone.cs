/*
 * Fallback backend for runtimes without a social service. Every member logs a warning and reports
 * failure: not authenticated, null values, and false to any supplied callback. All of its
 * availability flags are false and it never authenticates, so the facade's guarded operations
 * never reach it. Only the facade's unguarded property reads, such as UserProfile, ProfileName and
 * ProfilePicture, arrive here, and each of them logs a warning and yields null.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class NativePlatformNone : INativePlatform {

	readonly NativePlatformNoneAvailability availability = new NativePlatformNoneAvailability();

	public NativePlatformNone() {}

	public bool IsAuthenticated {
		get { 
			// Constant false keeps every authentication check in the facade failing on this
			// backend.
			return false;
		}
	}

	public INativePlatformAvailability Availability {
		get { 
			return availability;
		}
	}

	public string PlatformName {
		get { 
			return "None";
		}
	}

	/// <summary>
	/// The facade's IsLoggedIn reads this, so checking login status also logs this warning.
	/// </summary>
	public UnityEngine.SocialPlatforms.ILocalUser UserProfile {
		get { 
			Debug.LogWarning("NativePlatformNone:get_UserProfile: No native platform selected");
			return null;
		}
	}

	public string ProfileName {
		get { 
			Debug.LogWarning("NativePlatformNone:get_ProfileName: No native platform selected");
			return null;
		}
	}

	public UnityEngine.Texture2D ProfilePicture {
		get { 
			Debug.LogWarning("NativePlatformNone:get_ProfilePicture: No native platform selected");
			return null;
		}
	}

	public FriendUser GetFriend(string id) {
		Debug.LogWarning("NativePlatformNone:GetFriend(): No native platform selected");
		return null;
	}
	public List<FriendUser> GetFriends() {
		Debug.LogWarning("NativePlatformNone:GetFriends(): No native platform selected");
		return null;
	}

	/// <summary>
	/// The defaults match the Apple backend's, and a null callback is skipped.
	/// </summary>
	public void GetProfilePicture(string id, int photoDimensions = 120, Action<string, bool, UnityEngine.Texture2D> callback = null) {
		Debug.LogWarning("NativePlatformNone:GetProfilePicture(): No native platform selected");
		if (callback != null) {
			callback.Invoke(id, false, null);
		}
	}

	public void Login(Action<bool> callback) {
		Debug.LogWarning("NativePlatformNone:Login(): No native platform selected");
		// Unlike the other callbacks here, this one is invoked without a null check, so a callback
		// is required.
		callback.Invoke(false);
	}

	public void Logout() {
		Debug.LogWarning("NativePlatformNone:Logout(): No native platform selected");
	}

	public void PostImage(string message, string filename, UnityEngine.Texture2D image, Action<bool> callback = null) {
		Debug.LogWarning("NativePlatformNone:PostImage(): No native platform selected");
		if (callback != null) {
			callback.Invoke(false);
		}
	}

	public void ShowLeaderboards() {
		Debug.LogWarning("NativePlatformNone:ShowLeaderboards(): No native platform selected");
	}

	public void ShowLeaderboard(string id) {
		Debug.LogWarning("NativePlatformNone:ShowLeaderboard(): No native platform selected");
	}

	public void SubmitScore(string leaderboardID, long score, Action<bool> callback = null) {
		Debug.LogWarning("NativePlatformNone:SubmitScore(): No native platform selected");
		if (callback != null) {
			callback.Invoke(false);
		}
	}

	public void ShowAchievements() {
		Debug.LogWarning("NativePlatformNone:ShowAchievements(): No native platform selected");
	}

	public void ReportAchievementProgress(string achievementID, float progress, Action<bool> callback = null) {
		Debug.LogWarning("NativePlatformNone:ReportAchievementProgress(): No native platform selected");
		if (callback != null) {
			callback.Invoke(false);
		}
	}

	/// <summary>
	/// Every flag is false, so the facade guards stop all feature calls before they reach this
	/// backend.
	/// </summary>
	class NativePlatformNoneAvailability : INativePlatformAvailability {
		public NativePlatformNoneAvailability() {}

		public bool Achievements {
			get { 
				return false;
			}
		}

		public bool Friends {
			get { 
				return false;
			}
		}

		public bool Leaderboards {
			get { 
				return false;
			}
		}

		public bool Login {
			get { 
				return false;
			}
		}

		public bool Logout {
			get { 
				return false;
			}
		}

		public bool Post {
			get { 
				return false;
			}
		}
		public bool Profile {
			get { 
				return false;
			}
		}

		public bool ProfilePicture {
			get { 
				return false;
			}
		}

	}
}
