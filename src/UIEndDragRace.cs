using UnityEngine;

/// <summary>
/// The result of one drag heat: both trucks' reaction, splits and time, and who won. A tap
/// anywhere moves the drag event on.
/// </summary>
public class UIEndDragRace : Menu
{
	public SpriteText player;
	public SpriteText playerReaction;
	public SpriteText playerSplit1;
	public SpriteText playerSplit2;
	public SpriteText playerSplit3;
	public SpriteText playerTime;

	public SpriteText competitor;
	public SpriteText competitorReaction;
	public SpriteText competitorSplit1;
	public SpriteText competitorSplit2;
	public SpriteText competitorSplit3;
	public SpriteText competitorTime;

	public SpriteText winlose;

	public Material largeRed;
	public Material largeGreen;
}
