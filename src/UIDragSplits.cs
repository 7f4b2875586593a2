using UnityEngine;

/// <summary>
/// The running time, the best time and the lead of a drag heat. Markers on a bar show how far
/// along the track each truck is.
/// </summary>
public class UIDragSplits : Menu
{
	public SpriteText bestTime;
	public SpriteText time;
	public SpriteText lead;
	public Transform playerMarker;
	public Transform competitorMarker;
	public float barLength = 10f;

	RacingLine line;
	float startTime;
	float leadDistance;

	/// <summary>
	/// Starts the clock at the green light for the player's racing line.
	/// </summary>
	public void Begin(RacingLine line)
	{
		this.line = line;
		startTime = Time.time;
		time.Text = TimeHelperS.SSmmmDot(0f);
		Visibility = true;
	}

	public void ManualFixedUpdate()
	{
		if (line != null && !line.Finished)
		{
			time.Text = TimeHelperS.SSmmmDot(Time.time - startTime);
		}
	}

	/// <summary>
	/// Track fractions of the player and the competitor, and the track's length.
	/// </summary>
	public void Positions(float player, float competitor, float trackLength)
	{
		playerMarker.localPosition = new Vector3(player * barLength, playerMarker.localPosition.y, playerMarker.localPosition.z);
		competitorMarker.localPosition = new Vector3(competitor * barLength, competitorMarker.localPosition.y, competitorMarker.localPosition.z);
		leadDistance = (player - competitor) * trackLength;
	}

	public void UpdateLead()
	{
		lead.Text = string.Format("{0:+0.0;-0.0;0.0}m", leadDistance);
	}
}
