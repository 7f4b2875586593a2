/*
 * Checks saved progress through the same Database calls the game makes, with GameHarness booting
 * the game to its main menu so the data is open. Each test starts on an empty data folder.
 * Boot(false) starts the game again on the folder already in use, so what the last run wrote is
 * read back, topped up or repaired on that reopen. Database and the play-services platform are
 * shared statics; tests can rely on that only because GameHarness turns off parallel test runs.
 */
using System.Linq;
using GameEntities;
using GooglePlayGames;
using Xunit;

/// <summary>
/// Saved progress: the database as the game calls it, opened by the boot and reopened by a restart.
/// </summary>
public class DatabaseTests
{
	// A boot on a new data folder, or again on the same one.
	static void Boot(bool newData = true)
	{
		if (newData)
			GameHarness.NewDataFolder();
		// Start's default boot steps frames until the main menu is open with no mode pending, so
		// the database is loaded by the time this returns.
		GameHarness.Start();
	}

	static bool Reported(string achievement)
	{
		return PlayGamesPlatform.Instance.Progress.ContainsKey(achievement);
	}

	static void FullPower(int truck)
	{
		// Types 0 to 4, each at index 4: one top part per upgrade type attached to the truck,
		// which the next test treats as full power.
		for (int type = 0; type < 5; type++)
		{
			UpgradeInfo upgrade;
			Database.Upgrade(type, 4, out upgrade);
			Database.SetAttachedUpgrade(truck, upgrade.OID, upgrade.type, upgrade.index);
		}
	}

	[Fact]
	public void ProgressIsKeptAcrossARestart()
	{
		Boot();
		int firstBootFrames = UnityEngine.Time.frameCount;
		SystemProperty property;
		Assert.Equal(150000, Database.Profile.cash);
		Assert.True(Database.GetSystemProperty(Database.SystemPropertyEnum.SoundVolume, out property));
		Assert.Equal(1f, property.valFloat);

		// Cash spent while no truck is owned is made up to 150,000 at the next open.
		Database.Profile.AddCash(-100000);
		Database.Save();
		Boot(false);
		// 100,000 was spent from 150,000 with no truck bought, so the reopen restores the full
		// 150,000.
		Assert.Equal(150000, Database.Profile.cash);
		// The performance check (two seconds of frames) is skipped on the second boot.
		Assert.True(UnityEngine.Time.frameCount < firstBootFrames - 100, firstBootFrames + " then " + UnityEngine.Time.frameCount);

		// From here truck 3 is owned, so the top-up no longer applies: 150,000 less 100,000 reads
		// back as 50,000 after the next boot.
		Database.SetUnlockedTruck(3);
		Database.Profile.AddCash(-100000);
		Database.SetSystemProperty(Database.SystemPropertyEnum.MusicVolume, 0.25f);
		Database.SetSystemProperty(Database.SystemPropertyEnum.VibrationEnabled, false);
		UpgradeInfo engine;
		// The horsepower checked after the restart, 324 + 50, depends on this engine part staying
		// attached to truck 3.
		Database.Upgrade(UpgradeType.Engine, 2, out engine);
		Database.SetAttachedUpgrade(3, engine.OID, engine.type, engine.index);
		Database.SetUnlockedLevel(2);
		Database.SetDragScore(new DragResult { level = 2, splitTotal = 11.5f });
		Database.SetFreestyleScore(new FreestyleResult { level = 2, points = 900 });
		Database.Save();

		Boot(false);
		TruckInfo[] trucks;
		LevelInfo[] levels;
		DragResult drag;
		FreestyleResult freestyle;
		Assert.Equal(50000, Database.Profile.cash);
		Assert.True(Database.FindUnlockedTrucks(out trucks));
		Assert.Equal(new[] { 3 }, trucks.Select(t => t.OID));
		Assert.True(Database.GetSystemProperty(Database.SystemPropertyEnum.MusicVolume, out property));
		Assert.Equal(0.25f, property.valFloat);
		Assert.False(Vibration.vibration);
		Assert.Equal(324 + 50, Database.FindTruckHorsePower(3));
		Assert.True(Database.FindUnlockedLevels(out levels));
		Assert.Equal(new[] { 1, 2 }, levels.Select(l => l.OID));
		Assert.True(Database.GetDragScore(2, out drag));
		Assert.Equal(11.5f, drag.splitTotal);
		Assert.True(Database.GetFreestyleScore(2, out freestyle));
		Assert.Equal(900, freestyle.points);
	}

	[Fact]
	public void UnlocksReportOwn5Own1000AndLevelsAtTheirThresholds()
	{
		Boot();
		// With no truck unlocked yet, the last one bought is truck 1.
		TruckInfo last;
		Assert.True(Database.FindLastTruckPurchased(false, out last));
		Assert.Equal(1, last.OID);
		// Trucks 1 to 4, then 4 again: the repeat doesn't count as a fifth truck, so own5 waits
		// for truck 5.
		for (int truck = 1; truck <= 4; truck++)
			Database.SetUnlockedTruck(truck);
		Database.SetUnlockedTruck(4);
		Assert.False(Reported("own5"));
		Database.SetUnlockedTruck(5);
		Assert.True(Reported("own5"));

		// Truck 25 (500 hp) at full power has exactly 1000 hp, which is not over 1000; truck 26 (508 hp) is.
		FullPower(25);
		Assert.Equal(1000, Database.FindTruckHorsePower(25));
		Assert.False(Reported("own1000"));
		FullPower(26);
		Assert.True(Reported("own1000"));
		// A truck unlocked with the others (unlock everything) is the last one bought.
		Database.SetUnlockedTruckSkipHorsePower(30);
		Database.FindLastTruckPurchased(false, out last);
		Assert.Equal(30, last.OID);

		LevelInfo[] levels;
		// Level 1 starts unlocked, so this loop leaves exactly one level locked: with 24 levels,
		// say, it unlocks 2 to 23 and the list holds 23.
		for (int level = 2; level < DatabaseAssets.AllLevels.Count; level++)
			Database.SetUnlockedLevel(level);
		Database.FindUnlockedLevels(out levels);
		Assert.Equal(DatabaseAssets.AllLevels.Count - 1, levels.Length);
		Assert.False(Reported("levels"));
		// The last level's number equals the level count; the call returns true for a new unlock
		// and false when the level is already unlocked.
		Assert.True(Database.SetUnlockedLevel(DatabaseAssets.AllLevels.Count));
		Assert.False(Database.SetUnlockedLevel(DatabaseAssets.AllLevels.Count));
		// The achievement is sent at the last unlock and when the unlocked levels are next read (the main menu reads them when it opens).
		Database.FindUnlockedLevels(out levels);
		Assert.Equal(DatabaseAssets.AllLevels.Count, levels.Length);
		Assert.True(Reported("levels"));
	}

	[Fact]
	public void BestResultsAndReportedScoresAreKept()
	{
		Boot();
		DragResult drag;
		FreestyleResult freestyle;
		float total;
		// Only the lowest split total per level is kept: 12, then 11, then 11.5 leaves 11.
		Database.SetDragScore(new DragResult { level = 1, splitTotal = 12f });
		Database.SetDragScore(new DragResult { level = 1, splitTotal = 11f });
		Database.SetDragScore(new DragResult { level = 1, splitTotal = 11.5f });
		Database.SetDragScore(new DragResult { level = 2, splitTotal = 13f });
		Assert.True(Database.GetDragScore(1, out drag));
		Assert.Equal(11f, drag.splitTotal);
		Assert.False(Database.GetDragScore(3, out drag));
		// Totals the kept times in milliseconds: 11 s for level 1 plus 13 s for level 2 gives
		// 24,000.
		Database.GetTotalDragTime(out total);
		Assert.Equal(24000f, total);

		// A higher score returns true and a lower one false; an equal score also returns true and
		// replaces the row, which is how the truck becomes 7.
		Assert.True(Database.SetFreestyleScore(new FreestyleResult { level = 1, points = 800 }));
		Assert.False(Database.SetFreestyleScore(new FreestyleResult { level = 1, points = 500 }));
		Assert.True(Database.SetFreestyleScore(new FreestyleResult { level = 1, points = 800, truck = 7 }));
		Assert.True(Database.GetFreestyleScore(1, out freestyle));
		Assert.Equal(7, freestyle.truck);
		// A zero-point result isn't kept, so level 2 has no score and the total is level 1's 800
		// alone.
		Database.SetFreestyleScore(new FreestyleResult { level = 2 });
		Assert.False(Database.GetFreestyleScore(2, out freestyle));
		Database.GetTotalFreestylePoints(out total);
		Assert.Equal(800f, total);

		// The report queue keeps one score per board (here the lowest time) and one of each achievement.
		Assert.True(Database.AddReportScore(new ReportScore { key = "drag_1", value = 12400 }, true));
		// 11,900 replaces 12,400 as the lower time; 12,000 is then rejected for not beating
		// 11,900.
		Assert.True(Database.AddReportScore(new ReportScore { key = "drag_1", value = 11900 }, true));
		Assert.False(Database.AddReportScore(new ReportScore { key = "drag_1", value = 12000 }, true));
		Assert.True(Database.AddReportAchievement(new ReportAchievement { key = "own5" }));
		Assert.False(Database.AddReportAchievement(new ReportAchievement { key = "own5" }));
		ReportScore[] scores;
		Database.GetReportScores(out scores);
		Assert.Equal(11900, scores.Single().value);
	}

	[Fact]
	public void ChampionshipPointsGoToFinishersInOrder()
	{
		Boot();
		ChampionshipInfo championship;
		ChampionshipResults results;
		ChampionshipEntrant[] entrants;
		ChampionshipProgress progress;
		Database.Championship(1, out championship);
		// The constructor's side effect is what is read next: an unfinished season for
		// championship 1 with 12 entrants.
		new GameModeChampionship(championship);
		Assert.True(Database.FindUnfinishedChampionship(1, out results));
		Assert.True(Database.FindChampionshipEntrants(results.OID, out entrants));
		Assert.Equal(12, entrants.Length);
		int player = Database.Profile.truck;
		int[] order = entrants.Select(e => e.truck).OrderBy(t => t == player ? 0 : 1).ThenBy(t => t).ToArray();

		// Results go by ref so the advanced nextEvent, 1 after the first event, is seen here.
		Database.AddChampionshipResults(ref results, order);
		Assert.Equal(1, results.nextEvent);
		Database.FindChampionshipEntrants(results.OID, out entrants);
		// Entrants come back ranked by points, and after one event each holds the points for its
		// finishing place.
		Assert.Equal(order, entrants.Select(e => e.truck));
		Assert.Equal(championship.points, entrants.Select(e => e.points));

		// Second event: the player fourth gets 8 points and no stars; the first event's three stars stay.
		int[] second = order.Skip(1).Take(3).Concat(new[] { player }).Concat(order.Skip(4)).ToArray();
		Database.AddChampionshipResults(ref results, second);
		Database.FindChampionshipEntrants(results.OID, out entrants);
		Assert.Equal(championship.points[0] + championship.points[3], entrants.Single(e => e.truck == player).points);
		Database.GetChampionshipProgress(1, out progress);
		Assert.Equal(new[] { 3, 0 }, progress.events.Take(2));
		Assert.True(Database.FindUnfinishedChampionship(1, out results));
		Assert.Equal(2, results.nextEvent);

		// Entrants ranked against catalogue order, one on a truck the catalogue lacks: each truck gets its own difficulty.
		ChampionshipResults season = new ChampionshipResults(2);
		Database.StoreObject(season);
		foreach (int truck in new[] { 1, 2, 3, 999 })
			Database.StoreObject(new ChampionshipEntrant(season.OID, truck) { points = truck, difficulty = truck / 10f });
		TruckInfo[] trucks;
		Assert.True(Database.FindChampionshipEntrants(season.OID, out trucks));
		Assert.Equal(3, trucks.Length);
		Assert.All(trucks, t => Assert.Equal(t.OID / 10f, t.difficulty));
		// trucks[0] is read from the first array before the call replaces it; that truck is left
		// out, giving two.
		Assert.True(Database.FindChampionshipEntrants(season.OID, out trucks, trucks[0]));
		Assert.Equal(2, trucks.Length);
		Assert.All(trucks, t => Assert.Equal(t.OID / 10f, t.difficulty));
	}

	[Fact]
	public void RivalsAreDrawnFromTheWholeCatalogueButTheKeptOut()
	{
		Boot();
		TruckInfo[] catalogue, rivals;
		Database.Trucks(out catalogue);
		TruckInfo player = catalogue[0];
		var drawn = new System.Collections.Generic.HashSet<int>();
		for (int i = 0; i < 100; i++)
		{
			Database.Trucks(11, true, player, out rivals);
			Assert.Equal(11, rivals.Take(11).Select(t => t.OID).Distinct().Count());
			Assert.Same(player, rivals[11]);
			drawn.UnionWith(rivals.Take(11).Select(t => t.OID));
		}
		// The last catalogue truck must turn up at least once, so the draws reach the end of the
		// catalogue; the player and the listed trucks never do.
		Assert.Contains(catalogue.Last().OID, drawn);
		Assert.DoesNotContain(player.OID, drawn);
		Assert.Empty(drawn.Intersect(new[] { 43, 44, 45, 46, 49, 50, 54 }));
	}

	[Fact]
	public void ReopeningRepairsDuplicateRows()
	{
		Boot();
		// After the reopen only the level-1 time of 11 s is left: neither 12 s nor the level-2
		// time of 0.3 s survives.
		Database.SetDragScore(new DragResult { level = 1, splitTotal = 11f });
		Database.SetDragScore(new DragResult { level = 1, splitTotal = 12f });
		Database.SetDragScore(new DragResult { level = 2, splitTotal = 0.3f });
		// StoreObject is called directly rather than SetFreestyleScore, giving two level-1 rows;
		// the reopen keeps the 800 and drops the 500 and the zero-point level-2 row.
		Database.StoreObject(new FreestyleResult { level = 1, points = 500 });
		Database.StoreObject(new FreestyleResult { level = 1, points = 800 });
		Database.StoreObject(new FreestyleResult { level = 2, points = 0 });
		int upgrades = Database.SIAQODB.Count<UpgradeUnlocked>();
		UpgradeUnlocked duplicate = new UpgradeUnlocked(1, 6, 0, 1);
		Database.SIAQODB.StartBulkInsert(typeof(UpgradeUnlocked));
		// Brings the table to 501 rows: with 20 rows before, say, 481 copies of one unlock are
		// added.
		for (int i = 0; i < 500 - upgrades + 1; i++)
		{
			// A zero OID makes each store add a new row instead of writing over the copy just
			// stored.
			duplicate.OID = 0;
			Database.StoreObject(duplicate);
		}
		Database.SIAQODB.EndBulkInsert(typeof(UpgradeUnlocked));

		Boot(false);
		Assert.Equal(new[] { 11f }, Database.SIAQODB.Query<DragResult>().Select(d => d.splitTotal));
		Assert.Equal(new[] { 800 }, Database.SIAQODB.Query<FreestyleResult>().Select(f => f.points));
		// The copies collapse to one, leaving the original rows plus a single extra.
		Assert.Equal(upgrades + 1, Database.SIAQODB.Count<UpgradeUnlocked>());
	}
}
