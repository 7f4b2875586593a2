namespace GameEntities
{
	/// <summary>
	/// The five upgrade slots of a truck, in the order TruckUpgrades holds them.
	/// </summary>
	public enum UpgradeType { Engine = 0, Intake = 1, Exhaust = 2, Transmission = 3, Suspension = 4 }

	/// <summary>
	/// The level of an upgrade, 0 (stock) to 4 (full power).
	/// </summary>
	public enum UpgradeIndex { }

	public enum EventInfoType { Drag, Freestyle, ON_TV }

	/// <summary>
	/// The rounds of a drag knockout, in the order they are raced (the value indexes Fixture's
	/// rounds). Each round has the names the different callers use for it.
	/// </summary>
	public enum FixtureRoundType
	{
		Elimination = 0, Qualification = Elimination,
		Quarter = 1, Last8 = Quarter,
		Semi = 2, Last4 = Semi,
		Finals = 3, Final = Finals, FINAL = Finals,
		Finished = 4
	}
}
