using System.Linq;
using GameEntities;

/// <summary>
/// Lookups on catalogue and ownership rows. ToTrucks, ToLevels and ToUpgrades give the catalogue
/// OIDs the rows point at.
/// </summary>
public static class InfoExtensions
{
	public static bool FindTruckInfo(this TruckInfo[] trucks, int oid, out TruckInfo truck)
	{
		truck = trucks.FirstOrDefault(t => t.OID == oid);
		return truck != null;
	}

	public static int[] ToTrucks(this TruckUnlocked[] unlocked)
	{
		return unlocked.Select(u => u.truck).ToArray();
	}

	public static int[] ToLevels(this LevelUnlocked[] unlocked)
	{
		return unlocked.Select(u => u.level).ToArray();
	}

	public static int[] ToUpgrades(this UpgradeUnlocked[] unlocked)
	{
		return unlocked.Select(u => u.upgrade).ToArray();
	}

	public static int[] ToUpgrades(this UpgradeAttached[] attached)
	{
		return attached.Select(a => a.upgrade).ToArray();
	}
}
