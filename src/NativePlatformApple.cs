/*
 * Backend for Apple Game Center built on Unity's Social API. Construction makes Game Center the
 * active social platform and starts authentication right away, logging the result. Most queries
 * read Social.localUser directly. Friend lookups rely on the local user's friends list having been
 * loaded elsewhere and copy each profile into a FriendUser. Logout and image posting only log
 * warnings, and their availability flags are false, so the facade never forwards those calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class NativePlatformApple : INativePlatform {
	

	readonly NativePlatformAppleAvailability availability = new NativePlatformAppleAvailability();

	/// <summary>
	/// Assigning Social.Active must come before Authenticate, because the login is sent to
	/// whichever platform is active.
	/// </summary>
	public NativePlatformApple() {
        Social.Active = new GameCenterPlatform();

		Social.Active.localUser.Authenticate(delegate(bool success) {
			Debug.Log("Authentication: " + success);
		});

	}

	public bool IsAuthenticated {
		get { 
			return Social.localUser.authenticated;
		}
	}

	public INativePlatformAvailability Availability {
		get { 
			return availability;
		}
	}

	public string PlatformName {
		get { 
			return "Apple Game Center";
		}
	}

	public ILocalUser UserProfile {
		get { 
			return Social.localUser;
		}
	}

	public string ProfileName {
		get { 
			return Social.localUser.userName;
		}
	}

	public Texture2D ProfilePicture {
		get { 
			return Social.localUser.image;
		}
	}



	/// <summary>
	/// Linear search of the loaded friends by id; a null list means it has not been loaded yet.
	/// </summary>
	public FriendUser GetFriend(string id) {
		if (Social.localUser.friends == null) {
			Debug.LogError ("NativePlatformApple.GetFriend(): Friends have not been loaded, Please load friends before querying them");
			return null;
		}

		foreach (IUserProfile user in Social.localUser.friends) {
			if(user.id == id){
				// The Game Center user name goes into firstName, and lastName is left unset.
				return new FriendUser{
					firstName = user.userName,
					id = user.id,
					profilePicture = user.image
				};
			}
		}

		return null;
	}
	public List<FriendUser> GetFriends() {
		// Null, as GetFriend reports, while friends have not been loaded.
		if (Social.localUser.friends == null) {
			return null;
		}
		List<FriendUser> friends = new List<FriendUser>();
		
		foreach (IUserProfile user in Social.localUser.friends) {
			FriendUser friend = new FriendUser();
			friend.firstName = user.userName;
			friend.id = user.id;
			friend.profilePicture = user.image;
			friends.Add(friend);
		}

		return friends;
	}

	/// <summary>
	/// Looks up the friend's existing image and resizes that same texture object to a square, for
	/// example 120 by 120 with the default size. The callback gets the id, whether an image was
	/// found, and the image; a null callback is skipped.
	/// </summary>
	public void GetProfilePicture(string id, int photoDimensions = 120, Action<string, bool, Texture2D> callback = null) {
		FriendUser friend = GetFriend(id);
		Texture2D img = friend != null ? friend.profilePicture : null;
		if (img != null) {
			img.Resize(photoDimensions, photoDimensions);
		}
		if (callback != null) {
			callback.Invoke(id, img != null, img);
		}
	}

	public void Login(Action<bool> callback = null) {
		// The caller's callback is passed straight through, so the caller receives the Game Center
		// result.
		Social.localUser.Authenticate(callback);
	}

	public void Logout() {
		// Never reached through the facade, which checks the false Logout flag first.
		Debug.LogWarning ("NativePlatformApple.Logout(): Cannot log out...");
	}

	public void PostImage(string message, string filename, Texture2D image, Action<bool> callback = null) {
		Debug.LogWarning ("NativePlatformApple.PostImage(): Cannot post image (no mechanism exists to do so)");
	}

	public void ShowLeaderboards() {
		Social.Active.ShowLeaderboardUI();
		
	}

	public void ShowLeaderboard(string id) {
		// Opens one board through the Game Center class itself, with the all-time scope.
		GameCenterPlatform.ShowLeaderboardUI(id, UnityEngine.SocialPlatforms.TimeScope.AllTime);
	}

	public void SubmitScore(string leaderboardID, long score, Action<bool> callback = null) {
		// The Social API takes the score before the leaderboard id.
		Social.Active.ReportScore( score, leaderboardID, callback);
	}

	public void ShowAchievements() {
		Social.Active.ShowAchievementsUI();
	}

	public void ReportAchievementProgress(string achievementID, float progress, Action<bool> callback = null) {
		Social.Active.ReportProgress(achievementID, progress, callback);
	}

	/// <summary>
	/// Every feature is reported as supported except Logout and Post.
	/// </summary>
	class NativePlatformAppleAvailability : INativePlatformAvailability {
		public NativePlatformAppleAvailability () {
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
				return false;	// Apple Game Center doesn't provide a logout API'
			}
		}

		public bool Post {
			get { 
				return false;	// Apple Game Center doesn't provide an image posting API'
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
