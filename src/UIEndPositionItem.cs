using UnityEngine;

/// <summary>
/// One row of the standings on the end screen.
/// </summary>
public class UIEndPositionItem : MonoBehaviour
{
	public SpriteText position;
	public SpriteText score;
	public SpriteText points;
	public SpriteText cash;
}
