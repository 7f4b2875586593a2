namespace GameEntities
{
	/// <summary>
	/// A truck of the catalogue (DatabaseAssets.AllTrucks). chassis names the truck prefab under
	/// Assets/Trucks. purchaseKey is the Store.PRODUCT_ID index that sells it.
	/// </summary>
	public class TruckInfo
	{
		public int OID { get; set; }
		public string displayName;
		public string chassis;
		public int cost;
		public int horsepower;
		public bool isInApp;
		public int purchaseKey = -1;
		public string inappPrice = string.Empty;
		public bool unlocked;
		public float difficulty;
		public float prevDifficulty;
	}

	public class UpgradeInfo
	{
		public int OID { get; set; }
		public int type;
		public int index;
		public int horsepower;
		public bool unlocked;
	}

	public class LevelInfo
	{
		public static LevelInfo Current { get; set; }
		public static int CurrentOID { get { return Current != null ? Current.OID : 0; } }

		public int OID { get; set; }
		public int championship;
		public string prefab;
		public string levelName;
		/// <summary>Seconds for a freestyle run, and the time a drag scores when not finished.</summary>
		public int allowedTime;
		public float[] minSplit;
		public int minDragScore;
		public int maxDragScore;
		public int maxFreestyleScore;
		public int[] positionEarnings;
		public float damageOffset;
		public float sponsorshipMultiplier;
		public int fastestDragAward;
		public int longestLeadAward;
		public int crowdFavouriteAward;
	}

	public class EventInfo
	{
		public int OID { get; set; }
		public int championship;
		public int level;
		public EventInfoType type;
	}

	public class ChampionshipInfo
	{
		public static ChampionshipInfo Current { get; set; }
		public static int CurrentOID { get { return Current != null ? Current.OID : 0; } }

		public int OID { get; set; }
		/// <summary>Points for each finishing place of an event.</summary>
		public int[] points;
		/// <summary>Cash for each final place of the championship.</summary>
		public int[] positionEarnings;
	}
}
