/*
 * Plays the race modes end to end on a fresh save: each test boots, buys truck 1 with the store's
 * taps, enters a drag, freestyle or practice mode through GameHarness, and drives by setting input
 * axes while game frames run. Axes keep their value until set again, so tests reset Vertical to 0
 * where a later step must start without throttle. Checks read mode states, screen texts, cash,
 * unlocked levels, platform scores and the player truck's position, which stands still while the
 * game is paused or the lights are on.
 */
using System.Linq;
using GameEntities;
using UnityEngine;
using Xunit;

/// <summary>
/// The race jobs, from a boot with truck 1 bought: the drag event (8), the freestyle event (9),
/// practice (10), the pause menu (13) and photo mode (14). The player drives with the Vertical axis.
/// </summary>
public class RaceJobTests
{
	/// <summary>A boot on a new data folder with truck 1 bought.</summary>
	static void Boot()
	{
		GameHarness.Boot();
		// These taps buy truck 1; the later checks on truck 1's position, parts and placing rely
		// on it being the player's truck.
		GameHarness.Tap("buyButton");
		GameHarness.Tap("confirm_yes");
	}

	/// <summary>
	/// Read again on each use, since a restart builds a new player truck.
	/// </summary>
	static CarController Truck { get { return Generator.Trucks.PlayerTruck; } }

	static bool LevelUnlocked(int level)
	{
		LevelInfo[] levels;
		Database.FindUnlockedLevels(out levels);
		return levels.Any(l => l.OID == level);
	}

	/// <summary>Taps on through the results screens until the state is one of the given.</summary>
	static void TapUntil(GameModeDrag drag, params GameModeDrag.GameModeDragState[] states)
	{
		// At most six taps, then the assertion fails if none of the states was reached.
		for (int i = 0; i < 6 && !states.Contains(drag.State); i++)
			GameHarness.Tap(null);
		Assert.Contains(drag.State, states);
	}

	/// <summary>The best parts on truck 1 (808 hp), so that every live heat is the player's.</summary>
	static void FitBestParts()
	{
		// Attaches parts by the fixed OIDs 21 + type at index 4, rather than looking each one up
		// as DatabaseTests.FullPower does.
		for (int type = 0; type < 5; type++)
			Database.SetAttachedUpgrade(1, 21 + type, type, 4);
	}

	/// <summary>Drives every live heat of the event from the lights to the results, then taps on.</summary>
	static void WinEvent(GameModeDrag drag)
	{
		UIEndDragRace race = (UIEndDragRace)UnityEngine.Object.FindObjectOfType(typeof(UIEndDragRace));
		int heats = 0;
		while (drag.State != GameModeDrag.GameModeDragState.FinalShown)
		{
			// Each heat: wait for the lights, check the truck held still through them, drive to
			// the finish, then release the throttle so the next lights start with none.
			GameHarness.Until(() => drag.State == GameModeDrag.GameModeDragState.Lights, 5);
			Vector3 start = Truck.transform.position;
			GameHarness.Until(() => drag.State == GameModeDrag.GameModeDragState.Dragging, 10);
			Assert.Equal(start, Truck.transform.position);
			Input.SetAxis("Vertical", 1);
			GameHarness.Until(() => drag.State == GameModeDrag.GameModeDragState.DragFinished, 20);
			Input.SetAxis("Vertical", 0);
			heats++;
			Assert.Equal("YOU WON!", race.winlose.Text);
			Assert.NotEqual("00.000", race.playerReaction.Text);
			Assert.NotEqual("00.000", race.playerSplit3.Text);
			TapUntil(drag, GameModeDrag.GameModeDragState.Lights, GameModeDrag.GameModeDragState.FinalShown);
		}
		// A player who wins every heat races once per round: elimination, quarter-final,
		// semi-final and final.
		Assert.Equal(4, heats);
		Assert.Equal(FixtureRoundType.Finished, drag.fixture.Round);
		Assert.Equal(1, drag.fixture.FindOverallPosition(1));
	}

	[Fact]
	public void DragEventWonHeatByHeatPaysAndUnlocksTheNextLevel()
	{
		Boot();
		FitBestParts();
		int cash = Database.Profile.cash;
		GameModeDrag drag = new GameModeDrag(1, true);
		GameHarness.Enter(drag);
		Assert.Equal(12, drag.fixture.Entrants.Count);
		WinEvent(drag);
		DragResult best = drag.fixture.FindBestResult(1);
		Assert.True(best.reactionTime > 0);
		Assert.Equal(best.splits.Sum(), best.splitTotal, 3);

		// Winnings, then any sponsor awards; repairs can take at most half the prize.
		GameHarness.Seconds(5);
		Assert.True(Database.Profile.cash >= cash + LevelInfo.Current.positionEarnings[0] / 2);
		Assert.True(LevelUnlocked(2));
		GameHarness.Tap(null);
		// confirm_ok closes the prompt that follows a new level unlock; on the last level no
		// prompt comes, as the next test shows.
		GameHarness.Tap("confirm_ok");
		GameHarness.Until(() => GameHarness.Machine.Mode is GameModeGarage, 10);
	}

	[Fact]
	public void DragBoostWindowClosesInTheHeatAfterABoost()
	{
		Boot();
		FitBestParts();
		GameModeDrag drag = new GameModeDrag(1, true);
		GameHarness.Enter(drag);
		GameHarness.Until(() => drag.State == GameModeDrag.GameModeDragState.Dragging, 10);
		Input.SetAxis("Vertical", 1);
		GameHarness.Frames(1);
		// Throttle on the first frame of green doubles the power multiplier.
		Assert.Equal(2f, Truck.drivetrain.powerMultiplier);
		GameHarness.Until(() => drag.State == GameModeDrag.GameModeDragState.DragFinished, 20);
		Input.SetAxis("Vertical", 0);
		TapUntil(drag, GameModeDrag.GameModeDragState.Lights);

		// The next heat: a throttle held half a second after green gets no boost.
		GameHarness.Until(() => drag.State == GameModeDrag.GameModeDragState.Dragging, 10);
		GameHarness.Seconds(0.5f);
		Assert.False(drag.addingBoost);
		Input.SetAxis("Vertical", 1);
		GameHarness.Frames(2);
		Input.SetAxis("Vertical", 0);
		Assert.Equal(1f, Truck.drivetrain.powerMultiplier);
	}

	[Fact]
	public void DragWinOnTheLastLevelLeavesForTheGarageWithoutAnUnlockPrompt()
	{
		Boot();
		FitBestParts();
		// Level 24 must be unlocked to enter it; one tap after the final goes straight to the
		// garage, with no confirm_ok.
		Database.SetUnlockedLevel(24);
		GameModeDrag drag = new GameModeDrag(24, true);
		GameHarness.Enter(drag);
		WinEvent(drag);
		GameHarness.Tap(null);
		GameHarness.Until(() => GameHarness.Machine.Mode is GameModeGarage, 10);
	}

	[Fact]
	public void DragHeatWithoutThrottleEndsAtSixtySecondsAndTheTruckIsOut()
	{
		Boot();
		int cash = Database.Profile.cash;
		// Scores the platform has received so far; only those added after before are checked.
		var scores = GooglePlayGames.PlayGamesPlatform.Instance.Scores;
		int before = scores.Count;
		GameModeDrag drag = new GameModeDrag(1, true);
		GameHarness.Enter(drag);
		GameHarness.Until(() => drag.State == GameModeDrag.GameModeDragState.Dragging, 10);
		float go = Time.time;
		// The heat stops itself 60 s after green, within the 59.9 to 60.2 s window checked next.
		GameHarness.Until(() => drag.State == GameModeDrag.GameModeDragState.DragFinished, 65);
		Assert.InRange(Time.time - go, 59.9f, 60.2f);
		UIEndDragRace race = (UIEndDragRace)UnityEngine.Object.FindObjectOfType(typeof(UIEndDragRace));
		Assert.Equal("DNF", race.playerTime.Text);
		Assert.Equal("YOU LOST!", race.winlose.Text);

		// Out in qualifying: the rest of the event is run without the player.
		TapUntil(drag, GameModeDrag.GameModeDragState.ShowQualify);
		Assert.False(drag.fixture.NextRoundContains(1));
		TapUntil(drag, GameModeDrag.GameModeDragState.FinalShown);
		Assert.Equal(FixtureRoundType.Finished, drag.fixture.Round);
		Assert.Equal(12, drag.fixture.FindOverallPosition(1));
		Assert.Equal(0.95f, DragDifficulty.Get("1"), 3);
		// The level's best and the total are reported once each.
		Assert.Equal(new[] { "drag_1", "total_drag" }, scores.Skip(before).Select(s => s.Key));
		// A DNF is reported as 60,000, the 60 s cut-off in milliseconds, as DatabaseTests' 24,000
		// stands for 24 s.
		Assert.Equal(60000, scores[before].Value);

		GameHarness.Seconds(5);
		// Twelfth place earns nothing and leaves level 2 locked.
		Assert.Equal(cash, Database.Profile.cash);
		Assert.False(LevelUnlocked(2));
		GameHarness.Tap(null);
		GameHarness.Until(() => GameHarness.Machine.Mode is GameModeGarage, 10);
	}

	[Fact]
	public void FreestyleTimedRunBeatsTheRivalsPaysKeepsTheScoreAndUnlocksTheNextLevel()
	{
		Boot();
		int cash = Database.Profile.cash;
		GameModeFreestyle freestyle = new GameModeFreestyle(1, false);
		GameHarness.Enter(freestyle);
		// A tap during the opening camera pans goes straight to the Freestyle state.
		GameHarness.Until(() => GameModeFreestyle.State == GameModeFreestyle.GameModeFreestyleState.StartingCameras, 5);
		GameHarness.Tap(null);
		Assert.Equal(GameModeFreestyle.GameModeFreestyleState.Freestyle, GameModeFreestyle.State);

		// The throttle is held from the start, but the truck waits for the lights.
		Input.SetAxis("Vertical", 1);
		Input.SetAxis("Horizontal", 0.5f);
		Vector3 start = Truck.transform.position;
		// Throttle and steering are held through the 1.5 s of lights without moving the truck.
		GameHarness.Seconds(1.5f);
		Assert.Equal(start, Truck.transform.position);
		GameHarness.Until(() => Truck.transform.position != start, 5);
		float go = Time.time;

		// At the end of the time (the count-down stops once it reads below zero whole seconds) the
		// photo screen comes first.
		GameHarness.Until(() => GameModeFreestyle.State == GameModeFreestyle.GameModeFreestyleState.Screenshot, 65);
		Assert.InRange(Time.time - go, LevelInfo.Current.allowedTime, LevelInfo.Current.allowedTime + 1.1f);
		// The photo screen pauses the game; back leaves it and the score is added.
		Assert.True(GameModeMachine.IsPaused);
		GameHarness.Tap("back");
		GameHarness.Until(() => GameModeFreestyle.State == GameModeFreestyle.GameModeFreestyleState.AddingScore, 2);

		int points = Truck.TrickController.Total;
		// The run's trick total is checked to be above the level's maxFreestyleScore, and with it
		// the player is placed first and saved as the level's best, in position 1.
		Assert.True(points > LevelInfo.Current.maxFreestyleScore);
		UIEndPositions positions = ((UIEndScreen)UnityEngine.Object.FindObjectOfType(typeof(UIEndScreen))).positions;
		Assert.Equal("1st", positions.item[0].position.Text);
		Assert.Equal(Truck.TruckInfo.displayName, positions.item[0].score.Text);
		// With the player in the top row, the separate first-place row stays hidden; in the
		// forfeit test below it shows the winner.
		Assert.False(positions.first.gameObject.activeSelf);
		FreestyleResult best;
		Assert.True(Database.GetFreestyleScore(1, out best));
		Assert.Equal(points, best.points);
		Assert.Equal(1, best.position);

		GameHarness.Seconds(5);
		// Strictly more than half the first prize, where the drag event only needs at least half.
		Assert.True(Database.Profile.cash > cash + LevelInfo.Current.positionEarnings[0] / 2);
		Assert.True(LevelUnlocked(2));
		GameHarness.Tap(null);
		GameHarness.Tap("confirm_ok");
		GameHarness.Until(() => GameHarness.Machine.Mode is GameModeGarage, 10);
	}

	[Fact]
	public void PracticeRunsUntimedPausesRestartsAndEndsInTheGarage()
	{
		Boot();
		GameModePractice practice = new GameModePractice(1, false);
		GameHarness.Enter(practice);
		// Return skips the intro and does not pause; Cancel pauses.
		GameHarness.Key(KeyCode.Return);
		Assert.Equal(GameModePractice.GameModePracticeState.Freestyle, GameModePractice.state);
		Assert.False(UIPause.IsPaused);
		Assert.False(UITrick.Instance.timer.Visibility);
		Input.SetAxis("Vertical", 1);
		Vector3 start = Truck.transform.position;
		GameHarness.Until(() => Truck.transform.position != start, 8);

		// No time limit: still driving a minute and more later.
		GameHarness.Seconds(61);
		Assert.Same(practice, GameHarness.Machine.Mode);
		Assert.Equal(GameModePractice.GameModePracticeState.Freestyle, GameModePractice.state);

		GameHarness.Key(KeyCode.Escape);
		Assert.True(UIPause.Visible);
		// Restart makes a new practice mode; the truck is back at its starting spot and the game
		// is not paused.
		GameHarness.Tap("restart");
		GameHarness.Until(() => GameHarness.Machine.Mode is GameModePractice && GameHarness.Machine.Mode != practice, 10);
		Assert.False(UIPause.IsPaused);
		Assert.Equal(start, Truck.transform.position);

		// Past the intro, the on-screen pause button, then end_run leaves for the garage.
		GameHarness.Tap(null);
		GameHarness.Tap("ButtonPause");
		GameHarness.Tap("end_run");
		GameHarness.Until(() => GameHarness.Machine.Mode is GameModeGarage, 10);
	}

	[Fact]
	public void PracticeTapBeforeTheFirstPanBeginsTheRunOnce()
	{
		Boot();
		// The first practice run of a start: the state is still its default.
		GameModePractice.state = GameModePractice.GameModePracticeState.StartingCameras;
		GameHarness.Machine.Mode = new GameModePractice(1, false);
		// Setting Mode only asks for the switch; frames run until the new mode is current.
		while (!(GameHarness.Machine.Mode is GameModePractice))
			GameHarness.Frames(1);
		GameHarness.Tap(null);
		GameHarness.Seconds(10);
		Assert.Equal(GameModePractice.GameModePracticeState.Freestyle, GameModePractice.state);
		// One tap and ten seconds later the run is under way and exactly one UILightSimple exists,
		// so beginning the run made one set of lights.
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(UILightSimple)));
	}

	[Fact]
	public void PauseMenuStopsTheHeatOpensOptionsResumesAndLeavesForTheMainMenu()
	{
		Boot();
		GameModeDrag drag = new GameModeDrag(1, true);
		GameHarness.Enter(drag);
		GameHarness.Until(() => drag.State == GameModeDrag.GameModeDragState.Dragging, 10);
		Input.SetAxis("Vertical", 1);
		// Half a second of driving so the truck is moving when the pause comes.
		GameHarness.Seconds(0.5f);

		// Cancel pauses: the clock and the truck stand still.
		GameHarness.Key(KeyCode.Escape);
		Assert.True(UIPause.Visible);
		float time = Time.time;
		Vector3 at = Truck.transform.position;
		GameHarness.Seconds(1);
		Assert.Equal(time, Time.time);
		Assert.Equal(at, Truck.transform.position);

		// Options and the pause menu take each other's place; back returns to the pause menu.
		GameHarness.Tap("options");
		Assert.True(UIOptions.Instance.Visibility);
		Assert.False(UIPause.Visible);
		GameHarness.Tap("back");
		Assert.False(UIOptions.Instance.Visibility);
		Assert.True(UIPause.Visible);
		// Restore from those options also brings the pause menu back.
		GameHarness.Tap("options");
		GameHarness.Tap("restore");
		Assert.True(UIPause.Visible);

		GameHarness.Tap("resume");
		Assert.False(UIPause.Visible);
		GameHarness.Seconds(0.5f);
		// The axis is still held at 1, so the truck moves again once resumed.
		Assert.NotEqual(at, Truck.transform.position);

		GameHarness.Tap("ButtonPause");
		GameHarness.Tap("mainmenu");
		GameHarness.Until(() => GameHarness.Machine.Mode is GameModeMainMenu, 10);
		// Leaving for the main menu lifts the pause.
		Assert.False(GameModeMachine.IsPaused);
		// The main menu's own options then restore without pausing.
		GameHarness.Tap("options");
		GameHarness.Tap("restore");
		Assert.False(GameModeMachine.IsPaused || UIPause.Visible);
	}

	[Fact]
	public void FreestyleEndRunFromThePauseMenuForfeitsToLastPlace()
	{
		Boot();
		int cash = Database.Profile.cash;
		GameModeFreestyle freestyle = new GameModeFreestyle(1, false);
		GameHarness.Enter(freestyle);
		GameHarness.Tap(null);
		Input.SetAxis("Vertical", 1);
		Input.SetAxis("Horizontal", 0.5f);
		GameHarness.Seconds(10);
		// Some trick points are in progress when the run is ended.
		Assert.True(Truck.TrickController.Current > 0);

		GameHarness.Key(KeyCode.Escape);
		Assert.True(UIPause.Visible);
		GameHarness.Tap("end_run");
		GameHarness.Until(() => GameModeFreestyle.State == GameModeFreestyle.GameModeFreestyleState.AddingScore, 2);
		UIEndPositions positions = ((UIEndScreen)UnityEngine.Object.FindObjectOfType(typeof(UIEndScreen))).positions;
		// The player is placed 12th of twelve with 0 points, shown in the fifth row, while the
		// separate first row shows the winner.
		Assert.Equal("12th", positions.item[4].position.Text);
		Assert.Equal("0", positions.item[4].points.Text);
		Assert.Equal("1st", positions.first.position.Text);

		GameHarness.Seconds(5);
		// Forfeiting earns nothing and leaves level 2 locked.
		Assert.Equal(cash, Database.Profile.cash);
		Assert.False(LevelUnlocked(2));
		GameHarness.Tap(null);
		GameHarness.Until(() => GameHarness.Machine.Mode is GameModeGarage, 10);
	}

	[Fact]
	public void PhotoModeCyclesTheTrucksCamerasAndRestoresTheRun()
	{
		Boot();
		GameHarness.Enter(new GameModePractice(1, false));
		GameHarness.Tap(null);
		Vector3 start = Truck.transform.position;
		Input.SetAxis("Vertical", 1);
		GameHarness.Until(() => Truck.transform.position != start, 8);
		// The camera in use while driving, which photo mode must bring back.
		string driving = Generator.Cameras.CurrentCamera().name;

		// Photo mode pauses, hides the drive button and opens on Auto Rotate; each camera tap then
		// steps to Far, Side and Chase in that order.
		GameHarness.Tap("ButtonScreenshot");
		UIScreenshot photo = (UIScreenshot)UnityEngine.Object.FindObjectOfType(typeof(UIScreenshot));
		Assert.True(photo.Visibility);
		Assert.False(UIButtonDrive.Instance.Visibility);
		Assert.True(GameModeMachine.IsPaused);
		Assert.Equal("Auto Rotate", Generator.Cameras.CurrentCamera().name);
		foreach (string camera in new[] { "Far", "Side", "Chase" })
		{
			GameHarness.Tap("camera");
			Assert.Equal(camera, Generator.Cameras.CurrentCamera().name);
		}

		// Back undoes each of those: photo screen hidden, drive button shown, unpaused, driving
		// camera restored, and the held throttle moves the truck again.
		GameHarness.Tap("back");
		Assert.False(photo.Visibility);
		Assert.True(UIButtonDrive.Instance.Visibility);
		Assert.False(GameModeMachine.IsPaused);
		Assert.Equal(driving, Generator.Cameras.CurrentCamera().name);
		Vector3 at = Truck.transform.position;
		GameHarness.Seconds(0.5f);
		Assert.NotEqual(at, Truck.transform.position);
	}
}
