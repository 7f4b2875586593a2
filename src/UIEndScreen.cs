using UnityEngine;

/// <summary>
/// The end of an event: the standings and the money. Each amount goes into the profile's cash when
/// it is added and counts up on its line; Finish ends the counting and saves the profile. A tap
/// anywhere leaves the event.
/// </summary>
public class UIEndScreen : Menu
{
	public UIEndPositions positions;
	public UICashCustom winnings;
	public UICashCustom sponsor;
	public UICashCustom repairs;

	public void AddWinnings(int amount, int multiplier)
	{
		Add(winnings, amount, multiplier);
	}

	public void AddSponsor(int amount, int multiplier)
	{
		Add(sponsor, amount, multiplier);
	}

	/// <summary>
	/// Repairs come as a negative amount.
	/// </summary>
	public void AddRepairs(int amount)
	{
		Add(repairs, amount, 1);
	}

	void Add(UICashCustom line, int amount, int multiplier)
	{
		Database.Profile.AddCash(amount * multiplier);
		line.SetCash(amount, multiplier);
	}

	public void Finish()
	{
		winnings.Finish();
		sponsor.Finish();
		repairs.Finish();
		Database.Save();
	}
}
