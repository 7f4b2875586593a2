using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The knockout board: the drag mode adds a UIEndRoundItem per truck at the qualifying places and
/// moves the winners of each round to the next column. A tap anywhere moves the drag event on.
/// </summary>
public class UIEndDragRound : Menu
{
	public List<UIEndRoundItem> items = new List<UIEndRoundItem>();

	public Transform[] qualifyPositions;
	public Transform[] quarterPositions;
	public Transform[] semiPositions;
	public Transform finalPosition;

	public SpriteText won;
	public SpriteText lost;

	public Material knockedout;
}
