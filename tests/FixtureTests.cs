using System.Linq;
using GameEntities;
using UnityEngine;
using Xunit;

/// <summary>
/// The knockout draw of a drag event, run as GameModeDrag runs it: pairs drawn, heats recorded.
/// </summary>
public class FixtureTests
{
	static Fixture NewFixture(int player)
	{
		GameHarness.Boot();
		LevelInfo level;
		Database.Level(1, out level);
		LevelInfo.Current = level;
		TruckInfo[] trucks;
		Database.Trucks(Enumerable.Range(1, 12).ToArray(), out trucks);
		return new Fixture(Fixture.CreateEntrants(trucks.Where(t => t.OID != player).ToArray(), trucks.Single(t => t.OID == player)), 1, 0);
	}

	// Truck n runs 10 + n/10 seconds, half a second slower each round; its score is 100 n.
	static Fixture.FixtureEvent Race(Fixture fixture, TruckInfo one, TruckInfo two)
	{
		float round = (int)fixture.Round * 0.5f;
		return fixture.SetPair(new[] { 3f, 3f, 4f + round + one.OID * 0.1f }, new[] { 3f, 3f, 4f + round + two.OID * 0.1f }, one.OID * 100, two.OID * 100, 0.2f, 0.3f);
	}

	[Fact]
	public void KnockoutOfTwelveSeedsRoundsAndPlacesEveryTruck()
	{
		Fixture fixture = NewFixture(2);
		Assert.Equal(12, fixture.RoundEntrants.Length);
		Assert.Null(Fixture.CreateEntrants(DatabaseAssets.AllTrucks.Take(2).ToArray(), DatabaseAssets.AllTrucks[2]));
		Assert.False(fixture.HasResults);
		float[] split = LevelInfo.Current.minSplit;
		float fallback = Mathf.Round(split[0] * 2) + Mathf.Round(split[1] * 2) + Mathf.Round(split[2] * 2);
		Assert.Equal(fallback, fixture.FindBestResultScore(2));
		int[] heats = new int[4];
		while (fixture.Round != FixtureRoundType.Finished)
		{
			TruckInfo one, two;
			FixtureRoundType round = fixture.Round;
			bool player = fixture.GetPair(out one, out two);
			Assert.Equal(player, one.OID == 2 || two.OID == 2);
			Assert.True(!player || one.OID == 2, "the player is put first");
			TruckInfo early, late;
			Assert.False(fixture.GetPair(out early, out late), "a second pair before the first is raced");
			Assert.Null(early);
			heats[(int)round]++;
			Fixture.FixtureEvent evt = Race(fixture, one, two);
			Assert.Equal(fixture.Round == FixtureRoundType.Finished ? Fixture.FixtureEvent.Finished : fixture.Round != round ? Fixture.FixtureEvent.NextRound : Fixture.FixtureEvent.NextPair, evt);
			if (round == FixtureRoundType.Elimination && evt == Fixture.FixtureEvent.NextRound)
				// The fastest eight go through, seeded 1 v 8, 2 v 7, 3 v 6, 4 v 5.
				Assert.Equal(new[] { 1, 8, 2, 7, 3, 6, 4, 5 }, fixture.RoundEntrants.Select(e => e.truck));
		}
		Assert.Equal(new[] { 6, 4, 2, 1 }, heats);

		// 1 and 2 meet in a semi-final, so 2 places third behind the other finalist, 3.
		Assert.Equal(new[] { 1, 3, 2, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, fixture.Results.positions);
		Assert.True(fixture.NextRoundContains(1));
		Assert.Equal(3, fixture.FindOverallPosition(2));
		Assert.Equal(12, fixture.FindOverallPosition(40));
		Assert.Equal(1, fixture.fastestDrag);
		Assert.Equal(12, fixture.biggestScore);

		// The player raced the elimination (10.2 s), a quarter-final (10.7 s) and a semi-final (11.2 s).
		Assert.Equal(10.2f, fixture.FindBestResult(2).Total, 3);
		Assert.Equal(11.2f, fixture.FindWorstResult(2).Total, 3);
		Assert.Equal(11.2f, fixture.FindLastResult(2).Total, 3);
		Assert.Equal(10.7f, fixture.FindAverageResult(2), 3);
		// A truck that did not race: no worst result, an empty last one, a best made from the level's minimum splits.
		Assert.Null(fixture.FindWorstResult(40));
		Assert.Equal(0f, fixture.FindLastResult(40).Total);
		Assert.Equal(fallback, fixture.FindBestResultScore(40));
		DragResult best;
		Assert.True(Database.GetDragScore(1, out best));
		Assert.Equal(10.2f, best.splitTotal, 3);
		Assert.All(Database.SIAQODB.Query<DragResult>(), r => Assert.Equal(2, r.truck));
	}
}
