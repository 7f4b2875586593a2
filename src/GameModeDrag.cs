/*
 * Runs a drag-racing tournament on one level. The player's truck races one AI truck for each pair,
 * and every other pair in the fixture is simulated from random split times, as the fixture moves
 * through qualification, last 8, last 4 and final. Open builds the entrants, the fixture and the
 * UI, and starts loading the level. Loaded starts the first drag, which runs NextDrag, BeginDrag,
 * the optional versus camera pan, BeginStaging and then the start lights, whose Go event arms the
 * checkpoint handlers. The race ends in EndDragRace when both lines finish, on a forfeit or after
 * a 60 second timer; taps routed through InputDelegate then step State through EndDrag, the round
 * screens and DragFinished's payouts before BackToMenu. State is shared by the per-frame updates,
 * the tap handler and the guards that stop end screens running twice.
 */
using System;
using System.Linq;
using UnityEngine;
using GameEntities;

public class GameModeDrag : GameModeBase
{
	/// <summary>
	/// Declaration order matters: ManualUpdate tests State &gt; Lights, so the Cancel key can pause
	/// only from Dragging onward, and reordering or inserting values before Lights changes which
	/// states allow that pause.
	/// </summary>
	public enum GameModeDragState
	{
		None,
		StartingCameras,
		Lights,
		Dragging,
		DragFinished,
		DragEnded,
		ShowQualify,
		ShowQualifyKnockout,
		ShowSemiFinal1,
		ShowSemiFinal2,
		ShowFinal,
		FinalShown,
		Knockedout,
		NextDrag,
		Staged
	}

	/// <summary>
	/// Null for a single event. When set, Open takes the entrants from the championship,
	/// DragFinished appends the final positions to it, Restart carries it into the new mode, and
	/// BackToMenu opens the championship garage.
	/// </summary>
	public ChampionshipResults championshipResults;
	public Level loadedLevel;
	GameModeDragState state;
	public Fixture fixture;
	public UIDrag dragInstance;
	/// <summary>
	/// The pair the player races: competitorOne is spawned as the player's truck and competitorTwo
	/// as the AI. NextDrag leaves here the pair for which fixture.GetPair returned true, while the
	/// simulation loops overwrite both fields as they run.
	/// </summary>
	public TruckInfo competitorOne;
	public TruckInfo competitorTwo;

	public TruckInfo[] competitors;
	/// <summary>
	/// Index 0 holds the player's controller and index 1 the AI's. TruckLoaded fills them from its
	/// id argument and CleanDrag nulls them between drags.
	/// </summary>
	public CarController[] competitorControllers = new CarController[2];

	public UIEndDragQualify endQualify;
	public UIEndDragRound endRound;
	/// <summary>
	/// Time.time of the last lead refresh; ManualUpdate refreshes again only after 0.3 s have
	/// passed.
	/// </summary>
	float lastUpdateLead = 0;
	public UIEndDragFinish finishDrag;
	public UIEndScreen endScreen;
	public UIEndPositions positionScreen;

	PlayerActions actions = new PlayerActions();

	public bool skipCameraPan = false;

	/// <summary>
	/// Each constructor overwrites this, so it points at the most recently built drag mode.
	/// </summary>
	public static GameModeDrag Instance;
	private bool quitting = false;

	/// <summary>
	/// Kept between drags: CleanDrag clears every truck except this one, and BeginDrag moves it
	/// back to the start line instead of spawning a new one.
	/// </summary>
	internal CarController playerTruck;
	private LevelInfo levelInfo;
	private TruckInfo profileTruck;
	/// <summary>
	/// Seconds from Go to the first throttle. 0 means not measured yet. ManualFixedUpdate sets it
	/// to -1 when throttle comes before Go, and because it is then non-zero nothing replaces it
	/// until CleanDrag resets it to 0.
	/// </summary>
	private float reactionTime;
	/// <summary>
	/// Time.time at the Go light, set in OnLightChanged and used to derive reactionTime.
	/// </summary>
	private float startTime;
	/// <summary>
	/// Last event returned by fixture.SetPair. FinishDrag keeps simulating while it is neither
	/// NextRound nor Finished, so setting it to NextPair before FinishDrag makes the remaining
	/// pairs of the next round run.
	/// </summary>
	private Fixture.FixtureEvent evt;
	
	/// <summary>
	/// Single-event constructor. It resolves the level record, publishes it as LevelInfo.Current
	/// and clears ChampionshipInfo.Current so no championship context stays from a previous mode.
	/// </summary>
	public GameModeDrag(int level, bool cameraPan)
	{
		Database.Level(level, out levelInfo);
		LevelInfo.Current = levelInfo;
		ChampionshipInfo.Current = null;
		skipCameraPan = cameraPan;
		Instance = this;
		Debug.Log(string.Format("GameModeDrag Level={0}, cameraPan={1}", level.ToString(), cameraPan.ToString()));
	}

	/// <summary>
	/// Championship constructor. It does the same level setup and also publishes the championship
	/// named in the results as ChampionshipInfo.Current, which Open reads through
	/// ChampionshipInfo.CurrentOID when it builds the fixture.
	/// </summary>
	public GameModeDrag(int level, ChampionshipResults championship, bool cameraPan)
	{
		Database.Level(level, out levelInfo);
		LevelInfo.Current = levelInfo;
		championshipResults = championship;

		ChampionshipInfo info;
		Database.Championship(championship.championship, out info);	
		ChampionshipInfo.Current = info;
		skipCameraPan = cameraPan;
		Instance = this;
		Debug.Log(string.Format("GameModeDrag Level={0}, championship={1}, cameraPan={2}", level.ToString(), championship.championship.ToString(), cameraPan.ToString()));
	}

	public GameModeDragState State
	{
		get { return state; }
		set { state = value; }
	}

	/// <summary>
	/// Pause button handler; only a tap sets the shared pause flag.
	/// </summary>
	public void PauseDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{ 
			UIPause.IsPaused = true;// This causes the game to pause.
		}
	}

	/// <summary>
	/// Called by the pause menu. Restart replaces the whole mode with a new instance for the same
	/// level, skips the camera pan and keeps the championship if there is one. EndRun forfeits:
	/// noWinner is cleared so lead updates stop, and forfeit makes EndDragRace and SetPair score
	/// the player at the level's allowed time.
	/// </summary>
	public void InputPauseDelegate(PauseMenuAction action)
	{
		if (action == PauseMenuAction.Restart)
		{
			skipCameraPan = true;
			if (championshipResults != null)
			{
				GameModeMachine.Instance.Mode = new GameModeDrag(levelInfo.OID, championshipResults, skipCameraPan);
			}
			else
			{
				GameModeMachine.Instance.Mode = new GameModeDrag(levelInfo.OID, skipCameraPan);
			}		
		}
		else if (action == PauseMenuAction.EndRun)
		{
			noWinner = false;
			forfeit = true;
			EndDragRace();
		}
	}

	public override void Session()
	{
		GameModeBase.sessionVisit++;
	}

	/// <summary>
	/// The level arrives later through the LevelLoaded callback, so nothing here touches
	/// loadedLevel. The competitor list and the fixture must exist before Loaded runs, because
	/// NextDrag draws its pairs from the fixture.
	/// </summary>
	public override void Open(GameModeMachine m)
	{
		Jukebox.Instance.NextTrack();
		
		SoundManager.Load(SoundGroup.Game);
		
		UIPause.AddDelegate(InputPauseDelegate);
		UIManager.instance.SetMouseTouchPtrListener(InputDelegate);
		
		Jukebox.Volume = 80.0f;
		
		Generator.Levels.Create(this.levelInfo.prefab, "GameModeDrag", Vector3.zero, Quaternion.identity, LevelLoaded);
		
		Generator.UI.CreateImmediate("ui_button_drive", "ui_button_drive", "ui_button_drive", null, Vector3.zero, Quaternion.identity).GetComponent<Menu>().Visibility = false;
		UIButtonDrive.Instance.ButtonPause.SetInputDelegate(PauseDelegate);
		
		// The profile's current truck is passed to the entrant queries and to
		// Fixture.CreateEntrants alongside the listed competitors.
		Database.Truck(Database.Profile.truck, out profileTruck);
		
		if (championshipResults != null)
		{
			Database.FindChampionshipEntrants(championshipResults.OID, out competitors, profileTruck);
		}
		else
		{
			// Without a championship, 11 trucks are fetched and given drag difficulties, which
			// SplitTime later reads as prevDifficulty and difficulty.
			Database.Trucks(11, false, profileTruck, out competitors);
			Database.SetDifficultiesDrag(ref competitors);
		}
		
		fixture = new Fixture(Fixture.CreateEntrants(competitors, profileTruck), this.levelInfo.OID, ChampionshipInfo.CurrentOID);
		
		// The end screens are created once under the GameModeDrag group label and stay hidden
		// until a race or round ends; dragInstance is parented to the orthographic UI camera.
		endQualify = Generator.UI.CreateImmediate("ui_end_drag_qualify", "GameModeDrag", "ui_end_drag_qualify", null, Vector3.zero, Quaternion.identity).GetComponent<UIEndDragQualify>();
		endDragRace = Generator.UI.CreateImmediate("ui_end_drag_race", "GameModeDrag", "ui_end_drag_race", null, Vector3.zero, Quaternion.identity).GetComponent<UIEndDragRace>();
		dragInstance = Generator.UI.CreateImmediate("ui_drag", "GameModeDrag", "ui_drag", UICameraOrtho.Instance.gameObject.transform, Vector3.zero, Quaternion.identity).GetComponent<UIDrag>();
		endScreen = Generator.UI.CreateImmediate("ui_end_screen", "GameModeDrag", "ui_end_screen", null, Vector3.zero, Quaternion.identity).GetComponent<UIEndScreen>();
		endScreen.Visibility = false;
		
		// Every light change is reported here, but OnLightChanged acts only on Go.
		dragInstance.dragLights.AddLightChangedDelegate(OnLightChanged);
		
		endQualify.Visibility = false;
		endDragRace.Visibility = false;

		gameModeLoaded(20);
	}

	/// <summary>
	/// Starts the first drag with or without the versus pan, depending on skipCameraPan. The flag
	/// is then cleared, so later drags show the pan unless a caller asks to skip it.
	/// </summary>
	public override void Loaded(GameModeMachine m)
	{
		if (skipCameraPan)
		{
			NextDrag(true);
			skipCameraPan = false;
		}
		else
		{
			NextDrag(false);
		}
	}

	/// <summary>
	/// Creation callback for both trucks, and called directly for the reused player truck; id 0 is
	/// the player and 1 the AI. Collider layers are offset by id (body 29 or 30, controller 14 or
	/// 15) so each truck gets its own layers. The player truck is initialised only once and
	/// receives the cameras. The AI truck is initialised every time, with power scaled by
	/// powerMultiplier times the stored difficulty (e.g. 1.2 × 0.9 = 1.08), and gets AI input on
	/// the competitor line.
	/// </summary>
	private void TruckLoaded(CarController truck, int id)
	{
		if(truck.isInit == false)
		{
			truck.TruckUpgrades.Initialise(false);
			truck.TruckBody.SetColliderLayers(29 + id);
			truck.SetColliderLayers(14 + id);
		}
		competitorControllers[id] = truck;
		if (id == 0)
		{
			if (truck.isInit == false)
				truck.Initialise (true, loadedLevel, this.levelInfo);
			playerTruck = truck;
			Generator.Trucks.PlayerTruck = truck;
			Settings.Instance.Game.CreateCameras(truck, loadedLevel);

		}
		else
		{
			float difficulty = DragDifficulty.Get(this.levelInfo.OID.ToString());

			truck.Initialise(false, loadedLevel, this.levelInfo, loadedLevel.powerMultiplier * difficulty);
			truck.inputController = new InputAI();
			truck.AIController.Initialise (truck, loadedLevel.competitor.racingLine, difficulty);
		}
		DamageTarget.PrepareAll();
	}

	/// <summary>
	/// Stores the level for all later calls and prepares it for a drag event; everything from
	/// NextDrag onward assumes loadedLevel is set.
	/// </summary>
	private void LevelLoaded(Level level, int id)
	{
		loadedLevel = level;
		level.Initialise (EventInfoType.Drag, false);
	}

	private void HideEndRound()
	{
		if(endRound != null)
			endRound.Visibility = false;
	}

	/// <summary>
	/// Returns the scene to an empty start line between drags. It removes the checkpoint handlers
	/// so the next race's handlers are the only ones, cancels any pending EndDragRace, and clears
	/// cameras, non-player trucks and GameModeDrag-labelled objects. The round bracket is labelled
	/// DragPersist, so it survives and is only hidden. reactionTime and startTime go back to 0 so
	/// the next race measures them again.
	/// </summary>
	private void CleanDrag()
	{
		State = GameModeDragState.NextDrag;
		
		competitorControllers[0] = null;
		competitorControllers[1] = null;
		
		loadedLevel.competitor.racingLine.RemoveAllCheckpointDelegates();
		loadedLevel.player.racingLine.RemoveAllCheckpointDelegates();

		GameModeMachine.Pause(false);
		Delayed.RemoveAll ( EndDragRace );

		loadedLevel.competitor.racingLine.Reset();
		loadedLevel.player.racingLine.Reset();
		UIButtonDrive.Instance.DeinitialiseArrow();
		EZAnimator.instance.EndAll();
		
		Generator.Cameras.ClearAll();
		Generator.Trucks.ClearAllExcept(playerTruck);
		Generator.Objects.ClearAllFromType("GameModeDrag");
		
		HideEndRound();
		
		dragInstance.Reset();
		loadedLevel.Reset();
		reactionTime = 0;
		startTime = 0;
	}

	/// <summary>
	/// Looks up an OID in competitors and falls back to the profile truck; returns null when
	/// neither matches.
	/// </summary>
	private TruckInfo FindCompetitor(int truck)
	{
		foreach (TruckInfo info in competitors)
		{
			if (info.OID == truck)
			{
				return info;
			}
		}

		if (truck == profileTruck.OID)
		{
			return profileTruck;
		}

		return null;
	}

	/// <summary>
	/// After CleanDrag, simulates every fixture pair for which GetPair returns false and feeds
	/// random results into SetPair. It stops when GetPair returns true, and that pair stays in
	/// competitorOne and competitorTwo for BeginDrag.
	/// </summary>
	private void NextDrag(bool ignorePan)
	{
		CleanDrag();

		// Seeding from the current millisecond picks one of only 1000 seeds. It is seeded once, so
		// pairs simulated in the same millisecond still draw different values.
		UnityEngine.Random.seed = DateTime.Now.Millisecond;
		while (fixture.GetPair(out competitorOne, out competitorTwo) == false)
		{
			// GetPair's outputs are replaced by the competitors entries so the difficulty fields
			// are read from that list; an OID missing from the list yields null.
			competitorOne = FindTruck (competitorOne.OID);
			competitorTwo = FindTruck (competitorTwo.OID);
			
			float[] player = new float[3];
			float[] competitor = new float[3];

			// Three splits per side, each drawn by SplitTime from the level's minimum split. The
			// reaction time is then added to the first split only, e.g. a first split of 4.6 with
			// a 0.3 reaction becomes 4.9.
			for (int i = 0; i != 3; ++i)
			{
				player[i] = SplitTime(this.levelInfo.minSplit[i], competitorOne.prevDifficulty, competitorOne.difficulty);
				competitor[i] = SplitTime(this.levelInfo.minSplit[i], competitorTwo.prevDifficulty, competitorTwo.difficulty);
			}
			
			float playerReaction = UnityEngine.Random.Range(0.2f, 0.4f);
			float competitorReaction = UnityEngine.Random.Range(0.2f, 0.4f);
			
			player[0] += playerReaction;
			competitor[0] += competitorReaction;
			
			// Trick scores use Unity's integer Random.Range, whose upper bound is exclusive, so
			// maxDragScore itself is never drawn.
			int playerTricks = UnityEngine.Random.Range(this.levelInfo.minDragScore, this.levelInfo.maxDragScore);
			int competitorTricks = UnityEngine.Random.Range(this.levelInfo.minDragScore, this.levelInfo.maxDragScore);

			evt = fixture.SetPair(player, competitor, playerTricks, competitorTricks, playerReaction, competitorReaction);
		}
		Memory.Free();
		
		if (ignorePan)
		{
			BeginDrag(true);
			skipCameraPan = false;
		}
		else
		{
			BeginDrag(false);
		}
	}

	/// <summary>
	/// Default overload: begins the drag with the versus camera pan.
	/// </summary>
	private void BeginDrag()
	{
		BeginDrag(false);
	}

	/// <summary>
	/// Hides the drive buttons on a tap and brings them back through the completion callback passed
	/// to UIScreenshot.Create.
	/// </summary>
	void Screenshot (ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			UIButtonDrive.Instance.Visibility = false;
			UIScreenshot.Create(() => {UIButtonDrive.Instance.Visibility = true;});
		}
	}

	/// <summary>
	/// Places both trucks on their start lines, then either runs the versus pan or goes straight to
	/// staging. Both start rotations are the level's dragStart rotation turned 90 degrees about Y.
	/// </summary>
	private void BeginDrag (bool ignorePan)
	{
		UIButtonDrive.Instance.Mode(this.GetType());
		UIButtonDrive.Instance.Visibility = false;

		Jukebox.Volume = 80.0f;
		
		DragResult result;
		// With no stored best result, a default DragResult supplies the best-time text.
		if (Database.FindBestDragResult(levelInfo.OID, out result) == false)
			result = new DragResult();

		dragInstance.dragSplits.bestTime.Text = TimeHelperS.SSmmmDot(result.splitTotal);
		
		// On the first drag the player truck is spawned from competitorOne, with TruckLoaded as
		// the creation callback. Later drags reuse the truck, so TruckLoaded is called here with
		// id 0 to refill competitorControllers[0], which CleanDrag nulled.
		if (playerTruck == null)
		{
			playerTruck = Generator.Trucks.Create("player", competitorOne, loadedLevel.player.dragStart.position, loadedLevel.player.dragStart.rotation * Quaternion.Euler(0f, 90f, 0f), TruckLoaded);
			playerTruck.Respawn();
		}
		else
		{
			playerTruck.MoveTo(loadedLevel.player.dragStart.position, loadedLevel.player.dragStart.rotation * Quaternion.Euler(0f, 90f, 0f));
			TruckLoaded(playerTruck, 0);
			playerTruck.Respawn();
		}
		playerTruck.DamageController.RemoveDamage(50);
		
		// The AI truck is spawned fresh for each drag with id 1, so TruckLoaded stores it at index
		// 1.
		CarController comp = Generator.Trucks.Create("competitor", competitorTwo, loadedLevel.competitor.dragStart.position, loadedLevel.competitor.dragStart.rotation * Quaternion.Euler(0f, 90f, 0f), TruckLoaded, 1);
		comp.Respawn();
		
		// The pan needs two static cameras named Versus 1 and Versus 2, which VersusCameraOne and
		// VersusCameraTwo look up by those names.
		if (ignorePan == false)
		{
			Generator.Cameras.CreateStatic("Versus 1", loadedLevel, null, loadedLevel.StartingCamerasStartPoint[0].position, loadedLevel.StartingCamerasStartPoint[0].rotation, 70, false);
			Generator.Cameras.CreateStatic("Versus 2", loadedLevel, null, loadedLevel.StartingCamerasStartPoint[1].position, loadedLevel.StartingCamerasStartPoint[1].rotation, 70, false);
			
			dragInstance.versus.Competitor = competitorTwo.displayName;
			dragInstance.versus.Player = competitorOne.displayName;
			dragInstance.versus.UpdateItems();
			dragInstance.versus.Visibility = true;
			
			VersusCameraOne();
		}
		else
		{
			BeginStaging();
		}
	}
	
	/// <summary>
	/// First pan shot. Setting StartingCameras lets a tap in InputDelegate stop the animations and
	/// jump to BeginStaging. After a 2 s delay, position and rotation move at the same speed from
	/// the level's first start point to its first end point. Only the rotation animation carries
	/// the completion callback, which chains to VersusCameraTwo.
	/// </summary>
	public void VersusCameraOne()
	{
		State = GameModeDragState.StartingCameras;
		
		Generator.Cameras.EnableCamera("Versus 1");
		AnimatePosition.Do(Generator.Cameras.CameraList["Versus 1"].Camera.gameObject, EZAnimation.ANIM_MODE.FromTo, loadedLevel.StartingCamerasStartPoint[0].position, loadedLevel.StartingCamerasEndPoint[0].position, EZAnimation.linear, loadedLevel.StartingCameraSpeed[0], 2f, null);
		AnimateRotation.Do(Generator.Cameras.CameraList["Versus 1"].Camera.gameObject, EZAnimation.ANIM_MODE.FromTo, loadedLevel.StartingCamerasStartPoint[0].rotation.eulerAngles, loadedLevel.StartingCamerasEndPoint[0].rotation.eulerAngles, EZAnimation.linear, loadedLevel.StartingCameraSpeed[0], 2f, null, VersusCameraTwo);
	}
	
	/// <summary>
	/// Second pan shot, started with no delay when the first one completes; its rotation animation
	/// completes into BeginStaging(EZAnimation).
	/// </summary>
	public void VersusCameraTwo (EZAnimation animation)
	{
		Generator.Cameras.EnableCamera("Versus 2");
		AnimatePosition.Do(Generator.Cameras.CameraList["Versus 2"].Camera.gameObject, EZAnimation.ANIM_MODE.FromTo, loadedLevel.StartingCamerasStartPoint[1].position, loadedLevel.StartingCamerasEndPoint[1].position, EZAnimation.linear, loadedLevel.StartingCameraSpeed[1], 0f, null);
		AnimateRotation.Do(Generator.Cameras.CameraList["Versus 2"].Camera.gameObject, EZAnimation.ANIM_MODE.FromTo, loadedLevel.StartingCamerasStartPoint[1].rotation.eulerAngles, loadedLevel.StartingCamerasEndPoint[1].rotation.eulerAngles, EZAnimation.linear, loadedLevel.StartingCameraSpeed[1], 0f, null, BeginStaging);
	}

	/// <summary>
	/// Sends the profile truck's last, best, worst and average totals, the round and the overall
	/// position, but only when the fixture has results. Exceptions are caught so Close carries on
	/// with teardown.
	/// </summary>
	private void ReportAnalytics()
	{
		try
		{
			TruckInfo profileTruckInfo;
			Database.Truck(Database.Profile.truck, out profileTruckInfo);

			if (fixture != null && fixture.HasResults)
			{
				float lastResult = (fixture.FindLastResult(profileTruckInfo.OID)).Total;
				float bestResult = (fixture.FindBestResult(profileTruckInfo.OID)).Total;
				float worstResult = (fixture.FindWorstResult(profileTruckInfo.OID)).Total;
				float averageResult = (fixture.FindAverageResult(profileTruckInfo.OID));
				Analytics.ReportDrag(lastResult, bestResult, worstResult, averageResult, fixture.Round.ToString(), fixture.FindOverallPosition(profileTruckInfo.OID), profileTruckInfo, this.levelInfo);
			}
		}
		catch (Exception)
		{
		}
	}
	/// <summary>
	/// Tears the mode down. Pending payout actions tagged AddWinnings, AddSponsor and AddRepairs
	/// are run at once before endScreen.Finish. This way rewards queued by DragFinished are handled
	/// even when the player leaves before their delays elapse.
	/// </summary>
	public override void Close(GameModeMachine m)
	{
		ReportAnalytics();

		if(competitorControllers != null)
		{
			if(competitorControllers[1] != null)
				competitorControllers[1].AIController.onCrashed = null;
		}

		UIManager.instance.RemoveMouseTouchPtrListener(InputDelegate);
		if (UIButtonDrive.Instance != null)
		{
			UIButtonDrive.Instance.ButtonPause.RemoveInputDelegate(PauseDelegate);
			UIButtonDrive.Instance.DeinitialiseArrow();
		}
		iphone = null;

		Delayed.RunAll("AddWinnings");
		Delayed.RunAll("AddSponsor");
		Delayed.RunAll("AddRepairs");
		endScreen.Finish();
		
		EZAnimator.instance.StopAll();
		
		Skidmarks.Reset();
		
		Generator.Trucks.ClearAllExcept(playerTruck);
		Generator.Cameras.ClearAll();
		Generator.Timers.ClearAll();
		Generator.Levels.ClearAll();

		if (UIButtonDrive.Instance != null)
		{
			UIButtonDrive.Instance.ButtonPause.SetInputDelegate(null);
		}
		Generator.UI.ClearAllFromType("ui_button_drive");
		Generator.Objects.ClearAllFromType("DragPersist");
		Generator.Objects.ClearAllFromType("GameModeDrag");
		Generator.UI.ClearAllFromType("DragPersist");
		Generator.UI.ClearAllFromType("GameModeDrag");
		UIPause.RemoveDelegate();
		Delayed.RemoveAll("GameModeDrag");

		DamageTargetSettings.DestroyAll ();
		
		// When the next mode is the garage, the player truck is only deinitialised and kept,
		// because BackToMenu passes it to GameModeGarage. Any other next mode clears every truck.
		if (m.NextGameMode.GetType() == typeof(GameModeGarage) && playerTruck != null)
		{
			playerTruck.DeInitialise();
		}
		else
		{
			Generator.Trucks.ClearAll();
		}
	}

	/// <summary>
	/// Called on each Go light with its side, and the shared part runs on every such call. It sets
	/// Dragging, records startTime and queues EndDragRace after 60 s as a fallback in case nothing
	/// ends the race sooner. Left then starts the AI side and Right starts the player's side.
	/// </summary>
	private void OnLightChanged(UILights.Side side, UILights.Lights lightStage)
	{
		if (lightStage == UILights.Lights.Go)
		{
			State = GameModeDragState.Dragging;
			startTime = Time.time;
			UIButtonDrive.Instance.SetScreenshot(Screenshot);

			State = GameModeDragState.Dragging;
			
			Delayed.Add (EndDragRace, 60f, "GameModeDrag");

			noWinner = true;
			dragInstance.dragSplits.Begin(loadedLevel.player.racingLine);

			if (side == UILights.Side.Left)
			{
				loadedLevel.competitor.racingLine.RemoveAllCheckpointDelegates();
				loadedLevel.competitor.racingLine.AddCheckpointDelegate(CheckpointReachedCompetitor);
				loadedLevel.competitor.racingLine.Begin();
				competitorControllers[1].TrickController.Enable();
				competitorControllers[1].AIController.isInit = true;
			}
			else if (side == UILights.Side.Right)
			{
				loadedLevel.player.racingLine.RemoveAllCheckpointDelegates();
				loadedLevel.player.racingLine.AddCheckpointDelegate(CheckpointReachedPlayer);
				dragInstance.dragLights.Hide(3.0f);
				competitorControllers[0].TrickController.Enable();
				// If throttle was untouched before Go, input opens at once with a 0.2 s boost
				// window: a throttle press in that window leads ManualUpdate to call AllowedBoost,
				// and otherwise RemoveBoost closes the window. If throttle was used early, input
				// opens only after a random 0.2 to 0.4 s, through AllowThrottle.
				if(iphone.ThrottleUsed == 0)
				{
					addingBoost = true;
					addedBoost = false;
					Delayed.Add(RemoveBoost, 0.2f, "GameModeDrag");
					playerTruck.drivetrain.AllowClutch = true;
					iphone.AllowInput = true;
				}
				else
				{
					addingBoost = false;
					Delayed.Add(AllowThrottle, UnityEngine.Random.Range(0.2f, 0.4f), "GameModeDrag");
				}
				// Repeats the player truck's ManualSlowUpdate every 0.25 s after 1 s; the arrow
				// then points at the player's current checkpoint.
				competitorControllers[0].InvokeRepeating("ManualSlowUpdate", 1.0f, 0.25f);
				loadedLevel.player.racingLine.Begin(); 
				UIButtonDrive.Instance.InitialiseArrow(Generator.Cameras.CurrentCamera().transform, loadedLevel.player.racingLine.nodes[loadedLevel.player.racingLine.currentCheckpoint].world);
			}
		}
	}
	/// <summary>
	/// True only during the boost window after a clean start; ManualUpdate turns a throttle press
	/// in that window into AllowedBoost.
	/// </summary>
	public bool addingBoost;
	/// <summary>
	/// Set when the boost was taken. RemoveBoost reads it to report a missed boost, and FinishBoost
	/// reads it to undo a taken one.
	/// </summary>
	bool addedBoost = false;
	public void AllowThrottle()
	{
		iphone.AllowInput = true;
	}
	/// <summary>
	/// Fires 0.2 s after Go. If no boost was taken, it closes the window and signals a missed
	/// reaction on the lights.
	/// </summary>
	public void RemoveBoost()
	{
		if(addedBoost == false)
		{
			addingBoost = false;
			dragInstance.dragLights.React (false);
		}
	}
	/// <summary>
	/// Raises the drivetrain power multiplier by 1 for 2 s, e.g. from 1 to 2 and back to 1 in
	/// FinishBoost. Clearing addingBoost makes ManualUpdate grant the boost only once.
	/// </summary>
	public void AllowedBoost()
	{
		playerTruck.drivetrain.powerMultiplier ++;
		addedBoost = true;
		addingBoost = false;
		Delayed.Add(FinishBoost, 2.0f, "GameModeDrag");
		dragInstance.dragLights.Flash (1.5f);
		dragInstance.dragLights.React (true);
	}
	public void FinishBoost()
	{
		if(addedBoost)
			playerTruck.drivetrain.powerMultiplier --;
	}
	float lastUpdateSplit;
	/// <summary>
	/// Measures timing in the physics step. While Dragging, the first step with player throttle
	/// above 0 fixes reactionTime as seconds since Go and shows it. In any other state, throttle
	/// counts as too early: the warning shows and reactionTime becomes -1, and the == 0 checks then
	/// stop both branches from running again this drag.
	/// </summary>
	public override void ManualFixedUpdate(GameModeMachine m)
	{
		if (State == GameModeDragState.Dragging)
		{
			if (competitorControllers != null)
			if (competitorControllers.Length > 0 && competitorControllers[0] != null)
			{
				if (competitorControllers[0].inputController.RawThrottle > 0)
				{
					if (reactionTime == 0)
					{
						reactionTime = Time.time - startTime;

						dragInstance.DisplaySplit(TimeHelperS.SmmmDot(reactionTime));
					}
				}
			}

			if(dragInstance != null)
				dragInstance.dragSplits.ManualFixedUpdate();
		}
		else if(iphone != null && iphone.RawThrottle > 0 && reactionTime == 0)
		{
			dragInstance.TooEarly();

			reactionTime = -1;
		}
	}
	bool noWinner;

	/// <summary>
	/// Per-frame work: grants the boost on throttle during the window, refreshes the lead at most
	/// every 0.3 s while both trucks race, and handles the Select and Cancel keys.
	/// </summary>
	public override void ManualUpdate(GameModeMachine m)
	{
		if(addingBoost == true && playerTruck != null && playerTruck.inputController != null &&  playerTruck.inputController.Throttle > 0)
		{
			AllowedBoost();
		}
		
		if (State == GameModeDragState.Dragging)
		{
			if (noWinner == true)
			{
				if (Time.time - lastUpdateLead >= 0.3f)
				{
					if (dragInstance != null)
					{
						if (dragInstance.dragSplits != null)
						{
							if (competitorControllers != null)
							{
								if (competitorControllers.Length == 2)
								{
									if(competitorControllers[0] != null && competitorControllers[1] != null)
									{
										if(competitorControllers[0].InputController != null && competitorControllers[1].InputController != null)
										{
											// Both trucks' progress goes in as track percentages,
											// with the AI racing line's length as the common
											// length.
											if (competitorControllers[1].InputController.RacingLine != null)
											{
												dragInstance.dragSplits.Positions(
													competitorControllers[0].InputController.TrackPercentage, competitorControllers[1].InputController.TrackPercentage, competitorControllers[1].InputController.RacingLine.trackLength);
												dragInstance.dragSplits.UpdateLead();
												lastUpdateLead = Time.time;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		if (PlayerActions.Select.IsPressed && PlayerActions.Select.HasChanged)
		{
			GetEnterDown();
		}
		else if (PlayerActions.Cancel.IsPressed && PlayerActions.Cancel.HasChanged && !UIPause.IsPaused && State > GameModeDragState.Lights && UIButtonDrive.Instance != null && UIButtonDrive.Instance.Visibility)
		{
			// Cancel pauses only when the game isn't already paused, the state is past Lights and
			// the drive buttons are visible, so it can't pause during the pan or staging.
			UIPause.IsPaused = true;
		}
	}

	/// <summary>
	/// The player's tap input. BeginStaging creates it, and it is read for early throttle, the
	/// boost and input gating; Close sets it to null.
	/// </summary>
	private InputiPhone iphone;

	/// <summary>
	/// Overload used when the pan is skipped or cut short by a tap.
	/// </summary>
	private void BeginStaging()
	{
		BeginStaging(null);
	}

	/// <summary>
	/// Prepares the start. It hides the versus panel, shows the split and gadget menus, and passes
	/// dragLights.Drag a value between 2.5 and 3.0. The player's input is replaced with a tap
	/// InputiPhone bound to the player's racing line, so competitorControllers[0] must already have
	/// been filled by TruckLoaded.
	/// </summary>
	private void BeginStaging (EZAnimation animation)
	{
		State = GameModeDragState.Lights;
		
		dragInstance.versus.Visibility = false;
		
		State = GameModeDragState.Lights;
		dragInstance.splitMenu.Visibility = true;
		dragInstance.gadgetMenu.Visibility = true;

		playerTruck.ChangePreferredCamera();
		UIButtonDrive.Instance.Visibility = true;
		
		dragInstance.dragLights.Drag(2f + UnityEngine.Random.Range(0.5f, 1.0f));

		competitorControllers [0].inputController = new InputiPhone (InputMode.Tap, InputMode.Tap);
		competitorControllers [0].inputController.racingLine = loadedLevel.player.racingLine;
		iphone = (InputiPhone) competitorControllers [0].inputController;
		iphone.Initialise (competitorControllers [0], competitorControllers [0].Chassis.transform, loadedLevel.player.racingLine);

		dragInstance.dragLights.Show(0.5f, 1.0f);
	}

	/// <summary>
	/// AI finish: blocks its input and stops lead updates. The race ends 2 s later only if the
	/// player has also finished; otherwise the player's finish handler or the 60 s fallback
	/// schedules EndDragRace.
	/// </summary>
	private void CheckpointReachedCompetitor(RacingLineNode node)
	{
		if (node.nodeType == NodeType.Finish)
		{
			competitorControllers[1].inputController.Blocked = true;
			noWinner = false;
			
			if (competitorControllers[0].inputController.RacingLine.Finished == true)
				Delayed.Add (EndDragRace, 2f, "GameModeDrag");
		}
	}
	
	/// <summary>
	/// Each player checkpoint moves the arrow to the next target, and split and finish nodes show
	/// the time taken.
	/// </summary>
	private void CheckpointReachedPlayer(RacingLineNode node)
	{
		UIButtonDrive.Instance.ArrowPosition(competitorControllers[0].inputController.RacingLine.nodes[competitorControllers[0].inputController.RacingLine.currentCheckpoint].world);
		
		if (node.nodeType == NodeType.Split || node.nodeType == NodeType.Finish)
		{
			dragInstance.DisplaySplit(TimeHelperS.SSmmmDot(node.checkpointReachSpan));
		}

		// At the finish the state leaves Dragging, which stops reaction and lead updates. A
		// look-frame camera between the two trucks starts from the current camera's pose so the
		// view does not jump. The race ends 2 s later if the AI has finished as well.
		if (node.nodeType == NodeType.Finish)
		{
			State = GameModeDragState.DragEnded;
			UIButtonDrive.Instance.DeinitialiseArrow();
			noWinner = false;
			
			CameraBase current = Generator.Cameras.CurrentCamera();
			CameraBase look = Generator.Cameras.CreateLookFrame("Look Frame", competitorControllers[1], competitorControllers[1].Chassis.transform, competitorControllers[0].Chassis.transform, 5f, 3f, 1.2f, 3f, competitorControllers[0].Chassis, 0.5f, false);
			look.transform.position = current.transform.position;
			look.transform.rotation = current.transform.rotation;
			
			competitorControllers[0].inputController.Blocked = false;
			
			Generator.Cameras.EnableCamera("Look Frame");
			
			if (competitorControllers[1].inputController.RacingLine.Finished == true)
			{
				Delayed.Add (EndDragRace, 2f, "GameModeDrag");
			}
		}
	}

	/// <summary>
	/// Calls FinishDrag repeatedly until the fixture reports Finished.
	/// </summary>
	private void FinishDragAll()
	{
		while (fixture.Round != FixtureRoundType.Finished)
		{
			FinishDrag();
		}
	}

	/// <summary>
	/// Searches only the competitors list and returns null for any other OID; callers read fields
	/// from the result without a check.
	/// </summary>
	private TruckInfo FindTruck(int truck)
	{
		foreach (TruckInfo info in competitors)
		{
			if (info.OID == truck)
			{
				return info;
			}
		}

		return null;
	}

	/// <summary>
	/// Draws a random time between the minimum split scaled by the previous difficulty and by the
	/// current one, each times the level's stored drag difficulty. Example: minSplit 4, previous
	/// 0.1, current 0.2 and game difficulty 1 give a range of 4.4 to 4.8 s.
	/// </summary>
	private float SplitTime(float minSplit, float previousDifficulty, float currentDifficulty)
	{
		float gameDifficulty = DragDifficulty.Get(this.levelInfo.OID.ToString());

		return UnityEngine.Random.Range(minSplit + minSplit*previousDifficulty * gameDifficulty, minSplit + minSplit*currentDifficulty * gameDifficulty);
	}
	
	/// <summary>
	/// Simulates the rest of the current round, giving each pair random splits, reaction and trick
	/// score, until SetPair returns NextRound or Finished. If evt already holds one of those it
	/// does nothing, which is why the round screens set evt to NextPair before skipping ahead.
	/// Unlike in NextDrag, GetPair's return value is ignored here.
	/// </summary>
	private void FinishDrag()
	{
		UnityEngine.Random.seed = DateTime.Now.Millisecond;

		while (evt != Fixture.FixtureEvent.NextRound && evt != Fixture.FixtureEvent.Finished)
		{
			fixture.GetPair(out competitorOne, out competitorTwo);
			
			competitorOne = FindTruck (competitorOne.OID);
			competitorTwo = FindTruck (competitorTwo.OID);
			
			float[] player = new float[3];
			float[] competitor = new float[3];
			int playerScore = 0;
			int competitorScore = 0;
			
			for (int i = 0; i != 3; ++i)
			{
				player[i] = SplitTime(this.levelInfo.minSplit[i], competitorOne.prevDifficulty, competitorOne.difficulty);
				competitor[i] = SplitTime(this.levelInfo.minSplit[i], competitorTwo.prevDifficulty, competitorTwo.difficulty);
			}
			
			float playerReaction = UnityEngine.Random.Range(0.2f, 0.4f);
			float competitorReaction = UnityEngine.Random.Range(0.2f, 0.4f);
			
			player[0] += playerReaction;
			competitor[0] += competitorReaction;
			
			playerScore = UnityEngine.Random.Range(this.levelInfo.minDragScore, this.levelInfo.maxDragScore);
			competitorScore = UnityEngine.Random.Range(this.levelInfo.minDragScore, this.levelInfo.maxDragScore);
			
			evt = fixture.SetPair(player, competitor, playerScore, competitorScore, playerReaction, competitorReaction);
		}
	}
	
	
	
	/// <summary>
	/// Builds the knockout bracket after qualification, labelled DragPersist so CleanDrag leaves it
	/// across later drags. Items 0 to 7 are the first eight round entrants, and later screens
	/// append the winners after them. The fixed ranges 0–7, 8–11 and 12–13 in the later screens
	/// depend on four and then two items being appended.
	/// </summary>
	private void QualifyKnockout()
	{
		State = GameModeDragState.ShowQualifyKnockout;
		
		endRound = Generator.UI.CreateImmediate("ui_end_drag_round", "DragPersist", "ui_end_drag_round", null, Vector3.zero, Quaternion.identity).GetComponent<UIEndDragRound>();
		endQualify.Visibility = false;
		
		TruckInfo[] trucks;
		Database.Trucks(out trucks);
		
		for (int r = 0; r < 8; r++)
		{
			TruckInfo truck;
			InfoExtensions.FindTruckInfo(trucks, fixture.RoundEntrants[r].truck, out truck);
			
			UIEndRoundItem item = Generator.UI.CreateImmediate("ui_end_round_item", "DragPersist", "ui_end_round_item", endRound.transform, endRound.qualifyPositions[r].transform.localPosition, Quaternion.identity).GetComponent<UIEndRoundItem>();
			
			item.OID = fixture.RoundEntrants[r].truck;
			item.text.Text = truck.displayName;
			
			item.transform.position = endRound.qualifyPositions[r].position;
			
			endRound.items.Add(item);
		}
		
		endRound.lost.Hide(true);
		endRound.won.Hide(false);
		Language.Update(endRound.won, "Quarter Final");

		// When the profile truck is not among the next round's entrants, the quarter-final round
		// is simulated at once through EndSemiFinal1, which can cascade through the remaining
		// rounds.
		if (fixture.NextRoundContains(Database.Profile.truck) == false)
		{
			evt = Fixture.FixtureEvent.NextPair;
			EndSemiFinal1();
		}
	}
	
	/// <summary>
	/// Records the player's real pair in the fixture. A side's splits come from its racing line
	/// only when it finished with exactly three splits. A forfeit, an unfinished line or any other
	/// split count scores allowedTime split evenly, e.g. 30 gives 10, 10, 10. Trick totals and both
	/// reaction times go in too, then the best drag is saved and the level and total scores are
	/// submitted.
	/// </summary>
	private void SetPair()
	{
		float[] player = new float[3] { 30f, 30f, 30f };
		float[] competitor = new float[3] { 30f, 30f, 30f };

		if (forfeit)
		{
			player[0] = this.levelInfo.allowedTime / 3;
			player[1] = this.levelInfo.allowedTime / 3;
			player[2] = this.levelInfo.allowedTime / 3;
		}
		else
		{
			if (competitorControllers[0].inputController.RacingLine.Splits.Count != 3)
			{
				player[0] = this.levelInfo.allowedTime / 3;
				player[1] = this.levelInfo.allowedTime / 3;
				player[2] = this.levelInfo.allowedTime / 3;
			}
			else
			{
				if (competitorControllers[0].inputController.RacingLine.Finished == true)
				{
					player = new float[3] { competitorControllers[0].inputController.RacingLine.Splits[0].checkpointSplitSpan, competitorControllers[0].inputController.RacingLine.Splits[1].checkpointSplitSpan, competitorControllers[0].inputController.RacingLine.Splits[2].checkpointSplitSpan };
				}
				else
				{
					player[0] = this.levelInfo.allowedTime / 3;
					player[1] = this.levelInfo.allowedTime / 3;
					player[2] = this.levelInfo.allowedTime / 3;
				}
			}
		}

		if (competitorControllers[1].inputController.RacingLine.Splits.Count != 3)
		{
			competitor[0] = this.levelInfo.allowedTime / 3;
			competitor[1] = this.levelInfo.allowedTime / 3;
			competitor[2] = this.levelInfo.allowedTime / 3;
		}
		else
		{
			if (competitorControllers[1].inputController.RacingLine.Finished == true)
			{
				competitor = new float[3] { competitorControllers[1].inputController.RacingLine.Splits[0].checkpointSplitSpan, competitorControllers[1].inputController.RacingLine.Splits[1].checkpointSplitSpan, competitorControllers[1].inputController.RacingLine.Splits[2].checkpointSplitSpan };
			}
			else
			{
				competitor[0] = this.levelInfo.allowedTime / 3;
				competitor[1] = this.levelInfo.allowedTime / 3;
				competitor[2] = this.levelInfo.allowedTime / 3;
			}
		}

		// evt comes from this call, so the FinishDrag inside the round screen that follows
		// simulates the rest of that round.
		evt = fixture.SetPair(player, competitor, competitorControllers[0].TrickController.Total, competitorControllers[1].TrickController.Total, reactionTime, competitorControllers[1].AIController.lastReactionTime);

		Database.SetDragScore(fixture.FindBestResult(Database.Profile.truck));
		Debug.Log (fixture.FindBestResult(Database.Profile.truck));
		float allTime;
		Database.GetTotalDragTime(out allTime);
		// The best result score is scaled by 1000 and truncated to a long; the total drag time is
		// only truncated.
		GameModeMachine.Instance.NativePlatform.SubmitScore(Scoring.GetKey("DRAG_" + this.levelInfo.OID), (long)(fixture.FindBestResultScore(Database.Profile.truck) * 1000), null);
		GameModeMachine.Instance.NativePlatform.SubmitScore(Scoring.GetKey("TOTAL_DRAG"), (long)allTime, null);
	}

	UIEndDragRace endDragRace;
	bool forfeit;

	/// <summary>
	/// Shows the qualification table. The rest of qualification is simulated first, the results are
	/// sorted by splitTotal ascending, and an eight-row window is chosen around the player.
	/// </summary>
	private void EndQualify()
	{
		State = GameModeDragState.ShowQualify;
		
		FinishDrag();
		
		endQualify.Visibility = true;
		DragResult[] order = fixture.dragResults.OrderBy(r => r.splitTotal).ToArray();
		
		// Index of the profile truck in the sorted order; if the truck is absent the index ends
		// equal to order.Length.
		int you = 0;
		foreach (var posn in order)
		{
			if (posn.truck == Database.Profile.truck)
				break;
			you++;
		}
		
		// Puts the player in the third row where possible: index 6 gives start 4 and rows 5th to
		// 12th, and index 0 gives start 0. Since start + 7 can reach 11, at least 12 results must
		// exist.
		int start = Mathf.Clamp(you - 2, 0, 4);
		
		for (int r = 0; r < 8; r++)
		{
			TruckInfo truck;
			Database.Truck(order[start + r].truck, out truck);
			
			UIEndDragListItem item = endQualify.dragItem[r];
			
			if (r == 0)
			{
				item.over.Hide(true);
			}
			
			// The player's row is highlighted and scrolled to, and other rows whose sorted index
			// is above 7 are grayed. Separately, the gap column is green for index 0 and red for 1
			// to 7.
			if (order[start + r].truck == Database.Profile.truck)
			{
				endQualify.position.Text = (order[start + r].position).ToOrdinal();
				
				item.seconds.renderer.material = endQualify.you;
				item.displayName.renderer.material = endQualify.you;
				item.position.renderer.material = endQualify.you;
				
				endQualify.scrollList.ScrollToItem(r, 2.0f);
			}
			else if (start + r > 7)
			{
				item.seconds.renderer.material = endQualify.gray;
				item.displayName.renderer.material = endQualify.gray;
				item.position.renderer.material = endQualify.gray;
				item.over.renderer.material = endQualify.gray;
			}
			
			if (start + r == 0)
			{
				item.over.renderer.material = endQualify.green;
			}
			else if (start + r <= 7)
			{
				item.over.renderer.material = endQualify.red;
			}
			
			item.seconds.Text = TimeHelperS.SSmmmDot(order[start + r].Total);
			item.displayName.Text = truck.displayName;
			item.position.Text = string.Format("{0}", start + r + 1);
			// Gap to the fastest result, shown as plus seconds.
			item.over.Text = string.Format("+{0}", TimeHelperS.SmmmDot(order[start + r].Total - order[0].Total));
		}
		
		if (fixture.NextRoundContains(Database.Profile.truck))
		{
			endQualify.didnotqualify.Hide(true);
			endQualify.qualified.Hide(false);
			endQualify.position.Hide(false);
		}
		else
		{
			endQualify.didnotqualify.Hide(false);
			endQualify.qualified.Hide(true);
			endQualify.position.Hide(true);
		}
	}
	
	/// <summary>
	/// Marks a bracket item as knocked out. It is queued 1.5 s after a round screen opens, and a
	/// tap runs all pending ones at once through Delayed.RunAll(AddKnockout).
	/// </summary>
	private void AddKnockout(int index)
	{
		if(endRound != null)
			endRound.items[index].text.renderer.material = endRound.knockedout;
	}
	
	/// <summary>
	/// Final screen. It simulates the rest of the final and marks the loser among items 12 and 13.
	/// A copy of the winner fades in and moves to finalPosition after 0.5 s.
	/// </summary>
	private void EndFinal()
	{
		State = GameModeDragState.ShowFinal;
		
		FinishDrag();
		
		EZAnimator.instance.EndAll();
		
		endRound.Visibility = true;
		
		for (int r = 12; r < 14; r++)
		{
			if (fixture.NextRoundContains(endRound.items[r].OID) == false)
			{
				Delayed.Add(AddKnockout, r, 1.5f, "GameModeDrag");
			}
			else
			{
				UIEndRoundItem item = Generator.UI.CreateImmediate("ui_end_round_item", "DragPersist", "ui_end_round_item", endRound.transform, endRound.items[r].transform.localPosition, endRound.items[r].transform.localRotation).GetComponent<UIEndRoundItem>();
				item.text.Text = endRound.items[r].text.Text;
				item.OID = endRound.items[r].OID;
				
				item.transform.position = endRound.items[r].transform.position;
				
				FadeTextAlpha.Do(item.text, EZAnimation.ANIM_MODE.FromTo, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), EZAnimation.linear, 0.5f, 1f);
				AnimatePosition.Do(item.gameObject, EZAnimation.ANIM_MODE.To, endRound.finalPosition.position, EZAnimation.linear, 0.5f, 0.5f);
				
				endRound.items.Add(item);
			}
		}
		
		if (fixture.NextRoundContains(Database.Profile.truck))
		{
			endRound.lost.Hide(true);
			endRound.won.Hide(false);
			Language.Update(endRound.won, "YOU WON!");
		}
		else
		{
			endRound.won.Hide(true);
			endRound.lost.Hide(false);
		}
	}
	
	private bool levelUnlocked = false;
	
	/// <summary>
	/// Works out end-of-event payouts and standings. Repair cost is 10000 times the clamped product
	/// of damage and damageOffset, plus 500 per destroyed wheel, capped at 5000 and at half the
	/// prize. Example: a prize of 2000 with 30 damage and two wheels gives 1030, capped to 1000.
	/// </summary>
	private void DragFinished()
	{		
		Delayed.RunAll(AddKnockout);
		
		endRound.Visibility = false;
		EZAnimator.instance.EndAll();
		
		float initialDelay = 1f;
		
		endScreen.Visibility = true;
		
		float damage = 10000f * Mathf.Clamp(playerTruck.DamageController.Total * this.levelInfo.damageOffset, 0f, 10000);
		float wheels = 500f * playerTruck.DamageController.destroyedWheels;
		int sponsor = 0;
		if (UIScreenshot.facebookPhoto)
			sponsor += GameVars.PhotoReward;
		if (fixture.fastestDrag == Database.Profile.truck)
			sponsor += this.levelInfo.fastestDragAward;
		if (fixture.longestLead == Database.Profile.truck)
			sponsor += this.levelInfo.longestLeadAward;
		if (fixture.biggestScore == Database.Profile.truck)
			sponsor += this.levelInfo.crowdFavouriteAward;
		
		// positionEarnings is indexed by overall position minus 1, so 1st reads entry 0.
		int win = this.levelInfo.positionEarnings[fixture.FindOverallPosition(Database.Profile.truck) - 1];
		
		// A first place adds one to a persistent wins counter in PlayerPrefs.
		if (fixture.FindOverallPosition(Database.Profile.truck) == 1)
		{
				int wins = PlayerPrefs.GetInt("wins", 0);
				wins++;
				PlayerPrefs.SetInt("wins", wins);
				PlayerPrefs.Save();
				
		}
		
		var repairs = (int) Mathf.Clamp(Mathf.Clamp(Mathf.RoundToInt(damage + wheels), 0, 5000), 0f, win * 0.5f);

		positionScreen = endScreen.positions;

		// Each payout is queued 1.5 s after the previous one, starting at 1 s, under its own tag
		// so Close can run any still pending. Repairs are queued as a negative amount.
		if (win != 0)
		{
			Delayed.Add(endScreen.AddWinnings, win, Database.MultiplierCash(), initialDelay, "AddWinnings");
			initialDelay += 1.5f;
		}
		
		if (sponsor != 0)
		{
			Delayed.Add(endScreen.AddSponsor, sponsor, Database.MultiplierCash(), initialDelay, "AddSponsor");
			initialDelay += 1.5f;
		}
		if (repairs != 0)
			Delayed.Add(endScreen.AddRepairs, -repairs, initialDelay, "AddRepairs");
		
		TruckInfo rowTruck;
		TruckInfo[] trucks;
		Database.Trucks(out trucks);
		Database.Truck(1, out rowTruck);
		
		int position = fixture.FindOverallPosition(Database.Profile.truck);
		
		// Shows five rows with the player in the third row where possible: position 6 gives start
		// 3 and rows 4th to 8th, and position 1 gives start 0.
		int start = Mathf.Clamp(position - 3, 0, 7);
		
		
		for (int r = 0; r < 5; r++)
		{
			// rowTruck starts as truck 1 and changes only on a match, so a position with no
			// matching truck repeats the previous row's name.
			for (int c = 0; c != trucks.Length; ++c)
				if (trucks[c].OID == fixture.Results.positions[start + r])
					rowTruck = trucks[c];
			
			positionScreen.item[r].position.Text = (start + r + 1).ToOrdinal();
			positionScreen.item[r].score.Text = rowTruck.displayName;
			positionScreen.item[r].points.Text = string.Empty;
			positionScreen.item[r].cash.Text = this.levelInfo.positionEarnings[start + r].ToString("c0");
			
			if (fixture.Results.positions[start + r] == Database.Profile.truck)
			{
				positionScreen.item[r].position.renderer.material = positionScreen.highlightMaterialPositions;
				positionScreen.item[r].score.renderer.material = positionScreen.highlightMaterialScores;
				positionScreen.item[r].points.renderer.material = positionScreen.highlightMaterialScores;
			}
		}
		
		// From 4th place down the five rows no longer include 1st, so the winner goes on the
		// separate first row; otherwise that row is hidden.
		if (position >= 4)
		{
			for (int c = 0; c != trucks.Length; ++c)
				if (trucks[c].OID == fixture.Results.positions[0])
					rowTruck = trucks[c];

			positionScreen.first.position.Text = "1st";
			positionScreen.first.score.Text = rowTruck.displayName;
			positionScreen.first.points.Text = string.Empty;
			positionScreen.first.cash.Text = this.levelInfo.positionEarnings[0].ToString("c0");
		}
		else
		{
			positionScreen.first.gameObject.SetActive(false);
		}

		// A win unlocks the level with OID + 1, and levelUnlocked records the result for
		// InputDelegate.
		if (position == 1)
			levelUnlocked = Database.SetUnlockedLevel(this.levelInfo.OID + 1);

		if(championshipResults != null)
		{
			Database.AddChampionshipResults(ref championshipResults, fixture.Results.positions);
		}
		
		State = GameModeDragState.FinalShown;
	}

	/// <summary>
	/// Quarter-final result screen. It simulates the rest of that round, marks the losers among
	/// items 0 to 7, and animates copies of the winners into successive quarterPositions slots.
	/// </summary>
	private void EndSemiFinal1()
	{
		State = GameModeDragState.ShowSemiFinal1;
		
		FinishDrag();
		
		EZAnimator.instance.EndAll();
		endRound.Visibility = true;
		int quarterSlot = 0;
		
		for (int r = 0; r < 8; r++)
		{
			if (fixture.NextRoundContains(endRound.items[r].OID) == false)
			{
				Delayed.Add(AddKnockout, r, 1.5f, "GameModeDrag");
			}
			else
			{
				UIEndRoundItem item = Generator.UI.CreateImmediate("ui_end_round_item", "DragPersist", "ui_end_round_item", endRound.transform, endRound.items[r].transform.localPosition, endRound.items[r].transform.localRotation).GetComponent<UIEndRoundItem>();
				item.text.Text = endRound.items[r].text.Text;
				item.text.CalcSize();
				item.OID = endRound.items[r].OID;
				
				FadeTextAlpha.Do(item.text, EZAnimation.ANIM_MODE.FromTo, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), EZAnimation.linear, 0.5f, 1f);
				AnimatePosition.Do(item.gameObject, EZAnimation.ANIM_MODE.To, endRound.quarterPositions[quarterSlot].position, EZAnimation.linear, 0.5f, 0.5f);
				quarterSlot++;
				
				endRound.items.Add(item);
			}
		}
		
		if (fixture.NextRoundContains(Database.Profile.truck))
		{
			endRound.lost.Hide(true);
			endRound.won.Hide(false);
			Language.Update(endRound.won, "Semi Final");
		}
		else
		{
			endRound.won.Hide(true);
			endRound.lost.Hide(false);
			// An eliminated player skips ahead: evt is set to NextPair so EndSemiFinal2 simulates
			// the next round at once.
			evt = Fixture.FixtureEvent.NextPair; 
			EndSemiFinal2();
		}
	}
	
	/// <summary>
	/// The state check makes a repeat call do nothing while this screen is already showing. Items 8
	/// to 11 are the previous round's winners, and the winners here move to semiPositions.
	/// </summary>
	private void EndSemiFinal2()
	{
		if (State != GameModeDragState.ShowSemiFinal2)
		{
			State = GameModeDragState.ShowSemiFinal2;
			UIButtonDrive.Instance.Visibility = false;
			
			EZAnimator.instance.EndAll();
			
			FinishDrag();
			
			endRound.Visibility = true;
			int semiSlot = 0;
			
			for (int r = 8; r < 12; r++)
			{
				if (fixture.NextRoundContains(endRound.items[r].OID) == false)
				{
					Delayed.Add(AddKnockout, r, 1.5f, "GameModeDrag");
				}
				else
				{
					UIEndRoundItem item = Generator.UI.CreateImmediate("ui_end_round_item", "DragPersist", "ui_end_round_item", endRound.transform, endRound.items[r].transform.localPosition, endRound.items[r].transform.localRotation).GetComponent<UIEndRoundItem>();
					item.text.Text = endRound.items[r].text.Text;
					item.OID = endRound.items[r].OID;
					
					FadeTextAlpha.Do(item.text, EZAnimation.ANIM_MODE.FromTo, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), EZAnimation.linear, 0.5f, 1f);
					AnimatePosition.Do(item.gameObject, EZAnimation.ANIM_MODE.To, endRound.semiPositions[semiSlot].position, EZAnimation.linear, 0.5f, 0.5f);
					semiSlot++;
					
					endRound.items.Add(item);
				}
			}
			
			if (fixture.NextRoundContains(Database.Profile.truck))
			{
				endRound.lost.Hide(true);
				endRound.won.Hide(false);
				Language.Update(endRound.won, "Final");
			}
			else
			{
				endRound.won.Hide(true);
				endRound.lost.Hide(false);
				evt = Fixture.FixtureEvent.NextPair; 
				EndFinal();
			}
		}
	}
	
	/// <summary>
	/// Fills the race result panel. The DragFinished guard lets the 60 s fallback, the 2 s finish
	/// delays and a forfeit all call it, while only the first call acts.
	/// </summary>
	private void EndDragRace()
	{
		if (State != GameModeDragState.DragFinished)
		{
			State = GameModeDragState.DragFinished;
			
			UIButtonDrive.Instance.Visibility = false;
			
			dragInstance.dragSplits.Visibility = false;
			dragInstance.dragLights.Visibility = false;
			dragInstance.splitMenu.Visibility = false;
			dragInstance.gadgetMenu.Visibility = false;
			endDragRace.Visibility = true;
			
			endDragRace.player.Text = competitorOne.displayName;
			endDragRace.playerReaction.Text = TimeHelperS.SmmmDot(reactionTime);
			endDragRace.competitor.Text = competitorTwo.displayName;
			
			float playerTime;
			
			// A forfeit or an unfinished player run is timed at the level's allowed time with
			// zeroed splits; a finished run totals its three splits.
			if (forfeit)
			{
				Language.Update(endDragRace.playerTime, "FORFEIT");
				endDragRace.playerReaction.Text = "00.000";
				endDragRace.playerSplit1.Text = "00.000";
				endDragRace.playerSplit2.Text = "00.000";
				endDragRace.playerSplit3.Text = "00.000";
				playerTime = this.levelInfo.allowedTime;
			}
			else
			{
				if (competitorControllers[0].inputController.RacingLine.Finished == false)
				{
					Language.Update(endDragRace.playerTime, "DNF");
					endDragRace.playerReaction.Text = "00.000";
					endDragRace.playerSplit1.Text = "00.000";
					endDragRace.playerSplit2.Text = "00.000";
					endDragRace.playerSplit3.Text = "00.000";
					playerTime = this.levelInfo.allowedTime;
				}
				else
				{
					playerTime = 0;
					
					playerTime += competitorControllers[0].inputController.RacingLine.Splits[0].checkpointSplitSpan;
					playerTime += competitorControllers[0].inputController.RacingLine.Splits[1].checkpointSplitSpan;
					playerTime += competitorControllers[0].inputController.RacingLine.Splits[2].checkpointSplitSpan;
					
					endDragRace.playerTime.Text = TimeHelperS.SSmmmDot(playerTime);
					endDragRace.playerSplit1.Text = TimeHelperS.SSmmmDot(competitorControllers[0].inputController.RacingLine.Splits[0].checkpointSplitSpan);
					endDragRace.playerSplit2.Text = TimeHelperS.SSmmmDot(competitorControllers[0].inputController.RacingLine.Splits[1].checkpointSplitSpan);
					endDragRace.playerSplit3.Text = TimeHelperS.SSmmmDot(competitorControllers[0].inputController.RacingLine.Splits[2].checkpointSplitSpan);
				}
			}
			
			float competitorTime;
			
			// The AI gets the allowed time only when it did not finish and there was no forfeit.
			// On a forfeit it is marked finished, and any of its three splits not yet reached is
			// filled from SplitTime, so it always gets a full time.
			if (competitorControllers[1].inputController.RacingLine.Finished == false && !forfeit)
			{
				Language.Update(endDragRace.competitorTime, "DNF");
				endDragRace.competitorSplit1.Text = "00.000";
				endDragRace.competitorSplit2.Text = "00.000";
				endDragRace.competitorSplit3.Text = "00.000";
				competitorTime = this.levelInfo.allowedTime;
			}
			else
			{
				if (forfeit)
				{
					competitorControllers[1].inputController.RacingLine.Finished = true;
				}
				for (int i = 0; i < 3; i++)
				{
					if (competitorControllers[1].inputController.RacingLine.Splits.Count < i + 1)
					{
						competitorControllers[1].inputController.RacingLine.Splits.Add(new RacingLineNode());
						competitorControllers[1].inputController.RacingLine.Splits[i].checkpointSplitSpan = SplitTime(this.levelInfo.minSplit[i], competitorControllers[1].TruckInfo.prevDifficulty, competitorControllers[1].TruckInfo.difficulty);
					}
				}
				
				competitorTime = 0;
				
				competitorTime += competitorControllers[1].inputController.RacingLine.Splits[0].checkpointSplitSpan;
				competitorTime += competitorControllers[1].inputController.RacingLine.Splits[1].checkpointSplitSpan;
				competitorTime += competitorControllers[1].inputController.RacingLine.Splits[2].checkpointSplitSpan;
				// Exact ties go to the AI: its total and last split drop by 0.1 s, and SetPair
				// later reads that changed split. A DNF on both sides gives equal allowed times,
				// and since a win needs playerTime strictly less, that counts as a loss.
				if(competitorTime == playerTime)
				{
					competitorTime -= 0.1f;
					competitorControllers[1].inputController.RacingLine.Splits[2].checkpointSplitSpan -= 0.1f;
				}
				endDragRace.competitorTime.Text = TimeHelperS.SSmmmDot(competitorTime);
				endDragRace.competitorReaction.Text = TimeHelperS.SmmmDot(competitorControllers[1].AIController.lastReactionTime);
				endDragRace.competitorSplit1.Text = TimeHelperS.SSmmmDot(competitorControllers[1].inputController.RacingLine.Splits[0].checkpointSplitSpan);
				endDragRace.competitorSplit2.Text = TimeHelperS.SSmmmDot(competitorControllers[1].inputController.RacingLine.Splits[1].checkpointSplitSpan);
				endDragRace.competitorSplit3.Text = TimeHelperS.SSmmmDot(competitorControllers[1].inputController.RacingLine.Splits[2].checkpointSplitSpan);
			}
			

			
			TruckEngine.SetVolume(0.2f);
			
			Jukebox.Volume = 100.0f;
			
			if (playerTime < competitorTime)
			{
				Language.Update(endDragRace.winlose, "YOU WON!");
				endDragRace.competitorTime.renderer.material = endDragRace.largeRed;
				endDragRace.playerTime.renderer.material = endDragRace.largeGreen;
				Crowd.Applause(Crowd.CrowdExcitement.High, 3f, 1f);
			}
			else
			{
				Language.Update(endDragRace.winlose, "YOU LOST!");
				endDragRace.competitorTime.renderer.material = endDragRace.largeGreen;
				endDragRace.playerTime.renderer.material = endDragRace.largeRed;
			}
		}
	}
	
	/// <summary>
	/// Runs on the tap after the result panel. It cancels any pending EndDragRace, records the pair
	/// through SetPair, then opens the screen for the current round. Whether the profile truck
	/// reached the next round decides if DragDifficulty gets Win or Loss.
	/// </summary>
	private void EndDrag()
	{
		if (State != GameModeDragState.DragEnded)
		{
			State = GameModeDragState.DragEnded;
			
			UIButtonDrive.Instance.Visibility = true;
			UIButtonDrive.Instance.Visibility = false;
			
			Delayed.RemoveAll (EndDragRace);
			
			if (fixture.Round == FixtureRoundType.Qualification)
			{
				SetPair();
				EndQualify();
			}
			else if (fixture.Round == FixtureRoundType.Final)
			{
				SetPair();
				EndFinal();
			}
			else if (fixture.Round == FixtureRoundType.Last8)
			{
				SetPair();
				EndSemiFinal1();
			}
			else if (fixture.Round == FixtureRoundType.Last4)
			{
				SetPair();
				EndSemiFinal2();
			}
			
			endDragRace.Visibility = false;

			if (fixture.NextRoundContains(Database.Profile.truck) == true)
			{
				DragDifficulty.Win(this.levelInfo.OID.ToString());
			}
			else
			{
				DragDifficulty.Loss(this.levelInfo.OID.ToString());
			}
		}
	}
	
	/// <summary>
	/// Restarts the same pair without the pan; competitorOne and competitorTwo are reused, not
	/// drawn again.
	/// </summary>
	public void RetryDrag()
	{
		CleanDrag();
		BeginDrag(true);
	}
	
	/// <summary>
	/// Answer to the retry prompt: yes restarts the drag after an info message, no returns to the
	/// main menu.
	/// </summary>
	public void RetryStage(bool answer)
	{
		if (answer)
		{
			Generator.UI.Info("RESTARTING LEVEL...", RetryDrag);
		}
		else
		{
			GameModeMachine.Instance.Mode = new GameModeMainMenu(0);
		}
	}
	
	private void NextDragSkipPan()
	{
		NextDrag(true);
	}
	
	/// <summary>
	/// Tap-driven state machine. StartingCameras skips the pan, DragFinished goes to EndDrag,
	/// ShowQualify opens the bracket, the three bracket states start the next drag without the pan,
	/// ShowFinal goes to payouts, and FinalShown leads back to the garage.
	/// </summary>
	public void InputDelegate(POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (State == GameModeDragState.StartingCameras)
			{
				EZAnimator.instance.StopAll();
				SoundManager.Play("TAP");
				BeginStaging();
			}
			else if (State == GameModeDragState.DragFinished)
			{
				SoundManager.Play("TAP");
				
				EZAnimator.instance.EndAll();
				EndDrag();
			}
			else if (State == GameModeDragState.ShowQualify)
			{
				SoundManager.Play("TAP");
				EZAnimator.instance.EndAll();
				QualifyKnockout();
			}
			else if (State == GameModeDragState.ShowQualifyKnockout || State == GameModeDragState.ShowSemiFinal1 || State == GameModeDragState.ShowSemiFinal2)
			{
				SoundManager.Play("TAP");
				
				Delayed.RunAll(AddKnockout);
				EZAnimator.instance.EndAll();
				if (State == GameModeDragState.ShowQualifyKnockout)
				{
					Generator.UI.Info("QUARTER FINAL", NextDragSkipPan);
				}
				else if (State == GameModeDragState.ShowSemiFinal1)
				{
					Generator.UI.Info("SEMI FINAL", NextDragSkipPan);
				}
				else if (State == GameModeDragState.ShowSemiFinal2)
				{
					Generator.UI.Info("FINAL", NextDragSkipPan);
				}
			}
			else if (State == GameModeDragState.ShowFinal)
			{
				SoundManager.Play("TAP");
				EZAnimator.instance.EndAll();
				DragFinished();
			}
			else if (State == GameModeDragState.FinalShown)
			{
				SoundManager.Play("TAP");
				Delayed.RunAll(AddKnockout);
				EZAnimator.instance.EndAll();
				// The unlock dialog appears only when this event unlocked a level and the level
				// OID is below 24; otherwise the garage opens at once.
				if (levelUnlocked && levelInfo.OID < 24)
				{
					endScreen.Visibility = false;
					UIConfirm.LevelUnlocked(levelInfo.OID + 1, BackToMenu);
				}
				else
				{
					BackToMenu();
				}
			}
			else if (State == GameModeDragState.Knockedout)
			{
				SoundManager.Play("TAP");
				Generator.UI.Info("LOADING...", EndFinal);
			}
		}
	}
	
	protected void GetEnterDown()
	{
	}

	/// <summary>
	/// Opens the garage for the level or for the current championship and passes it the player
	/// truck, which Close keeps alive because the next mode is the garage.
	/// </summary>
	public void BackToMenu()
	{
		if (championshipResults == null)
		{
			GameModeMachine.Instance.Mode = new GameModeGarage(levelInfo, playerTruck);
		}
		else
		{
			GameModeMachine.Instance.Mode = new GameModeGarage(ChampionshipInfo.Current, playerTruck);
		}
	}

	public override void ManualGUI(GameModeMachine m)
	{
		
	}
}
