/// <summary>
/// The live scoreboard of a multiplayer round: one line per player, filled by the mode.
/// </summary>
public class UIMultiScores : Menu
{
	public SpriteText[] scores;
}
