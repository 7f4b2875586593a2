using System;

namespace GameEntities
{
	/// <summary>
	/// Ownership rows. iapIdent is the Store.PRODUCT_ID index of the purchase that gave the row, -1
	/// for none. unlockTime is a UTC DateTime.ToBinary() value.
	/// </summary>
	public class TruckUnlocked
	{
		public int OID { get; set; }
		public int truck;
		public int iapIdent = -1;
		public double unlockTime;
	}

	public class UpgradeUnlocked
	{
		public int OID { get; set; }
		public int truck;
		public int upgrade;
		public int type;
		public int index;
		public int purchaseKey = -1;
		public int iapIdent = -1;
		public double unlockTime;

		public UpgradeUnlocked(int truck, int upgrade, int type, int index)
		{
			this.truck = truck;
			this.upgrade = upgrade;
			this.type = type;
			this.index = index;
			unlockTime = DateTime.UtcNow.ToBinary();
		}
	}

	/// <summary>
	/// The upgrade fitted to a truck in one slot (type).
	/// </summary>
	public class UpgradeAttached
	{
		public int OID { get; set; }
		public int truck;
		public int upgrade;
		public int type;
		public int index;
		public int iapIdent = -1;

		public UpgradeAttached(int truck, int upgrade, int type, int index)
		{
			this.truck = truck;
			this.upgrade = upgrade;
			this.type = type;
			this.index = index;
		}
	}

	public class LevelUnlocked
	{
		public int OID { get; set; }
		public int level;
		public int iapIdent = -1;

		public LevelUnlocked()
		{
		}

		public LevelUnlocked(int level)
		{
			this.level = level;
		}
	}
}
