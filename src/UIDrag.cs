using UnityEngine;

/// <summary>
/// The drag race HUD: the start lights, the split and lead display, the versus panel shown during
/// the camera pan, and the last split (or the jump-start warning).
/// </summary>
public class UIDrag : Menu
{
	public UILights dragLights;
	public UIDragSplits dragSplits;
	public UIDragVersus versus;
	public Menu splitMenu;
	public Menu gadgetMenu;
	public SpriteText split;

	public void DisplaySplit(string text)
	{
		split.Text = text;
	}

	/// <summary>
	/// Throttle before the green light: the red light comes on and the warning replaces the split.
	/// </summary>
	public void TooEarly()
	{
		dragLights.red.SetActive(true);
		Language.Update(split, "TOO EARLY!");
	}

	/// <summary>
	/// Clears the HUD before the next heat.
	/// </summary>
	public void Reset()
	{
		split.Text = string.Empty;
		dragLights.Visibility = false;
		dragSplits.Visibility = false;
		versus.Visibility = false;
		splitMenu.Visibility = false;
		gadgetMenu.Visibility = false;
	}
}
