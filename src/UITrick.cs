using UnityEngine;

/// <summary>
/// The trick HUD of a freestyle, practice or multiplayer run: the run's time left and the score of
/// the truck's tricks, and the final score when the run ends.
/// </summary>
public class UITrick : Menu
{
	public static UITrick Instance;

	public UITimerCountDown timer;
	public SpriteText score;
	public SpriteText current;
	public SpriteText finalScore;

	TrickController tricks;

	public static bool Visible
	{
		get { return Instance != null && Instance.Visibility; }
		set
		{
			if (Instance != null)
			{
				Instance.Visibility = value;
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		Instance = this;
		finalScore.Hide(true);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Follows this truck's tricks from now on.
	/// </summary>
	public void Initialise(TrickController tricks)
	{
		this.tricks = tricks;
		finalScore.Hide(true);
	}

	public override void Update()
	{
		base.Update();
		if (tricks != null)
		{
			score.Text = tricks.Total.ToString("N0");
			current.Text = tricks.Current >= 1f ? "+" + ((int)tricks.Current).ToString("N0") : string.Empty;
		}
	}

	/// <summary>
	/// The run is over: shows the final total and stops following the tricks.
	/// </summary>
	public void EndScore()
	{
		if (tricks != null)
		{
			score.Text = tricks.Total.ToString("N0");
			finalScore.Text = score.Text;
			finalScore.Hide(false);
		}
		current.Text = string.Empty;
		tricks = null;
	}

	/// <summary>
	/// The run was left: stops following the tricks and clears the HUD.
	/// </summary>
	public void OnCancel()
	{
		tricks = null;
		current.Text = string.Empty;
		Visibility = false;
	}
}
