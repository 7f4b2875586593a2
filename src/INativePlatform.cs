using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// A native platform backend (Google Play Games, Game Center or none) that NativePlatform delegates
/// to once it has checked Availability and the sign-in state.
/// </summary>
public interface INativePlatform
{
	bool IsAuthenticated { get; }
	INativePlatformAvailability Availability { get; }
	string PlatformName { get; }
	ILocalUser UserProfile { get; }
	string ProfileName { get; }
	Texture2D ProfilePicture { get; }

	FriendUser GetFriend(string id);
	List<FriendUser> GetFriends();
	void GetProfilePicture(string id, int photoDimensions, Action<string, bool, Texture2D> callback);
	void Login(Action<bool> callback);
	void Logout();
	void PostImage(string message, string filename, Texture2D image, Action<bool> callback);
	void ShowLeaderboards();
	void ShowLeaderboard(string id);
	void SubmitScore(string leaderboardID, long score, Action<bool> callback);
	void ShowAchievements();
	void ReportAchievementProgress(string achievementID, float progress, Action<bool> callback);
}
