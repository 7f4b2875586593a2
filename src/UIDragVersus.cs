/// <summary>
/// The versus panel of a drag heat: the two trucks' names, shown during the camera pan. Its skip
/// button is a place to tap, which the drag mode's touch listener takes as "skip the pan".
/// </summary>
public class UIDragVersus : Menu
{
	public string Player;
	public string Competitor;

	public SpriteText playerName;
	public SpriteText competitorName;
	public UIButton3D tapToContinue;

	public void UpdateItems()
	{
		playerName.Text = Player;
		competitorName.Text = Competitor;
	}
}
