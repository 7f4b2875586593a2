using System.Collections;
using UnityEngine;

/// <summary>
/// The loading screen shown while the game boots and between modes.
/// </summary>
public class MenuLoading : Menu
{
	public static MenuLoading Instance;

	public SpriteText text;

	public override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this)
			Instance = null;
	}

	public override void OnUpdateLanguage()
	{
		Language.Update(text, "LOADING...");
	}

	/// <summary>
	/// Shows the loading text and waits a frame so that it is drawn before the work goes on.
	/// </summary>
	public IEnumerator Load()
	{
		Visibility = true;
		OnUpdateLanguage();
		yield return null;
	}
}
