using UnityEngine;

/// <summary>
/// The qualifying table after the heats: eight rows, the player's place, and whether the player
/// qualified. A tap anywhere moves the drag event on.
/// </summary>
public class UIEndDragQualify : Menu
{
	public UIEndDragListItem[] dragItem;
	public UIScrollList scrollList;
	public SpriteText position;
	public SpriteText qualified;
	public SpriteText didnotqualify;

	public Material you;
	public Material gray;
	public Material green;
	public Material red;
}
