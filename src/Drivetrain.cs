/// <summary>
/// What turns a truck's engine into drive. powerMultiplier scales its power (the AI's handicap, a
/// launch boost). AllowClutch lets the next launch from rest slip the clutch for a quicker start;
/// it is used up once the truck is under way.
/// </summary>
public class Drivetrain
{
	public bool AllowClutch;
	public float powerMultiplier = 1f;
}
