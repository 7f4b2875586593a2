namespace GameEntities
{
	public class Profile
	{
		public int OID { get; set; }
		public string name;
		public int _cash;
		public int truck;
		public int level;
		public int championship;

		public int cash { get { return _cash; } }

		/// <summary>
		/// Adds to the cash held; a negative amount spends it.
		/// </summary>
		public void AddCash(int amount)
		{
			_cash += amount;
		}
	}

	/// <summary>
	/// A setting. Its OID is the Database.SystemPropertyEnum value it holds.
	/// </summary>
	public class SystemProperty
	{
		public int OID { get; set; }
		public string valString;
		public int valInt;
		public float valFloat;
		public bool valBool;
		public long valLong;
		public float created;
	}

	public class SystemEvent
	{
		public int OID { get; set; }
		public int id;
		public string evt;
		public float created;
	}

	/// <summary>
	/// A purchase flag: productIdentifier is the Store.PRODUCT_ID index.
	/// </summary>
	public class IAPInfo
	{
		public int OID { get; set; }
		public int productIdentifier;
		public bool available;
	}

	public class ReportScore
	{
		public int OID { get; set; }
		public string key;
		public long value;
	}

	public class ReportAchievement
	{
		public int OID { get; set; }
		public string key;
	}

	public class LeaderboardResult
	{
		public int OID { get; set; }
		public string key;
	}
}
