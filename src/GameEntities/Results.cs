namespace GameEntities
{
	/// <summary>
	/// One drag event: positions holds the truck OIDs in final place order.
	/// </summary>
	public class DragResults
	{
		public int OID { get; set; }
		public int championship;
		public int level;
		public int[] positions = new int[12];

		public DragResults(int championship, int level)
		{
			this.championship = championship;
			this.level = level;
		}
	}

	/// <summary>
	/// One round of a drag event (results is the DragResults OID).
	/// </summary>
	public class DragRound
	{
		public int OID { get; set; }
		public int results;
		public FixtureRoundType roundType;

		public DragRound(DragResults results)
		{
			this.results = results.OID;
		}
	}

	/// <summary>
	/// One truck's run in a drag heat.
	/// </summary>
	public class DragResult
	{
		public int OID { get; set; }
		public int level;
		public int results;
		public int round;
		public int roundType;
		public int truck;
		public bool isPlayer;
		public int opponent;
		public float[] splits;
		public float splitTotal;
		public int score;
		public bool leader;
		public float leadTime;
		public float reactionTime;
		public int position;

		/// <summary>The run time: the sum of the three splits.</summary>
		public float Total { get { return splitTotal; } }

		public DragResult()
		{
		}

		public DragResult(DragRound round)
		{
			this.round = round.OID;
			roundType = (int)round.roundType;
		}
	}

	/// <summary>
	/// One freestyle event: positions holds the truck OIDs in place order.
	/// </summary>
	public class FreestyleResults
	{
		public int OID { get; set; }
		public int championship;
		public int level;
		public int[] positions = new int[12];

		public FreestyleResults(int championship, int level)
		{
			this.championship = championship;
			this.level = level;
		}
	}

	public class FreestyleResult
	{
		public int OID { get; set; }
		public int level;
		public int results;
		public int truck;
		public bool isPlayer;
		public int points;
		public int position;
	}

	/// <summary>
	/// A run of a truck; the row with the highest results value is the last one used.
	/// </summary>
	public class Result
	{
		public int OID { get; set; }
		public int results;
		public int truck;
	}
}
