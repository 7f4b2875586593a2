/// <summary>
/// Which features a native platform backend offers.
/// </summary>
public interface INativePlatformAvailability
{
	bool Achievements { get; }
	bool Friends { get; }
	bool Leaderboards { get; }
	bool Login { get; }
	bool Logout { get; }
	bool Post { get; }
	bool ProfilePicture { get; }
}
