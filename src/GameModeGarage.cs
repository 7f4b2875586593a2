/*
 * Runs one timed freestyle event on a level, from loading to the results table, for either a
 * single event or a championship round. Open starts an asynchronous level load; LevelLoaded and
 * TruckLoaded place the player's truck and build two pan cameras, whose chained animations end in
 * BeginFreestyle unless a tap or key skips them. The start lights then enable input and the
 * countdown. When the timer stops, End offers a screenshot before EndFreestyle generates
 * competitor scores, pays out and fills the end screen. The static State field decides which input
 * path is live, and Close undoes what Open and the run created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameEntities;
using UnityEngine;

/// <summary>
/// Pairs a points total with its truck so entrants can be sorted by score while keeping which truck
/// earned it.
/// </summary>
public class TruckScores {
	public int      score;
	public TruckInfo truck;
	public TruckScores(int score, TruckInfo truck) {
		this.score = score;
		this.truck = truck;
	}
}

public class GameModeFreestyle : GameModeBase {
	/// <summary>
	/// Non-null only when built through the championship constructor; it decides the restart path,
	/// the owner of the results and whether finishing records championship positions.
	/// </summary>
	private ChampionshipResults championshipResults;
	private TruckInfo player;
	private Level loadedLevel;
	private UITrick trick;
	public  UITimerCountDown timer; 
	private UIEndScreen endScreen;
	private UIEndPositions positionScreen;
	private List<TruckScores> scores = new List<TruckScores>();
	private List<int> allScores = new List<int>();
	public enum             GameModeFreestyleState
	{
		None,
		StartingCameras,
		Freestyle,
		AddingScore,
		Finished,
		Screenshot
	}

	public static GameModeFreestyleState State
	{
		get
		{
			return state;
		}
		set
		{
			state = value;                        
		}
	}

	/// <summary>
	/// Static, so it outlives the instance; a restarted mode sees the previous value until
	/// VersusCameraOne sets StartingCameras again.
	/// </summary>
	public static                    GameModeFreestyleState state;     
	private UILightSimple      lights;
	public                           bool                     facebookPhoto;
	public                           bool                     twitterPhoto;
	private FreestyleResults                  freestyleResults;
	/// <summary>
	/// Entrant list from the database; CalculateCompetitorScores skips any entry whose OID matches
	/// the player's truck.
	/// </summary>
	private TruckInfo[]        competitors;
	private bool                              skipCameraPan;
	private InputiPhone        iphone;
	/// <summary>
	/// Set by the pause menu's end-run action so CalculateCompetitorScores records the player's
	/// score as 0 instead of the trick total.
	/// </summary>
	private bool  forfeit = false;
	private FreestyleResult[] results;
	private FreestyleResult result;
	/// <summary>
	/// Set in EndFreestyle only when the player finishes first; the tap and key handlers read it to
	/// decide whether to show the unlock prompt.
	/// </summary>
	private bool levelUnlocked;
	
	/// <summary>
	/// Single-event constructor: clearing ChampionshipInfo.Current makes BacktoMenu return to the
	/// level's garage rather than a championship.
	/// </summary>
	public GameModeFreestyle(int level, bool cameraPan) {
		LevelInfo levelInfo;
		Database.Level(level, out levelInfo);
		LevelInfo.Current = levelInfo;
		
		TruckInfo t;
		Database.Truck(Database.Profile.truck, out t);
		Database.Trucks(11, true, t, out competitors);
		Database.SetDifficulties(ref competitors);			
		skipCameraPan = cameraPan;
		ChampionshipInfo.Current = null;
	}
	
	/// <summary>
	/// Championship constructor: entrants come from the championship instead of a database draw,
	/// and ChampionshipInfo.Current is left as it is.
	/// </summary>
	public GameModeFreestyle(int level, ChampionshipResults championship, bool cameraPan) {
		LevelInfo levelInfo;
		Database.Level(level, out levelInfo);
		LevelInfo.Current = levelInfo;
		championshipResults = championship;
		Database.FindChampionshipEntrants(championship.OID, out competitors);
		skipCameraPan = cameraPan;
	}
	
	public Level LoadedLevel
	{
		get
		{
			return loadedLevel;
		}
	}
	
	/// <summary>
	/// Callback from the level load started in Open. A truck left over from an earlier mode is
	/// moved to the freestyle start and passed straight to TruckLoaded; otherwise a new one is
	/// created and TruckLoaded runs when it is ready. Only the start point's yaw is used, so the
	/// truck always starts upright.
	/// </summary>
	public void LevelLoaded(Level level, int id)
	{               
		loadedLevel = level;
		loadedLevel.Initialise(EventInfoType.Freestyle, false);		
		if (Generator.Trucks.PlayerTruck == null) {
			Generator.Trucks.Create("player", player, loadedLevel.FreestyleStartPosition.position, Quaternion.Euler(0, loadedLevel.FreestyleStartPosition.rotation.eulerAngles.y, 0), TruckLoaded, 0);			
		} else {
			Generator.Trucks.PlayerTruck.MoveTo(loadedLevel.FreestyleStartPosition.position, Quaternion.Euler(0, loadedLevel.FreestyleStartPosition.rotation.eulerAngles.y, 0));
			TruckLoaded(Generator.Trucks.PlayerTruck, 0);
		}        
	}
	
	
	/// <summary>
	/// Restart swaps in a fresh mode for the same level, keeping the championship if there is one.
	/// EndRun finishes at once: pending animations and delayed calls are dropped, the current trick
	/// is cancelled, input is removed, and EndFreestyle runs behind the loading message with
	/// forfeit set.
	/// </summary>
	public void InputPauseDelegate(PauseMenuAction action)
	{
		if (action == PauseMenuAction.Restart) {
			skipCameraPan = true;
			if (championshipResults != null) {
				GameModeMachine.Instance.Mode = new GameModeFreestyle(LevelInfo.CurrentOID, championshipResults,skipCameraPan);
			} else {
				GameModeMachine.Instance.Mode = new GameModeFreestyle(LevelInfo.CurrentOID, skipCameraPan);
			}
		} 
		if (action == PauseMenuAction.EndRun) {				
			forfeit = true;			
			EZAnimator.instance.EndAll();
			Delayed.RemoveAll();
			// discard freestyle score earned
			Generator.Trucks.PlayerTruck.inputController = new InputNone();
			Generator.Trucks.PlayerTruck.TrickController.CancelTrick();			
			Generator.Trucks.PlayerTruck.TrickController.Disable();
			UITrick.Visible = false;
			timer.Visibility = false;
			UIButtonDrive.Instance.Visibility = false;
			Generator.UI.Info("LOADING...", EndFreestyle);
		}
		
	}
	
	
	/// <summary>
	/// Registers the truck as the player's, initialises it against the level, builds the follow
	/// cameras and the two static pan cameras at the level's first two start points, then respawns
	/// it and begins the opening pan.
	/// </summary>
	void TruckLoaded(CarController truck, int id)
	{				
		///////////////////
		// Set Layer
		////////////////////
		truck.TruckBody.SetColliderLayers(29 + id);
		truck.SetColliderLayers(14 + id);
		
		Generator.Trucks.PlayerTruck = truck;
		truck.TruckUpgrades.Initialise(false);
		truck.TruckBody.SetColliderLayers(LayerMask.NameToLayer("TruckBody1"));
		truck.Initialise(true, loadedLevel, LevelInfo.Current);
		Settings.Instance.Game.CreateCameras(truck, loadedLevel);      		
		Generator.Cameras.CreateStatic("Pan 1", loadedLevel, null, loadedLevel.StartingCamerasStartPoint[0].position, loadedLevel.StartingCamerasStartPoint[0].rotation,70,false,0,false);
		Generator.Cameras.CreateStatic("Pan 2", loadedLevel, null, loadedLevel.StartingCamerasStartPoint[1].position, loadedLevel.StartingCamerasStartPoint[1].rotation,70,false,0,false);
		
		truck.Respawn();
		// Starts the pan chain; the last pan's callback is BeginFreestyle.
		VersusCameraOne();
		DamageTarget.PrepareAll();
	}
	
	void BeginFreestyle()
	{
		BeginFreestyle( null);
	}
	
	public override void Session()
	{
        sessionVisit++;
	}
	
	public override void Open(GameModeMachine m) {
		Jukebox.Instance.NextTrack();
		UIScreenshot.Reset();
		//Pause
		UIPause.AddDelegate(InputPauseDelegate);
		
		SoundManager.Load(SoundGroup.Game);        
		Jukebox.Volume = 80;
		Database.Truck(Database.Profile.truck, out player);
		
		// The level finishes loading later, in LevelLoaded; the UI below is created immediately,
		// so endScreen and trick exist before any callback uses them.
		Generator.Levels.Create(GameEntities.LevelInfo.Current.prefab, "GameModeFreestyle", Vector3.zero, Quaternion.identity, LevelLoaded, 1);
		endScreen = Generator.UI.CreateImmediate("ui_end_screen", "GameModeFreestyle", "ui_end_screen", null, Vector3.zero, Quaternion.identity).GetComponent<UIEndScreen>();        
		Generator.UI.CreateImmediate("ui_button_drive", "ui_button_drive", "ui_button_drive", null, Vector3.zero, Quaternion.identity).GetComponent<Menu>().Visibility = false;
		trick = Generator.UI.CreateImmediate("ui_trick", "GameModeFreestyle", "ui_trick", null, Vector3.zero, Quaternion.identity).GetComponent<UITrick>();		
		trick.Visibility = false;
		UIButtonDrive.Instance.Mode(GetType());
		endScreen.Visibility = false;
		// The pause button only sets the paused flag; the menu choices arrive through
		// InputPauseDelegate, registered above.
		UIButtonDrive.Instance.ButtonPause.SetInputDelegate(PauseDelegate);
		UIManager.instance.SetMouseTouchPtrListener(InputDelegate);           
		gameModeLoaded(5);
	}
	
	public void FreestylePositions()
	{
	}
	
	/// <summary>
	/// First pan: moves and turns the "Pan 1" camera toward end point 2 at that point's speed. Only
	/// the rotation animation's completion callback moves on to VersusCameraTwo.
	/// </summary>
	public void VersusCameraOne()
	{
		State = GameModeFreestyleState.StartingCameras;
		Generator.Cameras.EnableCamera("Pan 1");
		AnimatePosition.Do(Generator.Cameras.CameraList["Pan 1"].Camera.gameObject, EZAnimation.ANIM_MODE.To, loadedLevel.StartingCamerasEndPoint[2].position, EZAnimation.linear, loadedLevel.StartingCameraSpeed[2], 1, null, null);
		AnimateRotation.Do(Generator.Cameras.CameraList["Pan 1"].Camera.gameObject, EZAnimation.ANIM_MODE.To, loadedLevel.StartingCamerasEndPoint[2].rotation.eulerAngles, EZAnimation.linear, loadedLevel.StartingCameraSpeed[2], 1,null,VersusCameraTwo);	
	}
	
	/// <summary>
	/// Second pan, toward end point 3; the completion of its rotation starts the run.
	/// </summary>
	public void VersusCameraTwo(EZAnimation animation)
	{		
		Generator.Cameras.EnableCamera("Pan 2");		
		AnimatePosition.Do(Generator.Cameras.CameraList["Pan 2"].Camera.gameObject, EZAnimation.ANIM_MODE.To, loadedLevel.StartingCamerasEndPoint[3].position, EZAnimation.linear, loadedLevel.StartingCameraSpeed[3], 0, null, null);
		AnimateRotation.Do(Generator.Cameras.CameraList["Pan 2"].Camera.gameObject, EZAnimation.ANIM_MODE.To, loadedLevel.StartingCamerasEndPoint[3].rotation.eulerAngles, EZAnimation.linear, loadedLevel.StartingCameraSpeed[3], 0,null,BeginFreestyle);	
	}
	
	public void PauseDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			UIPause.IsPaused = true;
		}
	}
	
	/// <summary>
	/// Reached from the pan chain or from a skip by tap or key; the Freestyle check stops a repeat
	/// call from building a second set of lights and input. Input is attached but blocked until the
	/// lights reach Go, and the timer only displays the allowed time here; counting starts in
	/// StartFreestyle.
	/// </summary>
	public void BeginFreestyle(EZAnimation animation)
	{
		if (State == GameModeFreestyleState.Freestyle)
			return;
		Debug.Log("Begin");
		State = GameModeFreestyleState.Freestyle;
		Generator.Cameras.DisableCamera("Pan 1");
		Generator.Cameras.DisableCamera("Pan 2");
		trick.Visibility = true;
		lights = Generator.UI.CreateImmediate("ui_lights","GameModeFreestyle", "ui_lights", null, Vector3.zero, Quaternion.identity).GetComponent<UILightSimple>();		
		lights.AddLightChangedDelegate(StartFreestyle);		
		lights.Set(UILightSimple.Lights.None);
		lights.Show(0.5f,1.0f);
		Generator.Trucks.PlayerTruck.inputController = new InputiPhone(InputMode.Tap, InputMode.Tap);
		iphone = (InputiPhone) Generator.Trucks.PlayerTruck.inputController;
		iphone.Initialise(Generator.Trucks.PlayerTruck);
		iphone.AllowInput = false;
		timer = trick.timer;
		// Registering End here means a stopped timer moves the mode into the screenshot step.
		timer.AddDelegate(End);
		timer.TimerText.Text = TimeHelperS.MMSS(LevelInfo.Current.allowedTime);
		Generator.Trucks.PlayerTruck.ChangePreferredCamera();
		Generator.Trucks.PlayerTruck.TrickController.Enable();	

		UIButtonDrive.Instance.Visibility = true;
	}
	
	~GameModeFreestyle()
	{
		Debug.Log("GameModeFreestyle Destroyed");
	}
	/// <summary>
	/// Light-change callback; nothing happens until Go, which opens input, starts the countdown
	/// from the level's allowed time and binds the trick display to the truck's trick controller.
	/// </summary>
	public void StartFreestyle(UILightSimple.Lights light)
	{
		if (light == UILightSimple.Lights.Go) {
			UIButtonDrive.Instance.SetScreenshot(Screenshot);
			iphone.AllowInput = true;
			lights.Hide(0.5f, 1.5f);
			if (iphone != null && iphone is InputiPhone) {
				iphone.Initialise(Generator.Trucks.PlayerTruck);
			}
			timer.StartTimer(LevelInfo.Current.allowedTime);
			trick.Initialise(Generator.Trucks.PlayerTruck.TrickController);
		}
	}

	/// <summary>
	/// Builds one FreestyleResult per entrant, ranks them, and saves the player's result to the
	/// database.
	/// </summary>
	public void CalculateCompetitorScores(out FreestyleResult[] results, out FreestyleResult player)
	{
		allScores.Clear();
		player = null;
		results = null;


		if (championshipResults != null) {
			freestyleResults = new FreestyleResults(championshipResults.championship, LevelInfo.Current.OID);
		} else {
			freestyleResults = new FreestyleResults(0, LevelInfo.Current.OID);
		}

		// Seeding Random with the player's trick total makes the generated competitor scores
		// repeat whenever the total is the same.
		UnityEngine.Random.seed = Generator.Trucks.PlayerTruck.TrickController.Total;

		for (int c = 0; c <= (competitors.Length - 1); c++)
		{
            if (competitors[c].OID != Generator.Trucks.PlayerTruck.TruckInfo.OID) {
                // Each competitor draws between maxFreestyleScore less 40% times its difficulty
                // and maxFreestyleScore: with a maximum of 100000 and difficulty 0.5 the range is
                // 80000 to 100000.
                int    score   = Mathf.RoundToInt(UnityEngine.Random.Range(LevelInfo.Current.maxFreestyleScore - LevelInfo.Current.maxFreestyleScore*0.4f * competitors[c].difficulty,LevelInfo.Current.maxFreestyleScore));

                // Redraws until no other competitor has the same score; the player's score is
                // added afterwards without this check, so it can tie.
                while (allScores.Contains(score))	{
                    score = Mathf.RoundToInt(UnityEngine.Random.Range(LevelInfo.Current.maxFreestyleScore - LevelInfo.Current.maxFreestyleScore*0.4f * competitors[c].difficulty,LevelInfo.Current.maxFreestyleScore));
                }            
                allScores.Add(score);
                scores.Add(new TruckScores(score, competitors[c]));
            }
        }
        if (forfeit) {
            scores.Add(new TruckScores(0,Generator.Trucks.PlayerTruck.TruckInfo));
        } else {
            scores.Add(new TruckScores(Generator.Trucks.PlayerTruck.TrickController.Total,Generator.Trucks.PlayerTruck.TruckInfo));
        }
		// OrderBy is stable and the player was added last, so on a tie the player sorts above the
		// competitor and gets the better position.
		scores = scores.OrderBy(x => x.score).ToList();                        
				
		// Positions count down from 12 through the ascending list, so the lowest score is 12th and
		// the highest 1st; this numbering fits twelve entries in all.
		int position = 12;
		var resultsList = new List<FreestyleResult>();
		foreach (var score in scores) {
			var truck = score.truck;
			var fr = new FreestyleResult();
			fr.results = freestyleResults.OID;
			fr.truck = truck.OID;
			fr.points = score.score;
			fr.isPlayer = truck.OID == Database.Profile.truck;
			fr.position = position--;
			fr.level = LevelInfo.Current.OID;
			if (fr.isPlayer) {
				player = fr;
				player.OID = LevelInfo.Current.OID;
				Database.SetFreestyleScore(player);
			}
			resultsList.Add(fr);
		}
		results = resultsList.ToArray();
	}
	
	/// <summary>
	/// Only a Stopped timer event ends the run: the trick in progress is banked, controls are
	/// removed, and a screenshot of the trick panel is offered; OnScreenshotDone then continues to
	/// EndFreestyle.
	/// </summary>
	public void End(UITimerEventEnum evt)
	{
		if (evt == UITimerEventEnum.Stopped) {
			Generator.Trucks.PlayerTruck.TrickController.StickTrick();
			State = GameModeFreestyleState.Screenshot;
			Generator.Trucks.PlayerTruck.inputController = new InputNone();
			timer.Visibility = false;
			UIButtonDrive.Instance.Visibility = false;
			UITrick.Instance.EndScore();
			UIScreenshot.Create(OnScreenshotDone, new Menu[] { UITrick.Instance });
        }
    }

	private void OnScreenshotDone()
	{
		Generator.UI.Info("LOADING...", EndFreestyle);
	}
	
	/// <summary>
	/// Returns early if the run never reached BeginFreestyle, since the timer is only assigned
	/// there. Otherwise it freezes the scene, ranks all entrants, queues the payouts and fills the
	/// five-row results table.
	/// </summary>
	private void EndFreestyle()
	{
		if (timer == null || endScreen == null) {
			return;
		}
		timer.RemoveDelegate();
		State = GameModeFreestyleState.AddingScore;
		UITrick.Visible = false;
		endScreen.Visibility = true;
		Freezer.AddBehaviour(typeof(Wheel));
		Freezer.Frozen = true;
		Database.Trucks(out TruckInfo[] trucks);
		CalculateCompetitorScores(out results, out result);		
		// A damage total times offset of 0.3 gives 3000; two destroyed wheels then add 1000.
		float damageMoney  = 10000 * Mathf.Clamp(Generator.Trucks.PlayerTruck.DamageController.Total * LevelInfo.Current.damageOffset, 0, 10000);
		float wheelMoney   = 500 * Generator.Trucks.PlayerTruck.DamageController.destroyedWheels;
		// Clamped points are divided by the number of stuck tricks, at least 1, and capped at
		// 5000: 200000 points with multiplier 0.05 and 4 stuck tricks gives 2500. The photo reward
		// is added after the cap.
		int   sponsorship    = (int) Mathf.Clamp(Mathf.Max(Mathf.Clamp(result.points,0,10000000) * LevelInfo.Current.sponsorshipMultiplier / Mathf.Max(Generator.Trucks.PlayerTruck.TrickController.StuckTricks,1),0),0,5000);
		if (UIScreenshot.facebookPhoto) {
			sponsorship += GameVars.PhotoReward;
		}
		// positionEarnings is indexed from 0, so 1st place reads element 0.
		var entryWinnings = LevelInfo.Current.positionEarnings[result.position - 1];
		// Repairs are capped at 5000 and at half the position earnings: the 4000 above with
		// earnings of 6000 is cut to 3000, and with no earnings the bill is 0.
		int   repairBill     = (int) Mathf.Clamp(Mathf.Clamp(Mathf.RoundToInt(damageMoney + wheelMoney), 0,5000),
		                                         0, entryWinnings * 0.5f);
		positionScreen = endScreen.positions;
		// Payouts are staggered 1.5 seconds apart, skipping any that are zero: winnings at 1.5,
		// sponsor at 3, repairs at 4.5. Their tags let Close apply any still pending.
		float delay      = 1.5f;
		if (entryWinnings != 0) {
			Delayed.Add(endScreen.AddWinnings, entryWinnings, Database.MultiplierCash(), delay, "AddWinnings");
			delay += 1.5f;
		}
		if (sponsorship != 0) {
			Delayed.Add(endScreen.AddSponsor,  sponsorship, Database.MultiplierCash(), delay, "AddSponsor");
			delay += 1.5f;
		}
		if (repairBill != 0) {
			// Passed negative so the end screen subtracts the bill.
			Delayed.Add(endScreen.AddRepairs, -repairBill, delay, "AddRepairs");
		}
		
		int position = 0;		
		TruckInfo rowTruck = null;
		// Best first from here on, so an array index is the rank minus one.
		results = results.OrderByDescending(r => r.points).ToArray();
		// Twelve truck OIDs in finishing order; these become the championship positions recorded
		// at the end.
		freestyleResults.positions = new int[12];
		for (int i = 0;i < 12; i++) {
			freestyleResults.positions[i] = results[i].truck;
		}
		// Find the player position.
		int playerIndex = 0;
		foreach (FreestyleResult r in results) {
			if (r.isPlayer) break;
			playerIndex++;
		}
		// A five-row window with the player in the middle row where possible; 7 is the last start
		// that keeps five rows within twelve. Player index 0 shows rows 0 to 4, index 6 shows 4 to
		// 8, index 11 shows 7 to 11.
		int index = Mathf.Clamp(playerIndex - 2,0,7);
		position = index;
		for (int i = 0; i < 5; i++) {
			// Truck names are looked up by OID. If none matches, `rowTruck` keeps the previous
			// row's truck, or stays null on the first row.
			for (int d = 0; d < trucks.Length; d++) {
				if (trucks[d].OID == results[index + i].truck) {
					rowTruck = trucks[d];
				}
			}
	
			positionScreen.item[i].position.Text = (position + 1).ToOrdinal();
			positionScreen.item[i].score.Text = rowTruck.displayName;
			positionScreen.item[i].points.Text = results[index + i].points == 0 ? "0": results[index + i].points.ToString("#,###");
			// Cash comes from each result's own position field, set in CalculateCompetitorScores.
			positionScreen.item[i].cash.Text = LevelInfo.Current.positionEarnings[results[index + i].position - 1].ToString("c0");
			
			if ((index + i) == playerIndex) {
				positionScreen.item[i].position.renderer.material = positionScreen.highlightMaterialPositions;
				positionScreen.item[i].score.renderer.material = positionScreen.highlightMaterialScores;
				positionScreen.item[i].points.renderer.material = positionScreen.highlightMaterialScores;
				
				// A win unlocks the next level; a win with no repair bill, or with one over 4500,
				// also unlocks an achievement.
				if ((position + 1) == 1) {
					levelUnlocked = Database.SetUnlockedLevel(LevelInfo.CurrentOID + 1);
					if (repairBill == 0) {
						GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("FIRSTREPAIR"));                    
					} else if (repairBill > 4500) {
						GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("FIRSTDAMAGE"));                    
					}
				}
			}
			position++;
		}
		
		// When the player is 4th or lower, the window starts at row 1 or later, so the leader gets
		// the separate first row; otherwise the leader is already in the window and that row is
		// hidden.
		if (playerIndex >= 3) {
			for (int d = 0; d < trucks.Length; d++) {
				if (trucks[d].OID == results[0].truck) {
					rowTruck = trucks[d];
				}
			}
			positionScreen.first.position.Text = "1st";
			positionScreen.first.score.Text = rowTruck.displayName;
			positionScreen.first.points.Text = results[0].points == 0 ? "0" :results[0].points.ToString("#,###");
			positionScreen.first.cash.Text = LevelInfo.Current.positionEarnings[results[0].position - 1].ToString("c0");			
			
		} else {
			positionScreen.first.gameObject.SetActive(false);			
		}

		if (result.points > 1000000) {
			GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("ONEMILLION"));
		}
	
		// The per-level leaderboard key is built from the level OID.
		GameModeMachine.Instance.NativePlatform.SubmitScore(Scoring.GetKey("FREESTYLE_" + LevelInfo.CurrentOID), result.points);

		// Only championship runs record the finishing order.
		if (championshipResults != null) {
			Database.AddChampionshipResults(ref championshipResults, freestyleResults.positions);
		}		
	}
	
	void InputDelegate(POINTER_INFO ptr)
	{
		InputDelegate(ref ptr);
	}
	
	/// <summary>
	/// Taps count in only two states: during the pans a tap ends the animations and starts the run,
	/// and on the results screen it leaves, through the unlock prompt if a level was just unlocked.
	/// </summary>
	void InputDelegate(ref POINTER_INFO ptr)
	{
		if (State == GameModeFreestyleState.StartingCameras) {
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
				EZAnimator.instance.EndAll();
				SoundManager.Play("TAP");
				BeginFreestyle();
			}
		} else if (State == GameModeFreestyleState.AddingScore) {
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
				SoundManager.Play("TAP");
				if (levelUnlocked && LevelInfo.CurrentOID < 24) {
                    endScreen.Visibility = false;
					UIConfirm.LevelUnlocked(LevelInfo.CurrentOID + 1, BacktoMenu);
				} else {
					BacktoMenu();
				}
			}
		}
	}
	
	/// <summary>
	/// Polled each frame from ManualUpdate. Select mirrors the tap handler; Cancel skips the pans,
	/// or else opens the pause menu while the drive buttons are showing and the game is not already
	/// paused.
	/// </summary>
	protected void OnKeydown()
	{
		if (PlayerActions.Select.WasPressed) {			
			if (State == GameModeFreestyleState.StartingCameras) {
				EZAnimator.instance.StopAll();
				SoundManager.Play("TAP");
				BeginFreestyle();
			} else if (State == GameModeFreestyleState.AddingScore) {
				SoundManager.Play("TAP");
				// As on the tap path, the unlock prompt is shown only below level 24.
				if (levelUnlocked && LevelInfo.CurrentOID < 24) {
                    endScreen.Visibility = false;
					UIConfirm.LevelUnlocked(LevelInfo.CurrentOID + 1, BacktoMenu);
				} else {
					BacktoMenu();
				}
				
			}
		}
		if (PlayerActions.Cancel.WasPressed && State == GameModeFreestyleState.StartingCameras) {
			EZAnimator.instance.StopAll();
			SoundManager.Play("TAP");
			BeginFreestyle();
		} else if (PlayerActions.Cancel.WasPressed && !UIPause.IsPaused && UIButtonDrive.Instance.Visibility == true)
		{
			UIPause.IsPaused = true;
		}
	}
	
	/// <summary>
	/// Goes to the championship's garage when one is current, otherwise the level's, handing over
	/// the player's truck; Close keeps that truck alive when the next mode is the garage.
	/// </summary>
	void BacktoMenu()
	{
		float fscore;
		Database.GetTotalFreestylePoints(out fscore);
		if (ChampionshipInfo.Current != null) {
			GameModeMachine.Instance.Mode = new GameModeGarage(ChampionshipInfo.Current, Generator.Trucks.PlayerTruck);
		} else {
			GameModeMachine.Instance.Mode = new GameModeGarage(LevelInfo.Current, Generator.Trucks.PlayerTruck);            		}
	}

	/// <summary>
	/// Screenshot button during driving: hides the buttons while capturing and shows them again
	/// when done.
	/// </summary>
	void Screenshot(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			UIButtonDrive.Instance.Visibility = false;
			UIScreenshot.Create(()=>{
				UIButtonDrive.Instance.Visibility = true;
			}, null);
		}
				
	}

	/// <summary>
	/// Counts the player's 1-based place in results, which EndFreestyle left sorted best first; any
	/// exception is swallowed so reporting cannot stop Close.
	/// </summary>
	void ReportAnalytics()
	{
		try {
			if (results != null && result != null && timer != null) {
				int position = 1;
				foreach (var r in results) {
					if (r.isPlayer) break;
					position++;
				}
				Analytics.ReportFreestyle(result.points, position, timer.ElapsedTime, player, LevelInfo.Current);
			}
		} catch(Exception) {

		}
	}
	/// <summary>
	/// Reports analytics first, while the results still exist. The tagged delayed payouts run at
	/// once so leaving early does not lose them, before every delayed call is dropped. The player's
	/// truck survives only when the next mode is the garage, and the total freestyle points are
	/// submitted last.
	/// </summary>
	public override void Close(GameModeMachine m) {
		ReportAnalytics();
		if (timer != null) {
			timer.RemoveDelegate();
		}		
		DamageTarget.Clear();		
		UIPause.RemoveDelegate();
		UIManager.instance.RemoveMouseTouchPtrListener(InputDelegate);
		Generator.Trucks.PlayerTruck.DeInitialise();
		Skidmarks.Reset();
		Delayed.RunAll("AddWinnings");
		Delayed.RunAll("AddSponsor");
		Delayed.RunAll("AddRepairs");
		endScreen.Finish();
		EZAnimator.instance.StopAll();
		Delayed.RemoveAll("GameModeFreestyle");
		if (UIButtonDrive.Instance != null) {
			UIButtonDrive.Instance.Visibility = false;
		}
		if (GameModeMachine.Instance.NextGameMode.ToString() == "GameModeGarage") {
			Generator.Trucks.ClearAllExcept(Generator.Trucks.PlayerTruck);
		} else {
			Generator.Trucks.ClearAll();
		}
		Generator.Cameras.ClearAll();
		Generator.Timers.ClearAll();
		Generator.Levels.ClearAll();        
		Generator.UI.ClearAllFromType("ui_button_drive");
		Generator.Objects.ClearAllFromType("GameModeFreestyle");
		Generator.UI.ClearAllFromType("GameModeFreestyle");
		Delayed.RemoveAll();		        
        DamageTargetSettings.DestroyAll();
		float fscore;
		Database.GetTotalFreestylePoints(out fscore);

		GameModeMachine.Instance.NativePlatform.SubmitScore(Scoring.GetKey("TOTAL_FREESTYLE"), (long)fscore);
	}
	
	/// <summary>
	/// Drives the countdown by hand each frame, then polls keys.
	/// </summary>
	public override void ManualUpdate(GameModeMachine m) {
		if (timer != null) {
			timer.ManualUpdate();
		}
		OnKeydown();
	}
}
