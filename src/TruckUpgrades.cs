using GameEntities;

/// <summary>
/// A truck's five upgrade slots, in UpgradeType order (engine, intake, exhaust, transmission,
/// suspension), each with the part loaded in it, and the horsepower of the truck with them.
/// </summary>
public class TruckUpgrades
{
	public class Upgrade
	{
		public UpgradeInfo loadedInfo;
	}

	public Upgrade[] upgrades = { new Upgrade(), new Upgrade(), new Upgrade(), new Upgrade(), new Upgrade() };
	public int Horsepower;
	CarController car;

	public TruckUpgrades(CarController car)
	{
		this.car = car;
	}

	/// <summary>
	/// Loads the parts attached to the truck in the profile (the stock part where none is).
	/// showroom is true where the truck is only on display.
	/// </summary>
	public void Initialise(bool showroom)
	{
		UpgradeInfo[] parts = new UpgradeInfo[upgrades.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			if (!Database.FindAttachedUpgrade((UpgradeType)i, car.TruckInfo, out parts[i]))
			{
				Database.Upgrade((UpgradeType)i, 0, out parts[i]);
			}
		}
		Initialise(showroom, parts);
	}

	/// <summary>
	/// Loads the given parts, one per slot in UpgradeType order.
	/// </summary>
	public void Initialise(bool showroom, UpgradeInfo[] parts)
	{
		Horsepower = car.TruckInfo.horsepower;
		for (int i = 0; i < upgrades.Length; i++)
		{
			upgrades[i].loadedInfo = parts[i];
			if (parts[i] != null)
			{
				Horsepower += parts[i].horsepower;
			}
		}
	}
}
