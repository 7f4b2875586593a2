using UnityEngine;

/// <summary>
/// One row of the drag qualifying table.
/// </summary>
public class UIEndDragListItem : MonoBehaviour
{
	public SpriteText position;
	public SpriteText displayName;
	public SpriteText seconds;
	public SpriteText over;
}
