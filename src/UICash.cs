using UnityEngine;

/// <summary>
/// Shows the profile's cash, counting toward it whenever it changes.
/// </summary>
public class UICash : Menu
{
	public SpriteText cash;

	float shown = -1f;

	public override void Update()
	{
		base.Update();
		float target = Database.Profile.cash;
		if (shown != target)
		{
			shown = shown < 0f ? target : Mathf.MoveTowards(shown, target, Mathf.Max(Mathf.Abs(target - shown) * 5f, 100f) * Time.deltaTime);
			cash.Text = string.Format("{0:$#,##0}", Mathf.RoundToInt(shown));
		}
	}
}
