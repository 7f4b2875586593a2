/// <summary>
/// The versus panel of a drag heat: the two trucks' names, shown during the camera pan. A tap
/// anywhere, which the drag mode's touch listener takes, skips the pan.
/// </summary>
public class UIDragVersus : Menu
{
	public string Player;
	public string Competitor;

	public SpriteText playerName;
	public SpriteText competitorName;

	public void UpdateItems()
	{
		playerName.Text = Player;
		competitorName.Text = Competitor;
	}
}
