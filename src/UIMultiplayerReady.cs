/*
 * Keeps one shared ready screen: Create builds it on the first call and caches it in Instance,
 * then on every call shows it and sets its title text.
 */
using UnityEngine;

public class UIMultiplayerReady : Menu
{
	public SpriteText title;

	public static UIMultiplayerReady Instance;

	public UIMultiplayerReady()
	{
	}

	public static void Create(string message)
	{
		if (UIMultiplayerReady.Instance == null)
		{
			UIMultiplayerReady.Instance = Generator.UI.CreateImmediate("ui_multiplayer_ready", null, "ui_multiplayer_ready", null, Vector3.zero, Quaternion.identity).GetComponent<UIMultiplayerReady>();
		}
		UIMultiplayerReady.Instance.Visibility = true;
		UIMultiplayerReady.Instance.title.text = message;
	}
}
