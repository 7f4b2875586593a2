using System;

namespace GameEntities
{
	/// <summary>
	/// The best result (0-3 stars) of each event of a championship, kept across seasons.
	/// </summary>
	public class ChampionshipProgress
	{
		public int OID { get; set; }
		public int championship;
		public int[] events;

		public ChampionshipProgress(int eventCount)
		{
			events = new int[eventCount];
		}
	}

	/// <summary>
	/// One season of a championship. finished stays DateTime.MaxValue while it is in progress.
	/// </summary>
	public class ChampionshipResults
	{
		public int OID { get; set; }
		public int championship;
		public int nextEvent;
		public int truck;
		public DateTime finished = DateTime.MaxValue;

		public ChampionshipResults(int championship)
		{
			this.championship = championship;
		}
	}

	/// <summary>
	/// A truck in a season (results is the ChampionshipResults OID) with its points.
	/// </summary>
	public class ChampionshipEntrant
	{
		public int OID { get; set; }
		public int results;
		public int truck;
		public int points;
		public bool isPlayer;
		public float difficulty;
		public float prevDifficulty;

		public ChampionshipEntrant(int results, int truck)
		{
			this.results = results;
			this.truck = truck;
		}
	}
}
