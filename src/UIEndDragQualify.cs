using UnityEngine;

/// <summary>
/// The qualifying table after the heats: eight rows, the player's place, and whether the player
/// qualified. A tap (on tapToContinue or anywhere) moves the drag event on.
/// </summary>
public class UIEndDragQualify : Menu
{
	public UIEndDragListItem[] dragItem;
	public UIScrollList scrollList;
	public SpriteText position;
	public SpriteText qualified;
	public SpriteText didnotqualify;
	public UIButton3D tapToContinue;

	public Material you;
	public Material gray;
	public Material green;
	public Material red;
}
