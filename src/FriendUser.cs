/*
 * Plain data holder for one friend's picture, names and id.
 */
using UnityEngine;

public class FriendUser {
	public Texture2D profilePicture;
	public string firstName;
	public string lastName;
	public string id;
}
