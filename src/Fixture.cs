/*
 * Runs a knockout drag-racing tournament. Entrants are shuffled into a queue, and GetPair takes
 * the next two off it. SetPair then records both race results, updates the fastest, biggest-score
 * and longest-lead holders, and reports whether another pair, a new round or the end follows. When
 * a round's queue empties, RoundPositions ranks that round's results and writes the eliminated
 * trucks into results.positions, and SetEntrants refills the queue with the qualifiers. GetPair
 * and SetPair must alternate, because GetPair makes no new pair while one is still waiting for
 * results.
 */
using System;
using System.Collections.Generic;
using GameEntities;
using System.Linq;

public partial class Fixture
{ 
	/// <summary>
	/// SetPair returns NextPair, NextRound or Finished and stores the same value in lastEvent.
	/// </summary>
	public enum FixtureEvent {NextPair, NextRound, DidNotQualify, KnockedOut, Finished}
	/// <summary>
	/// Truck ids of the current record holders, filled by GetBest; each stays 0 until a result
	/// beats its starting value.
	/// </summary>
	public int longestLead, fastestDrag, biggestScore;
	/// <summary>
	/// Record values behind those ids. Only _fastestDrag starts at float.MaxValue; _longestLead
	/// starts at 0, so only a positive lead, which means a race won, can be recorded.
	/// </summary>
	private float _longestLead, _fastestDrag = float.MaxValue;
	/// <summary>
	/// Starts at 0, so a score must be above zero to be recorded.
	/// </summary>
	private int _biggestScore;
	
	List<Entrant> entrants;
	/// <summary>
	/// Entrants still to race in the current round, in racing order; GetPair takes them two at a
	/// time. After the final it holds only the winner.
	/// </summary>
	Queue<Entrant> roundEntrants;
	/// <summary>
	/// The pair now racing, with the human first when one is human; it is empty between SetPair and
	/// the next GetPair.
	/// </summary>
	List<Entrant> currentPair;
	
	int currentEntrant;
	
	bool hasResults;
	
	FixtureRoundType roundType;
	FixtureEvent lastEvent;
	
	DragResults results;
	/// <summary>
	/// One DragRound per round type, indexed by (int)roundType and created on that round's first
	/// SetPair.
	/// </summary>
	DragRound[] rounds;
	
	public class Entrant
	{
		public bool humanControlled;
		public int truck;
		
		public Entrant(int truck, bool isHuman)
		{
			humanControlled = isHuman;
			
			this.truck = truck;
		}
		
	}
	
	/// <summary>
	/// Copies the given entrants into a new list, shuffles them for a random first-round order and
	/// queues them for an Elimination round.
	/// </summary>
	public Fixture(Entrant[] entrants, int level, int championship)
	{
		this.entrants = new List<Entrant>();
		roundEntrants = new Queue<Entrant>();
		currentPair = new List<Entrant>();
		rounds = new DragRound[4];
		
		allResults = new List<DragResult>();
		
		foreach(Entrant e in entrants)
		{
			this.entrants.Add(e);
		}
		
		results = new DragResults(championship, level);
		
		Shuffle (ref this.entrants);
		
		roundType = FixtureRoundType.Elimination;
		
		foreach(Entrant e in this.entrants)
		{
			roundEntrants.Enqueue(e);
		}
		
	}
	
	/// <summary>
	/// A snapshot in racing order; changing the array does not change the queue.
	/// </summary>
	public Entrant[] RoundEntrants {get {return roundEntrants.ToArray ();}}
	
	public FixtureEvent LastEvent {get {return lastEvent;}}
    public FixtureRoundType Round
    {
        get { return roundType; }
    }
	
	
	public DragResults Results {get {return results;}}
	public DragRound[] Rounds {get {return rounds;}}
	
	/// <summary>
	/// Needs an odd number of computer trucks because the player is appended as the last entrant,
	/// making the field even for pairing: 15 trucks give 16 entrants. An even count logs an error
	/// and returns null.
	/// </summary>
	public static Entrant[] CreateEntrants(TruckInfo[] truckInfoArray, TruckInfo player)
	{
		foreach (TruckInfo t in truckInfoArray)
			Debug.Log(t.displayName);

		if(truckInfoArray.Length % 2 == 0)
		{
			Debug.LogError("Fixture.CreateEntrants:truckInfoArray must be an odd number! " + truckInfoArray.Length);
			return null;
		}

		Entrant[] returnedEntrants = new Entrant[truckInfoArray.Length+1];
		//NOTE:WE ADD AN EXTRA ENTRANT TO COMPETE AGAINST
		//THIS MAINTAINS THE PLAYER'S CHANCES OF WINNING THE TOURNAMENT
		for(int i=0;i<truckInfoArray.Length;i++)
			returnedEntrants[i] = new Entrant(truckInfoArray[i].OID, false);

		returnedEntrants[truckInfoArray.Length] = new Entrant(player.OID, true);

		return returnedEntrants;
	}

	public List<Entrant> Entrants
	{
		get{ return entrants;}
	}
    /// <summary>
    /// Replaces toList with a new list holding the same Entrant references, in the same order.
    /// </summary>
    void Copy(ref List<Entrant> fromList, ref List<Entrant> toList)
    {
        toList = new List<Entrant>();
        foreach (Entrant e in fromList)
        {
            toList.Add(e);
        }
    }
	// dynamic shuffle function
	void Shuffle (ref List<Entrant> listToShuffle)
	{
		System.Random rand = new System.Random();
		int n = listToShuffle.Count;
		while (n > 1)
		{
			n--;
			int k = rand.Next(n + 1);
			Entrant value = listToShuffle[k];
			listToShuffle[k] = listToShuffle[n];
			listToShuffle[n] = value;
		}
	}
	
	/// <summary>
	/// Looks only at entrants still queued; after the final only the winner is queued, so this then
	/// tells whether the truck won.
	/// </summary>
	public bool NextRoundContains(int oid)
	{
		foreach (Entrant e in roundEntrants)
			if (e.truck == oid)
				return true;
		
		return false;
	}
	
	/// <summary>
	/// Takes the next two queued entrants as the current pair and looks up both trucks, putting the
	/// human one first in the out values. Returns true only when the player is in the pair. While a
	/// pair is waiting for SetPair, or once the fixture is Finished, it returns false with both
	/// outputs null. Dequeue throws InvalidOperationException if fewer than two entrants remain.
	/// </summary>
	public bool GetPair(out TruckInfo playerOrCompetitor, out TruckInfo competitor)
	{
		bool playerPaired = false;
		
		if(currentPair.Count==0 && roundType!=FixtureRoundType.Finished){ 
		   
			  Entrant e1 = roundEntrants.Dequeue();
			  Entrant e2 = roundEntrants.Dequeue();

			if(e1.humanControlled) 
			{
				currentPair.Add (e1); 
				currentPair.Add (e2);
				playerPaired = true;
			} 
			else if (e2.humanControlled) 
			{ 
				currentPair.Add (e2); 
				currentPair.Add (e1);
				playerPaired = true;
			} 
			else 
			{
				currentPair.Add (e1); 
				currentPair.Add (e2);
				playerPaired = false;  
			}  
		}	
		else
		{
			playerOrCompetitor = null;
			competitor = null;
			return false;
		}
		Database.Truck(currentPair[0].truck, out playerOrCompetitor);
		Database.Truck(currentPair[1].truck, out competitor);
		return playerPaired;
	}
	
	/// <summary>
	/// Compares both results against the running records. The comparisons are strict, so on a tie
	/// the earlier holder keeps the record, and entrantOne keeps it over entrantTwo.
	/// </summary>
	void GetBest(DragResult entrantOne, DragResult entrantTwo)
	{
		if(entrantOne.score>_biggestScore)
		{
			biggestScore = entrantOne.truck;
			_biggestScore = entrantOne.score;
		}
		if(entrantOne.splitTotal<_fastestDrag)
		{
			fastestDrag = entrantOne.truck; 
			_fastestDrag = entrantOne.splitTotal;
		}
		if(entrantOne.leadTime>_longestLead)
		{
			longestLead = entrantOne.truck;  
			_longestLead = entrantOne.leadTime;
		}
		
		if(entrantTwo.score>_biggestScore)
		{
			biggestScore = entrantTwo.truck;
			_biggestScore = entrantTwo.score;
		}
		if(entrantTwo.splitTotal<_fastestDrag)
		{
			fastestDrag = entrantTwo.truck; 
			_fastestDrag = entrantTwo.splitTotal;
		}
		if(entrantTwo.leadTime>_longestLead)
		{
			longestLead = entrantTwo.truck;  
			_longestLead = entrantTwo.leadTime;
		}
	}
	
	/// <summary>
	/// Builds a DragResult for each side of the current pair, in the order GetPair set, and adds
	/// them to the fixture-wide and per-round lists. It advances the fixture when the round's queue
	/// is empty. Each splits array needs at least three entries, whose sum is the drag time.
	/// </summary>
	public FixtureEvent SetPair(float[] entrantOneSplits, float[] entrantTwoSplits, int entrantOneScore, int entrantTwoScore, float entrantOneReactionTime, float entrantTwoReactionTime)
	{ 
		hasResults = true;
        
		// The first pair of a round creates its DragRound and restarts dragResults, so dragResults
		// holds only the current round's results.
		if(rounds[(int)roundType]==null)
		{
			rounds[(int)roundType] = new DragRound(results);
			rounds[(int)roundType].roundType = roundType;
			dragResults = new List<GameEntities.DragResult>();
		}
        
		DragResult entrantOneResult = new DragResult(rounds[(int)roundType]);
		DragResult entrantTwoResult = new DragResult(rounds[(int)roundType]);

		entrantOneResult.level =LevelInfo.Current.OID;
		entrantTwoResult.level =LevelInfo.Current.OID;
		
		entrantOneResult.OID =LevelInfo.Current.OID;
		entrantTwoResult.OID =LevelInfo.Current.OID;
	 
		
		entrantOneResult.OID = 1;
		entrantOneResult.splits = entrantOneSplits;
		entrantOneResult.splitTotal = entrantOneSplits[0]+entrantOneSplits[1]+entrantOneSplits[2];
        entrantOneResult.truck = currentPair[0].truck;
		entrantOneResult.isPlayer = currentPair[0].humanControlled;
		entrantOneResult.opponent = entrantTwoResult.OID;
		entrantOneResult.score = entrantOneScore;
		entrantOneResult.results = results.OID;	
		// Only a strictly lower total leads, so equal totals leave neither side as leader.
		entrantOneResult.leader = entrantOneSplits[0]+entrantOneSplits[1]+entrantOneSplits[2]<entrantTwoSplits[0]+entrantTwoSplits[1]+entrantTwoSplits[2];
		// Opponent's total minus own: totals 9 and 10 give leadTime 1 for the first entrant and -1
		// for the second.
		entrantOneResult.leadTime = entrantTwoSplits[0]+entrantTwoSplits[1]+entrantTwoSplits[2]-(entrantOneSplits[0]+entrantOneSplits[1]+entrantOneSplits[2]);
		entrantOneResult.reactionTime = entrantOneReactionTime;
		entrantTwoResult.OID = 1;
		entrantTwoResult.splits = entrantTwoSplits;
		entrantTwoResult.splitTotal = entrantTwoSplits[0]+entrantTwoSplits[1]+entrantTwoSplits[2];
        entrantTwoResult.truck = currentPair[1].truck;
		entrantTwoResult.isPlayer = currentPair[1].humanControlled;
		entrantTwoResult.opponent = entrantOneResult.OID;
		entrantTwoResult.score = entrantTwoScore;
        entrantTwoResult.results = results.OID;
		entrantTwoResult.leader = entrantTwoSplits[0]+entrantTwoSplits[1]+entrantTwoSplits[2]<entrantOneSplits[0]+entrantOneSplits[1]+entrantOneSplits[2];
		entrantTwoResult.leadTime = entrantOneSplits[0]+entrantOneSplits[1]+entrantOneSplits[2]-(entrantTwoSplits[0]+entrantTwoSplits[1]+entrantTwoSplits[2]);
		entrantTwoResult.reactionTime = entrantTwoReactionTime;
        
        allResults.Add(entrantOneResult);
        allResults.Add(entrantTwoResult);
		if(entrantOneResult.leader && entrantTwoResult.leader)
		{
			Debug.Log("Duplicate leaders: "+entrantOneResult.truck+" : "+ entrantOneResult.splitTotal+", "+entrantTwoResult.truck+" : " + entrantTwoResult.splitTotal);	
		}
		
		dragResults.Add(entrantOneResult);
		dragResults.Add(entrantTwoResult);
		
		GetBest (entrantOneResult, entrantTwoResult);	
		
		// Only the human's result is saved through Database.SetDragScore.
		if (entrantOneResult.isPlayer)
			Database.SetDragScore(entrantOneResult);
	
		if (entrantTwoResult.isPlayer)
			Database.SetDragScore(entrantTwoResult);
		
		// Clearing the pair lets GetPair take the next two.
		currentPair.Clear();
		
		// The round is over once its queue is empty.
		if(roundEntrants.Count == 0)
		{
			RoundPositions (roundType);
			
			// After the final, the queue keeps only the finals winner; on equal times neither side
			// is leader, so the second entrant is queued.
			if(roundType == FixtureRoundType.Finals)
			{ 
				roundEntrants.Clear ();
				roundType = FixtureRoundType.Finished;
				lastEvent = FixtureEvent.Finished;
                
                if (entrantOneResult.leader)
                {
                    roundEntrants.Enqueue(new Entrant(entrantOneResult.truck, entrantOneResult.isPlayer));
                }
                else
                {
                    roundEntrants.Enqueue(new Entrant(entrantTwoResult.truck, entrantTwoResult.isPlayer));
                }
				
				return FixtureEvent.Finished;
			}
			
			
			// SetEntrants must run before roundType moves on, while dragResults still holds this
			// round's results.
			SetEntrants(roundType + 1); 
			
			roundType = roundType + 1; 
			lastEvent = FixtureEvent.NextRound;  
			return FixtureEvent.NextRound;
		}
		
		lastEvent = FixtureEvent.NextPair;
		return FixtureEvent.NextPair;
		
	}
	
	/// <summary>
	/// Returns the 1-based place of the truck in results.positions; if the truck is absent, it
	/// returns the length plus one, capped at 12.
	/// </summary>
	public int FindOverallPosition(int truck)
	{
		int pos = 1; 

		foreach(int t in results.positions)
		{
			if(t == truck)
				return pos; 
			pos ++;
		}
		if(pos>12)
			pos = 12;
		
		return pos;
	} 
	
	/// <summary>
	/// Returns the truck's lowest split total. When the truck has none, it falls back on the
	/// level's minSplit: each of three values is doubled and rounded, so 1.3, 2.2 and 3.0 give 3 +
	/// 4 + 6 = 13.
	/// </summary>
	public float FindBestResultScore(int truck)
	{
		DragResult result = FindBestResult(truck);
		
		if(result != null)
			return result.splitTotal; 
		
		return UnityEngine.Mathf.Round (LevelInfo.Current.minSplit[0]*2)+UnityEngine.Mathf.Round (LevelInfo.Current.minSplit[1]*2)+UnityEngine.Mathf.Round (LevelInfo.Current.minSplit[2]*2);
	}

	/// <summary>
	/// False whenever allResults is null or empty, whatever hasResults holds.
	/// </summary>
	public bool HasResults
	{
		get{
			if(allResults == null || allResults.Count == 0)
				return false;

			return hasResults;
		}
	}

	/// <summary>
	/// Mean of Total over the truck's results; 0 when it has none.
	/// </summary>
	public float FindAverageResult(int truck)
	{
		if(allResults == null || !allResults.Any(x => x.truck == truck))
				return 0;

		return 
			(from x in allResults where x.truck == truck select x)
				.Sum (s => s.Total) 
				/ (from x in allResults where x.truck == truck select x).Count();
	}

	/// <summary>
	/// Last throws when no result matches, and the catch turns that into an empty DragResult.
	/// </summary>
	public DragResult FindLastResult(int truck)
	{
		try
		{
			return
			(from x in allResults where x.truck == truck select x).Last(); 
		}
		catch(Exception)
		{
			return    new DragResult();
		}
	}
	/// <summary>
	/// The largest split total counts as the worst. An empty list gives a new DragResult, but a
	/// list without this truck gives null.
	/// </summary>
	public DragResult FindWorstResult(int truck)
	{
		if(allResults == null || allResults.Count == 0)
				return  new DragResult();

		DragResult worst = null;
		float time = float.MinValue;
		
		foreach(DragResult r in allResults)
		{	
			if(r.truck == truck)
			if(r.splitTotal>time)
			{
				time = r.splitTotal;
				worst = r;
			}
		}
		
		return worst;
	}
	/// <summary>
	/// Lowest split total; null when there are no results or none for this truck.
	/// </summary>
	public DragResult FindBestResult(int truck)
	{
		if(allResults == null || allResults.Count == 0)
				return  null;

		DragResult best = null;
		float time = float.MaxValue;
		
		foreach(DragResult r in allResults)
		{	
			if(r.truck == truck)
			if( r.splitTotal<time)
			{
				time = r.splitTotal;
				best= r;
			}
		}
		
		return best;
	}
	
	
	
	/// <summary>
	/// Ranks the round's results and writes the losing trucks into results.positions at their rank
	/// index. After Elimination, ranks are by time alone and places 9 onward are written. In later
	/// rounds winners rank before losers, each group by time, and only the bottom half is written,
	/// except in the final, where both places are. With 16 first-round results that fills slots
	/// 8–15, then an eight-result round fills 4–7, a four-result round 2–3 and the final 0–1. Each
	/// slot therefore holds overall place minus one.
	/// </summary>
	public void RoundPositions(FixtureRoundType round)
	{
		List<DragResult> leaderList = new List<DragResult>();
		List<DragResult> notLeaderList = new List<DragResult>();
		List<DragResult> sortedResults = new List<DragResult>();
		
		if(round == FixtureRoundType.Elimination)
		{
			// Reassigning dragResults here leaves it sorted fastest first for the seeding in
			// SetEntrants.
			dragResults = dragResults.OrderBy(o => o.splitTotal).ToList();	
			sortedResults = dragResults;
		}
		else
		{
			//in the following rounds we eliminate half the entrants
			foreach(DragResult result in dragResults)
			{
				if(result.leader)
					leaderList.Add (result);
				else
					notLeaderList.Add (result);
			}
		
			leaderList = leaderList.OrderBy(o => o.splitTotal).ToList();
			notLeaderList = notLeaderList.OrderBy(o => o.splitTotal).ToList();
			
			sortedResults.AddRange (leaderList);
			sortedResults.AddRange (notLeaderList);
		}
		// Integer half: with 8 results, ranks from index 4 on are eliminated.
		int halfWay = sortedResults.Count/2;
		
		for(int i = 0; i<sortedResults.Count; i++)
		{
			// position is the rank within this round only.
			sortedResults[i].position = i+1;
		
			if(round!=FixtureRoundType.Elimination)
			{
                if (i >= halfWay || round == FixtureRoundType.Finals)
                {
                    results.positions[i] = sortedResults[i].truck;
                  
                }
			}
			else
			{
				if(i >= 8)
				{
					results.positions[i] = sortedResults[i].truck;
				}
			}			
		}

    }

    /// <summary>
    /// Refills the queue with the qualifiers of the round just finished.
    /// </summary>
    private void SetEntrants(FixtureRoundType round)
    {           
        // Seeds the eight fastest results as 1 v 8, 2 v 7, 3 v 6 and 4 v 5, relying on dragResults
        // being sorted fastest first, as RoundPositions leaves it after an Elimination round.
        if(round == FixtureRoundType.Quarter)
        {
            roundEntrants.Enqueue(new Entrant(dragResults[0].truck, dragResults[0].isPlayer));
            roundEntrants.Enqueue(new Entrant(dragResults[7].truck, dragResults[7].isPlayer));

            roundEntrants.Enqueue(new Entrant(dragResults[1].truck, dragResults[1].isPlayer));
            roundEntrants.Enqueue(new Entrant(dragResults[6].truck, dragResults[6].isPlayer));

            roundEntrants.Enqueue(new Entrant(dragResults[2].truck, dragResults[2].isPlayer));
            roundEntrants.Enqueue(new Entrant(dragResults[5].truck, dragResults[5].isPlayer));

            roundEntrants.Enqueue(new Entrant(dragResults[3].truck, dragResults[3].isPlayer));
            roundEntrants.Enqueue(new Entrant(dragResults[4].truck, dragResults[4].isPlayer));

        }
        else
        {
            List<DragResult> fromList = dragResults.ToList(); 
            List<DragResult> toList = new List<DragResult>();

            // Results sit in pairs as SetPair added them, so i and i+1 are one race. The lower
            // total goes through, and on equal totals the second entrant does.
            for(int i = 0; i<fromList.Count; i += 2)
            {
                if(fromList[i].splitTotal<fromList[i+1].splitTotal)
                {
                    toList.Add (fromList[i]);
                }
                else
                {
                    toList.Add (fromList[i+1]);
                }
            }

            foreach(DragResult result in toList)
            {
                roundEntrants.Enqueue(new Entrant(result.truck, result.isPlayer));
            }
        }

	}
	
}
