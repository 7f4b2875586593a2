using GameEntities;
using Multiplayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Game mode multiplayer.
/// </summary>
public class GameModeMultiplayer : GameModeBase
{
	/// <summary>
	/// The state of the multiplayer game mode.
	/// </summary>
	public enum GameModeMultiplayerState
	{
		Selecting,	// Host is selecting levels
		Loading,	// Clients loading levels
		Playing,	// Host begins race start timer, clients wait for invitation
		Finished,	// Race has finished, waiting to reset and preload level in preperation of next
		NextLevel,	// Received new level info and preloaded it
		// If not last race load level and play back out
	    // Timer shows waiting for other players to finish
		Quitting,	// Game restarting or quitting to menu
	}

	/// <summary>
	/// The match types.
	/// </summary>
	public enum MatchType
	{
		InviteFriends,
		QuickMatch,
		Invited,
	}
	
	/// <summary>
	/// The player information.
	/// </summary>
	public class PlayerInfo
	{
		public string	name;					// Player name
		public MultiplayerDeserializer[]		deserializers;	// Rigidbody state deserializers
		public MultiplayerSerializer[]			serializers;	// Rigidbody state serializers
		public MultiplayerInputSerializer		inputSerializer;	// Player input state serializer
		public MultiplayerInputDeserializer		inputDeserializer;	// Player input state deserializer
		public long		participantId;	// Match participant id
		public int		score;			// Score
		public int		position;		// Position
		public CarController	truck;		// CarController representing the player
		public bool		me;				// Whether this player is the player or remote
		public bool		spawned;		// Whether the player has spawned
		public float	lastSync;		// Last time events were synchronized
		public bool		ready;			// Whether the player is ready to play
		public float	lastMessage;	// Last time something was received
		public bool		teleport = true;	// Whether an item should respawn

		public override string ToString ()
		{
			return string.Format ("[PlayerInfo: name={0}, deserializers={1}, serializers={2}, inputSerializer={3}, inputDeserializer={4}, participantId={5}, score={6}, position={7}, truck={8}, me={9}, spawned={10}, lastSync={11}, ready={12}, lastMessage={13}, teleport={14}]", name, deserializers, serializers, inputSerializer, inputDeserializer, participantId, score, position, truck, me, spawned, lastSync, ready, lastMessage, teleport);
		}
	}

	public enum CurrentLevel
	{
		First,
		Second,
		Third,
	}

	/// <summary>
	/// Player information.
	/// </summary>
	Dictionary<long, PlayerInfo>	players = new Dictionary<long, PlayerInfo> ();

	/// <summary>
	/// The network.
	/// </summary>
	P2PNetwork		network;
	/// <summary>
	/// The loaded level.
	/// </summary>
	Level			loadedLevel;
	/// <summary>
	/// The level info.
	/// </summary>
	LevelInfo		levelInfo;
	/// <summary>
	/// The state.
	/// </summary>
	GameModeMultiplayerState		state;
	/// <summary>
	/// Time last state has changed.
	/// </summary>
	float			stateChangedTime;
	/// <summary>
	/// The end scores coroutine.
	/// </summary>
	Coroutine		endScores;
	/// <summary>
	/// The update coroutine.
	/// </summary>
	Coroutine		update;
	/// <summary>
	/// The last ready check.
	/// </summary>
	float			checkReady;
	/// <summary>
	/// The player
	/// </summary>
	PlayerInfo		me;

	/// <summary>
	/// The scores.
	/// </summary>
	UIMultiScores		scores;
	/// <summary>
	/// The trick.
	/// </summary>
	UITrick				trick;
	/// <summary>
	/// The end screen.
	/// </summary>
	UIEndScreen			endScreen;
	/// <summary>
	/// The setup screen.
	/// </summary>
	UIMultiplayerSetup	setup;
	/// <summary>
	/// The buttons.
	/// </summary>
	UIButtonDrive		buttons;
	/// <summary>
	/// The responsive checked.
	/// </summary>
	float				responsiveChecked;
	/// <summary>
	/// The lights.
	/// </summary>
	UILightSimple		lights;

	/// <summary>
	/// Whether disconnections can be imminent.
	/// </summary>
	bool				disconnectionImminent;
	/// <summary>
	/// The player count.
	/// </summary>
	int					playerCount;

	/// <summary>
	/// The load.
	/// </summary>
	Load				load;

	/// <summary>
	/// The current level.
	/// </summary>
	CurrentLevel		currentLevel;

	/// <summary>
	/// Initializes a new instance of the <see cref="GameModeMultiplayer"/> class.
	/// </summary>
	/// <param name="playerCount">Player count.</param>
	public GameModeMultiplayer (int playerCount)
	{
		this.playerCount = playerCount;
		Connect ();
	}

	public GameModeMultiplayerState State
	{
		get
		{
			return state;
		}
		set
		{
			var previousState = state;
			state = value;
			StateChange (previousState, state);
			stateChangedTime = Time.time;
			Debug.Log ("State: " + previousState.ToString () + " to " + state.ToString ());
		}
	}

	/// <summary>
	/// Open the specified game mode machine.
	/// </summary>
	/// <param name="m">M.</param>
	public override void Open (GameModeMachine m)
	{
		// Mobile data only warns and carries on; no connection returns to the main menu.
		if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) 
		{
			Generator.UI.Confirm (null, "Internet", "Using multiplayer on mobile data can use up your quota, try switching to wi-fi to avoid high data costs.", "Ok");
		}

		else if (Application.internetReachability == NetworkReachability.NotReachable) 
		{
			Generator.UI.Confirm (null, "Internet", "No internet connection found, please connect to the internet before using multiplayer!", "Ok");
			GameModeMachine.Instance.Mode = new GameModeMainMenu(Database.Profile.truck);
			return;
		}


		Jukebox.Instance.NextTrack ();
		SoundManager.Load (SoundGroup.Game);
		setup = Generator.UI.CreateImmediate ("ui_multiplayer_setup", GetType ().Name, "ui_multiplayer_setup", null, Vector3.zero, Quaternion.identity).GetComponent<UIMultiplayerSetup> ();
		setup.SetupVisibility = false;
		gameModeLoaded (10);
		update = GameModeMachine.Instance.StartCoroutine (Update ());
		network.StartQuickMatch (playerCount, 0, 1);
		UIPause.ShowEndRun (false);
	}

	/// <summary>
	/// Connect this instance.
	/// </summary>
	void Connect ()
	{
		if (network != null) {
			network.Disconnect ();
		}
		// Flags come from the platform and, on mobile, from whether the profile truck is a mobile
		// truck.
		var flags = Application.isMobilePlatform ? 0x1 : 0x2;
		if (Application.isMobilePlatform && Database.IsMobileTruck (Database.Profile.truck) == false) {
			flags |= 0x2;
		}
		network = new P2PNetwork (playerCount, 0, flags);
		network.OnMessage += OnMessage;
		network.OnStarting += OnStarting;
		network.OnWaiting += OnWaiting;
		network.OnError += OnError;
		network.OnClose += OnClose;
		network.OnAsk += OnAsk;
		network.OnPeerDisconnected += OnPlayerDisconnected;
		network.OnPeerDisconnected += OnPeerDisconnected;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	IEnumerator Update ()
	{
		while (this != null) 
		{
			network.FixedUpdate ();
			Synchronize ();

			CheckEnd ();
			CheckNextLevel ();
			CheckScore ();
			CheckReady ();
			UpdateTimer ();

			yield return new WaitForFixedUpdate ();
		}
	}

	/// <summary>
	/// Manuals fixed update. This is actioned by the game mode machine
	/// to allow QDebug to work.
	/// </summary>
	/// <param name="m">M.</param>
	public override void ManualFixedUpdate (GameModeMachine m)
	{
	}

	/// <summary>
	/// Updates the timer.
	/// </summary>
	void UpdateTimer ()
	{
		if (trick == null || trick.timer == null || state != GameModeMultiplayerState.Playing) {
			return;
		}
		trick.timer.ManualUpdate ();
	}

	/// <summary>
	/// Checks the ready states across all players.
	/// </summary>
	void CheckReady ()
	{
		// Ready checks run at most every half second rather than every fixed step.
		if (Time.time - checkReady > 0.5f) 
		{
			if (network.IsServer) {
				if (state != GameModeMultiplayerState.Loading) {
					return;
				}
				// Only the host starts the round, once every player has reported ready; the round
				// lasts 120 seconds.
				if (PlayersReady ()) {
					Begin begin = new Begin ();
					begin.duration = 120;
					network.SendReliableAll (begin);
				}
			}

			if (State == GameModeMultiplayerState.Loading) {
				// A player reports ready only after every known participant's truck, local and
				// remote, has spawned.
				if (players.Values.Where (p => p.spawned == false).Count () == 0) {
					SendReady ();
				}
			}
			checkReady = Time.time;
		}
	}

	/// <summary>
	/// Determines whether there are more levels to play to in this bout.
	/// </summary>
	/// <returns><c>true</c> if there are more levels this bout; otherwise, <c>false</c>.</returns>
	bool HasMoreLevels ()
	{
		// True only while the next index is inside both the host's chosen count and the levels
		// array; with count 2 and index 1 this is false, ending the bout.
		return load.index + 1 < load.count && load.index + 1 < load.levels.Length;
	}

	/// <summary>
	/// Checks the next level.
	/// </summary>
	void CheckNextLevel ()
	{
		if (network.IsServer) {
			if (state != GameModeMultiplayerState.NextLevel) {
				return;
			}
			if (PlayersReady ()) {
				// Moves on only if another level is left and at least one other player remains;
				// otherwise everyone is told to disconnect and the host leaves too.
				if (HasMoreLevels() && PlayersConnected() > 1) {
					SendLoad (load.index + 1, load.levels, load.count);
				} else {
					network.SendReliableAll (new Disconnect ());
					Quit ();
				}
			}
		}
	}

	/// <summary>
	/// Checks the score.
	/// </summary>
	/// <param name="forceSend">If set to <c>true</c> force send.</param>
	void CheckScore (bool forceSend = false)
	{
		if (state != GameModeMultiplayerState.Playing && forceSend == false) {
			return;
		}
		if (me == null || me.truck == null || me.truck.TrickController == null) {
			return;
		}
		// Sends only when the trick total changed since the last known score, unless forced; the
		// local score itself is updated when the Score message comes back through OnMessage.
		if (me.score != me.truck.TrickController.Total || forceSend) {
			if (me.truck.TrickController.IsEnabled) {
				Score score = new Score ();
				score.score = me.truck.TrickController.Total;
				network.SendReliableAll (score);
			}
		}
	}

	/// <summary>
	/// Checks the end of the game mode.
	/// </summary>
	void CheckEnd ()
	{
		if (network.IsServer) {
			if (State != GameModeMultiplayerState.Playing) {
				return;
			}

			// The host alone decides the round has ended, when its own timer stops, and tells
			// every player.
			if (trick.timer.State == UITimerEventEnum.Stopped) {
				network.SendReliableAll (new End ());
			}
		}
	}

	/// <summary>
	/// Synchronize this instance.
	/// </summary>
	void Synchronize ()
	{
		// If we're connected start synchronizing the players data
		if (network.ConnectionCompleted == false)  {
			return;
		}
		// Check we have a players info
		if (me == null) {
			// The local player entry only exists once the participant list has arrived, so this is
			// retried every update until it does.
			if (players.ContainsKey (network.ParticipantId)) {
				me = players [network.ParticipantId];
			}
		}

		else 
		{
			// Check we're spawned and ready to serialize and deserialize
			if (me.spawned) {
				// Serialize and send rigidbody states
				bool forceTeleport = Time.time - me.truck.respawnTime <= 0.2f;
				// Ordinary updates are throttled to the network latency, held between 0.05 and 0.1
				// seconds.
				if (Time.time - me.lastSync > Mathf.Clamp (network.Latency, 0.05f, 0.1f) || forceTeleport) {
					if (forceTeleport) {
						// The three bodies are chassis, front and back, matching the serializer
						// ids 0, 1 and 2 set when the local truck spawns.
						for (int i = 0; i < 3; i++) {
							var value = me.serializers [i].Data;
							value.teleport = true;
							me.serializers [i].Data = value;
						}
						network.SendReliableAll (me.serializers [0].Data, true);
                        network.SendReliableAll (me.serializers [1].Data, true);
                        network.SendReliableAll (me.serializers [2].Data, true);
					} else {
						network.SendUnreliableAll (me.serializers [0].Data, true);
                        network.SendUnreliableAll (me.serializers [1].Data, true);
                        network.SendUnreliableAll (me.serializers [2].Data, true);
					}
					me.lastSync = Time.time;
				}
				// Serialize and send input
				if (me.inputSerializer.Changed) {
					network.SendUnreliableAll (me.inputSerializer.Data, true);
				}
			}
		}
	}

	/// <summary>
	/// Load the specified Load.
	/// </summary>
	/// <param name="load">Load.</param>
	void Load (Load load)
	{
		// A load with no levels or an out-of-range index is ignored, leaving the current state
		// unchanged.
		if (load.levels == null || load.index < 0 || load.index >= load.levels.Length) {
			Debug.Log ("Invalid level load: " + load.ToString ());
			return;
		}
		State = GameModeMultiplayerState.Loading;
		this.load = load;

		Database.Level (load.levels [load.index], out levelInfo);
		if (endScores != null) {
			GameModeMachine.Instance.StopCoroutine (endScores);
		}
		// All UI of this mode is rebuilt for each level, so screens from the previous level never
		// linger.
		Generator.UI.ClearAllFromType (GetType().Name);
		buttons = Generator.UI.CreateImmediate ("ui_button_drive", GetType ().Name, "ui_button_drive", null, Vector3.zero, Quaternion.identity).GetComponent<UIButtonDrive> ();
		UIButtonDrive.Instance.Mode (GetType ());
		// The respawn button is shrunk to nothing, so players cannot respawn during a multiplayer
		// round.
		buttons.ButtonRespawn.SetSize (0, 0);
		buttons.Visibility = false;
		trick = Generator.UI.CreateImmediate ("ui_trick", GetType ().Name, "ui_trick", null, Vector3.zero, Quaternion.identity).GetComponent <UITrick> ();
		scores = Generator.UI.CreateImmediate ("ui_multiplayer_scores", GetType ().Name, "ui_multiplayer_scores", null, Vector3.zero, Quaternion.identity).GetComponent <UIMultiScores> ();
		scores.Visibility = false;
		endScreen = Generator.UI.CreateImmediate ("ui_end_screen", GetType ().Name, "ui_end_screen", null, Vector3.zero, Quaternion.identity).GetComponent <UIEndScreen> ();
		endScreen.Visibility = false;
		lights = Generator.UI.CreateImmediate ("ui_lights", GetType ().Name, "ui_lights", null, Vector3.zero, Quaternion.identity).GetComponent <UILightSimple> ();
		lights.Visibility = false;

		loadedLevel = Generator.Levels.Create (levelInfo.prefab, GetType ().Name, Vector3.zero, Quaternion.identity, null, 1);
		loadedLevel.Initialise (EventInfoType.ON_TV, false);

		UIButtonDrive.Instance.ButtonPause.SetInputDelegate (PauseDelegate);

		// The local truck is spawned before the spawn message is sent, since the message reads its
		// truck, position and upgrades.
		CarController player = SpawnPlayerTruck (load);
		SendSpawnToPlayers (player);
		Score (network.ParticipantId, new Score ());
		OnWaiting ("Waiting for others...");
	}

	public void PauseDelegate (ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) 
		{
			UIPause.IsPaused = true;
		}
	}

	/// <summary>
	/// Begin the specified begin.
	/// </summary>
	/// <param name="begin">Begin.</param>
	void Begin (Begin begin)
	{
		DamageTarget.PrepareAll ();

		State = GameModeMultiplayerState.Playing;
		trick.Visibility = true;
		buttons.Visibility = true;
		// Input stays blocked until the lights reach Go; the timer starts at that moment and the
		// scores appear 2.5 seconds later.
		lights.AddLightChangedDelegate ((light) => { 
			if (light == UILightSimple.Lights.Go) {
				me.truck.inputController.Blocked = false;
				lights.Hide (0.5f, 1.5f);
				trick.timer.StartTimer (begin.duration);
				Delayed.Add (() => {
					scores.Visibility = true;
					trick.Initialise (me.truck.TrickController);
				}, 2.5f, GetType ().Name);
			}
		});
		lights.Visibility = true;
		lights.Set (UILightSimple.Lights.None);
		lights.Show (0.5f, 1);
		Generator.UI.CloseInfo ();
		Generator.UI.CloseConfirm ();
	}

	/// <summary>
	/// End the specified end.
	/// </summary>
	/// <param name="end">End.</param>
	void End (End end)
	{
		// Ready flags are cleared at the end so the next level waits for every player to dismiss
		// the results.
		SetPlayersReady (false);
		State = GameModeMultiplayerState.Finished;
		if (me != null && me.truck != null) {
			// The trick in progress is banked and tricks are disabled before the final score is
			// sent, so the sent total cannot change afterwards.
			me.truck.TrickController.StickTrick ();
			me.truck.inputController.Blocked = true;
			trick.EndScore ();
			me.truck.TrickController.IsEnabled = false;

			Score score = new Score ();
			score.score = me.truck.TrickController.Total;
			network.SendReliableAll (score);

			endScores = GameModeMachine.Instance.StartCoroutine (EndScores ());
		}
	}

	/// <summary>
	/// Skips to the end.
	/// </summary>
	/// <param name="ptr">Ptr.</param>
	void SkipEnd (POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			UIManager.instance.RemoveMouseTouchPtrListener (SkipEnd);
			State = GameModeMultiplayerState.NextLevel;
			// Pending reward animations are run at once so the totals are applied even when the
			// player skips.
			Delayed.RunAll (endScreen.AddWinnings);
			Delayed.RunAll (endScreen.AddSponsor);
			Delayed.RunAll (endScreen.AddRepairs);
			endScreen.Finish ();
			endScreen.Visibility = false;
			EZAnimator.instance.StopAll ();

			// With no further level or no one else left, the disconnect path decides whether to
			// quit.
			if (HasMoreLevels () && PlayersConnected() > 1) {
				SendReady ();
				OnWaiting ("Waiting for others...");
			}
			else {
				AllPlayersDisconnected ();
			}
		}
	}

	/// <summary>
	/// Ends the scores.
	/// </summary>
	IEnumerator EndScores ()
	{
		yield return new WaitForSeconds (0.5f);

		scores.Visibility = false;
		UIButtonDrive.Instance.Visibility = false;

		yield return new WaitForSeconds (3);

		UIManager.instance.AddMouseTouchPtrListener (SkipEnd);
		endScreen.Visibility = true;

		var positionScreen = endScreen.positions;
		var orderedPlayers = players.Values.OrderByDescending (o => o.score).ToArray ();
		
		int x, myPos = 0;
		positionScreen.first.gameObject.SetActive (false);
		
		// Prize money by placing: first gets 10000 and second to fourth get 1000 each; indexing
		// assumes no more than four players and four rows.
		float[] positionEarnings = new float[] { 10000f, 1000, 1000, 1000 };
		// Rows are filled from last to first; rows past the number of players are blanked so stale
		// names from a previous level do not show.
		for (x = positionScreen.item.Count - 1; x >= 0; x--) {
			if (x < orderedPlayers.Length) {
				positionScreen.item [x].position.Text = (x + 1).ToOrdinal ();
				if (orderedPlayers [x].me) {
					positionScreen.item [x].score.Text = "YOU";
					myPos = x;
				} else {
					positionScreen.item [x].score.Text = orderedPlayers [x].name;
				}
				positionScreen.item [x].points.Text = orderedPlayers [x].score.ToString ("N0");
				positionScreen.item [x].cash.Text = positionEarnings[x].ToString("c0");
			} else {
				positionScreen.item [x].position.Text = string.Empty;
				positionScreen.item [x].score.Text = string.Empty;
				positionScreen.item [x].points.Text = string.Empty;
				positionScreen.item [x].cash.Text = string.Empty;
			}
		}

		// Repair loss scales the truck's damage total by the level's damage offset, clamped to
		// 0..10000, then multiplied by 10000.
		float loss = 10000f * Mathf.Clamp (me.truck.DamageController.Total * levelInfo.damageOffset, 0, 10000);
		float lossWheels = 500f * me.truck.DamageController.destroyedWheels;

		int sponsor = 0;
		if (UIScreenshot.facebookPhoto) {
			sponsor += GameVars.PhotoReward;
		}

		// Calculate repairs cost
		int repairs = Mathf.Clamp (Mathf.RoundToInt ((loss + lossWheels) * 0.25f), 0, 500);
		// myPos stays 0 if the local player is not found, which would pay first-place winnings.
		int winning = Mathf.RoundToInt (positionEarnings [myPos]);

		// Each reward line is shown 1.5 seconds after the previous one, and skipped when its
		// amount is zero.
		float delay = 1.5f;
		if (winning != 0) {
			Delayed.Add (endScreen.AddWinnings, winning, Database.MultiplierCash (), delay, "AddWinnings");
			delay += 1.5f;
		}
		if (sponsor != 0) {
			Delayed.Add (endScreen.AddSponsor, sponsor, Database.MultiplierCash (), delay, "AddSponsor");
			delay += 1.5f;
		}
		if (repairs != 0) {
			Delayed.Add (endScreen.AddRepairs, -repairs, delay, "AddRepairs");
		}
	}

	/// <summary>
	/// Ready the specified participantId.
	/// </summary>
	/// <param name="participantId">Participant id.</param>
	void Ready (long participantId)
	{
		PlayerInfo info;
		if (players.TryGetValue (participantId, out info)) {
			info.ready = true;
		}
	}

	/// <summary>
	/// Score the specified participantId and score.
	/// </summary>
	/// <param name="participantId">Participant id.</param>
	/// <param name="score">Score.</param>
	void Score (long participantId, Score score)
	{
		PlayerInfo info;
		if (players.TryGetValue (participantId, out info)) {
			info.score = score.score;
		}

		if (scores != null) {
			var orderedPlayers = players.Values.OrderByDescending (o => o.score).ToArray ();
			for (int i = 0; i < 4; i++) {
				if (i <= orderedPlayers.Length - 1) {
					scores.scores [i].Text = orderedPlayers [i].name + "    " + Color.yellow + orderedPlayers [i].score.ToString ("N0");
				} else {
					scores.scores [i].Text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Buffers the rigidbody position.
	/// </summary>
	/// <param name="participantId">Participant identifier.</param>
	/// <param name="position">Position.</param>
	void BufferRigidbody (long participantId, RigidbodyPosition position)
	{
		// The local player's own states are not expected here; this only logs and still looks the
		// id up.
		if (participantId == network.ParticipantId) {
			Debug.Log ("Not Good: " + position.ToString ());
		} 

		PlayerInfo info;
		if (players.TryGetValue (participantId, out info)) {
			if (info.spawned) {
				if (info.deserializers == null || position.id < 0 || position.id >= info.deserializers.Length) {
					Debug.Log ("Unknown rigidbody id: " + position.ToString ());
					return;
				}
				info.deserializers[position.id].Buffer(position.time, position.position, position.rotation, position.velocity, position.angularVelocity, position.teleport);
			} else {
				Debug.Log ("Player not spawned, can't move it");
			}
		}
		else {
			// A state from an unknown participant throws, since no truck exists to move.
			throw new Exception ("Unable to locate deserializer: " + position.ToString());
		}
	}

	/// <summary>
	/// Synchronize the controls.
	/// </summary>
	/// <param name="participantId">Participant identifier.</param>
	/// <param name="controls">Controls.</param>
	void SynchronizeControls (long participantId, Controls controls)
	{
		PlayerInfo info;
		if (players.TryGetValue (participantId, out info)) {
			if (info.spawned) {
				info.inputDeserializer.Synchronize (controls);
			}
		}
		else {
			throw new Exception ("Unable to locate deserializer: " + controls.ToString());
		}
	}

	/// <summary>
	/// Gets a player from the participant id. Also creates an empty
	/// player if none exists.
	/// </summary>
	/// <returns>The player.</returns>
	/// <param name="participantId">Participant identifier.</param>
	PlayerInfo GetPlayer (long participantId)
	{
		if (!players.ContainsKey (participantId)) {
			// Creates an unnamed entry when a spawn arrives before the participant list.
			AddPlayerInfo (participantId, string.Empty, participantId == network.ParticipantId);
		}
		return players [participantId];
	}

	/// <summary>
	/// Spawns the remote truck.
	/// </summary>
	/// <param name="participantId">Participant identifier.</param>
	/// <param name="spawn">Spawn.</param>
	void SpawnRemoteTruck (long participantId, Spawn spawn)
	{
		var player = GetPlayer (participantId);
		// A repeated spawn for the same player replaces the old truck instead of adding a second
		// one.
		if (player.truck != null) {
			Generator.Trucks.Remove (player.participantId.ToString());
		}
		TruckInfo truckInfo;
		Database.Truck (spawn.truck, out truckInfo);
		if (truckInfo == null) {
			throw new Exception ("Unable to spawn remote truck as it's returned null from database: " + spawn.ToString ());
		}
		player.truck = Generator.Trucks.Create (player.participantId.ToString(), truckInfo, spawn.position, spawn.rotation);
		// Remote trucks get no local input; their controls arrive through the input deserializer.
		player.truck.inputController = new InputNone ();
		player.truck.inputController.Blocked = false;
		player.name = spawn.name;
		UpgradeInfo[] upgrades = new UpgradeInfo[5];
		Database.Upgrade (UpgradeType.Engine, spawn.engine, out upgrades [0]);
		Database.Upgrade (UpgradeType.Intake, spawn.intake, out upgrades [1]);
		Database.Upgrade (UpgradeType.Exhaust, spawn.exhaust, out upgrades [2]);
		Database.Upgrade (UpgradeType.Transmission, spawn.transmission, out upgrades [3]);
		Database.Upgrade (UpgradeType.Suspension, spawn.suspension, out upgrades [4]);
		player.truck.TruckUpgrades.Initialise (false, upgrades);
		player.truck.Initialise (false, loadedLevel, levelInfo);
		player.truck.TruckBody.SetColliderLayers (LayerMask.NameToLayer ("TruckBody1"));
		player.truck.SetColliderLayers (LayerMask.NameToLayer ("Wheel1"));
		// Wheel damage is effectively unlimited so wheels are not lost during a round.
		player.truck.DamageController.maxWheelDamage = int.MaxValue;
		player.truck.Respawn ();
		// Deserializer ids 0, 1 and 2 must match the sender's serializer order of chassis, front
		// and back.
		player.deserializers = new MultiplayerDeserializer[3];
		player.deserializers[0] = MultiplayerDeserializer.Add(player.truck.TruckChassis.gameObject, participantId, 0, 0.15f, network);
		player.deserializers[1] = MultiplayerDeserializer.Add(player.truck.TruckFront.gameObject, participantId, 1, 0.15f, network);
		player.deserializers[2] = MultiplayerDeserializer.Add(player.truck.TruckBack.gameObject, participantId, 2, 0.15f, network);
				
		player.inputDeserializer = player.truck.TruckChassis.gameObject.AddComponent<MultiplayerInputDeserializer> ();
		player.spawned = true;
		Score (participantId, new Score ());
		player.truck.Respawn ();
	}

	/// <summary>
	/// Spawns the local truck.
	/// </summary>
	/// <returns>CarController.</returns>
	/// <param name="load">Load.</param>
	CarController SpawnPlayerTruck (Load load)
	{
		me = GetPlayer (network.ParticipantId);
		if (me.truck != null) {
			Generator.Trucks.Remove (me.participantId.ToString());
		}
		me.name = "YOU";
		TruckInfo truckInfo;
		Database.Truck (Database.Profile.truck, out truckInfo);
		if (truckInfo == null) {
			throw new Exception ("Trying to spawn player truck but truckInfo is null");
		}
		Generator.Cameras.ClearAll ();
		me.truck = Generator.Trucks.Create (me.participantId.ToString(), truckInfo, load.position, load.rotation);
		Generator.Trucks.PlayerTruck = me.truck;
		me.truck.TruckUpgrades.Initialise (false);
		me.truck.Initialise (true, loadedLevel, levelInfo);
		me.truck.Respawn ();
		var itouch = new InputiPhone(InputMode.Tap, InputMode.Tap);
		me.truck.inputController = itouch;
		itouch.Initialise (me.truck);
		itouch.Blocked = true;
		itouch.AllowInput = true;
		me.truck.TruckBody.SetColliderLayers (LayerMask.NameToLayer ("TruckBody1"));
		me.truck.SetColliderLayers (LayerMask.NameToLayer ("Wheel1"));
		me.truck.TrickController.Enable ();
		me.truck.TrickController.OverTimeAllowed = false;
		// The local player has no deserializers, so states addressed to it are rejected by the id
		// range check.
		me.deserializers = new MultiplayerDeserializer[0];
		me.serializers = new MultiplayerSerializer[3];
		me.truck.DamageController.maxWheelDamage = int.MaxValue;
		me.serializers [0] = MultiplayerSerializer.Add (me.truck.TruckChassis.gameObject, 0, network);
		me.serializers [1] = MultiplayerSerializer.Add (me.truck.TruckFront.gameObject, 1, network);
		me.serializers [2] = MultiplayerSerializer.Add (me.truck.TruckBack.gameObject, 2, network);
		me.inputSerializer = me.truck.TruckChassis.gameObject.AddComponent<MultiplayerInputSerializer> ();
		me.spawned = true;
		Settings.Instance.Game.CreateCameras (me.truck, loadedLevel);
		me.truck.ChangePreferredCamera ();
		Generator.UI.Info ("Waiting for players...", string.Empty);
		me.truck.Respawn ();
		return me.truck;
	}

	/// <summary>
	/// Quit to the main menu
	/// </summary>
	void Quit ()
	{
		bool end = false;
		// Quitting after a round has been played leads to the garage with the truck used; quitting
		// earlier goes to the main menu.
		if (state > GameModeMultiplayerState.Playing) {
			end = true;
		}
		State = GameModeMultiplayerState.Quitting;
		network.Disconnect ();
		if (end && levelInfo != null && me != null && me.truck != null) {
			GameModeMachine.Instance.Mode = new GameModeGarage (levelInfo, me.truck);
		} else {
			GameModeMachine.Instance.Mode = new GameModeMainMenu (Database.Profile.truck);
		}
	}

	/// <summary>
	/// Info the specified message.
	/// </summary>
	/// <param name="message">Message.</param>
	void Information (Information message)
	{
		Generator.UI.CloseConfirm ();
		Generator.UI.Confirm (Quit, "Multiplayer", message.message, "QUIT", true);
	}

	/// <summary>
	/// Information this instance is waiting.
	/// </summary>
	void OnWaiting (string message)
	{
		Generator.UI.CloseConfirm ();
		Generator.UI.Confirm (Quit, "Multiplayer", message, "QUIT", true);
	}

	/// <summary>
	/// Callback sent when a message has been received from the network.
	/// </summary>
	/// <param name="participantId">Participant identifier.</param>
	/// <param name="message">Message.</param>
	void OnMessage (long participantId, IMessage message)
	{
		if (!(message is RigidbodyPosition) && !(message is Controls)) {
			Debug.Log (message.GetType().Name);
		}
		if (message is Spawn) {
			SpawnRemoteTruck (participantId, (Spawn)message);
		}
		else if (message is RigidbodyPosition) {
			BufferRigidbody (participantId, (RigidbodyPosition)message);
		}
		else if (message is Controls) {
			SynchronizeControls (participantId, (Controls)message);
		}
		else if (message is Load) {
			Load ((Load)message);
		}
		else if (message is End) {
			End ((End)message);
		}
		else if (message is Score) {
			Score (participantId, (Score)message);
		}
		else if (message is Ready) {
			Ready (participantId);
		}
		else if (message is Begin) {
			Begin ((Begin)message);
		}
		else if (message is Information) {
			Information ((Information)message);
		}
		else if (message is Disconnect) {
			Quit ();
		}
	}

	/// <summary>
	/// Callback sent when everyone is ready to start.
	/// </summary>
	/// <param name="participants">Participants.</param>
	void OnStarting (long[] participants)
	{
		foreach (var participant in participants) {
			AddPlayerInfo (participant, string.Empty, participant == network.ParticipantId);
		}

		if (network.IsServer) {
			StartLevelSelection ();
		} else {
			Generator.UI.Confirm (Quit, "Multiplayer", "Waiting for host...", "QUIT", true);
		}
	}

	/// <summary>
	/// Starts the level selection.
	/// </summary>
	void StartLevelSelection ()
	{
		network.SendReliableAll (new Information("The host is selecting levels... please wait..."), true);
		Generator.UI.CloseConfirm ();

		setup.SetupVisibility = true;
		setup.OnQuit -= Quit;
		setup.OnQuit += Quit;
		setup.OnStart -= SendLevelSelection;
		setup.OnStart += SendLevelSelection;
	}

	/// <summary>
	/// Sends the level selection.
	/// </summary>
	void SendLevelSelection (int first, int second, int third)
	{
		GameModeMachine.Instance.StartCoroutine (SendLevelSelectionAsync (first, second, third));
		Generator.UI.Info ("Loading...", string.Empty);
	}

	/// <summary>
	/// Sends the level selection async.
	/// </summary>
	/// <returns>The level selection async.</returns>
	/// <param name="first">First.</param>
	/// <param name="second">Second.</param>
	/// <param name="third">Third.</param>
	IEnumerator SendLevelSelectionAsync (int first, int second, int third)
	{
		setup.SetupVisibility = false;
		yield return new WaitForSeconds (0.5f);
		// An unpicked level is passed as 0, so 0 in second ends the bout at one level and 0 in
		// third at two; a 0 second with a non-zero third still counts as one.
		int count = second == 0 ? 1 : (third == 0 ? 2 : 3);
		SendLoad (0, new int[] {first, second, third}, count);
	}

	/// <summary>
	/// Sends the load.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="levels">Levels.</param>
	/// <param name="count">Count.</param>
	void SendLoad (int index, int[] levels, int count)
	{
		// Ready flags are cleared before the load goes out, so the host waits for every player to
		// report ready again on the new level.
		SetPlayersReady (false);

		// The host builds the level from its number, so level 7 loads the prefab "level_07"; the
		// D2 format pads single digits.
		loadedLevel = Generator.Levels.Create (string.Format ("level_{0:D2}", levels [index]), GetType ().Name, Vector3.zero, Quaternion.identity, null, 0);
		loadedLevel.Initialise (EventInfoType.ON_TV, false);
		load = new Load ();
		load.index = index;
		load.levels = levels;
		load.count = count;
		// A fresh spawn point is taken for each player before sending, so each participant gets
		// its own start position in the same reused Load object.
		foreach (var player in players.Values) {
			load.position = loadedLevel.GetSpawnPoint ();
			load.rotation = Quaternion.identity;
			network.SendReliable (player.participantId, load);
		}

		Debug.Log ("TEST");
	}

	void SendReady ()
	{
		network.SendReliableAll (new Ready ());
	}

	/// <summary>
	/// Sends a spawn of the truck to all players
	/// </summary>
	/// <param name="player">Player.</param>
	void SendSpawnToPlayers (CarController player)
	{
		Spawn spawn = new Spawn ();
		spawn.name = player.TruckInfo.displayName;
		spawn.truck = player.TruckInfo.OID;
		spawn.position = player.transform.position;
		spawn.rotation = player.transform.rotation;
		// Upgrade slots are read by index: 0 engine, 1 intake, 2 exhaust, 3 transmission, 4
		// suspension, matching the order used when spawning remote trucks.
		spawn.engine = player.TruckUpgrades.upgrades [0].loadedInfo.index;
		spawn.exhaust = player.TruckUpgrades.upgrades [2].loadedInfo.index;
		spawn.intake = player.TruckUpgrades.upgrades [1].loadedInfo.index;
		spawn.suspension = player.TruckUpgrades.upgrades [4].loadedInfo.index;
		spawn.transmission = player.TruckUpgrades.upgrades [3].loadedInfo.index;
		network.SendReliableAll (spawn, true);
	}

	void AddPlayerInfo (long participantId, string displayName, bool me)
	{
		PlayerInfo info = new PlayerInfo ();
		// The me flag is worked out again from the participant id, not from the parameter.
		info.me = participantId == network.ParticipantId;
		info.participantId = participantId;
		info.name = displayName;
		players.Add (participantId, info);
	}

	int PlayersConnected ()
	{
		return players.Values.Count ();
	}

	/// <summary>
	/// Whether all players are ready.
	/// </summary>
	/// <returns><c>true</c>, if all players are ready, <c>false</c> otherwise.</returns>
	bool PlayersReady ()
	{
		// True with no players at all.
		bool ready = true;
		foreach (var player in players.Values) {
			if (player.ready == false) {
				ready = false;
			}
		}
		return ready;
	}

	void SetPlayersReady (bool ready)
	{
		foreach (var player in players.Values) {
			player.ready = ready;
		}
	}

	void OnPlayerDisconnected (long participantId, int playersLeft)
	{
		if (players.ContainsKey (participantId)) {
			var info = players [participantId];

			if (players.ContainsKey (participantId)) {
				players.Remove (participantId);				
			}

			// Disconnections during the results screen are left to the skip handler.
			if (State != GameModeMultiplayerState.Finished) {
				if (PlayersConnected () <= 1) {
					AllPlayersDisconnected ();
				} else {
					// The host reopens level selection, which sends the waiting message to the
					// remaining players again.
					if (network.IsServer && state == GameModeMultiplayerState.Selecting) {
						StartLevelSelection ();
					}
				}
			}
			players.Remove (participantId);
		}
	}

	void AllPlayersDisconnected ()
	{
		// A second all-disconnected event, or one with no level left, quits straight away instead
		// of asking again.
		if (disconnectionImminent || HasMoreLevels () == false) {
			Quit ();
		} else {
			Generator.UI.Confirm (() => {
				if (State == GameModeMultiplayerState.Playing) {
					End (new End ());
				} else {
					Quit ();
				}
			}, "Multiplayer", "All other players have disconnected, press ok to end the game.", "OK");
		}
		disconnectionImminent = true;
	}

	/// <summary>
	/// Called when the GameModeMachine has switched to a new mode on the next update.
	/// </summary>
	/// <param name="m">M.</param>
	public override void Close (GameModeMachine m)
	{
		if (network != null) {
			network.OnMessage -= OnMessage;
			network.OnStarting -= OnStarting;
			network.OnWaiting -= OnWaiting;
			network.OnError -= OnError;
			network.OnClose -= OnClose;
			network.OnAsk -= OnAsk;
			network.OnPeerDisconnected -= OnPeerDisconnected;
			network.OnPeerDisconnected -= OnPlayerDisconnected;
			network.Disconnect ();
		}

		if (trick != null) {
			trick.OnCancel ();
		}

		if (endScores != null) {
			GameModeMachine.Instance.StopCoroutine (endScores);
		}
		
		if (update != null) {
			GameModeMachine.Instance.StopCoroutine (update);
		}

		Generator.Cameras.ClearAll ();
		Generator.Timers.ClearAll ();
		Generator.Levels.ClearAll ();
		Generator.Objects.ClearAllFromType (GetType().Name);
		Generator.UI.ClearAllFromType (GetType().Name);
		// When moving to the garage the local truck is kept so the garage can show and repair it.
		if (GameModeMachine.Instance.NextGameMode.ToString () == "GameModeGarage") {
			if (me != null) {
				Generator.Trucks.ClearAllExcept (me.truck);
			}
		} else {
			Generator.Trucks.ClearAll ();
		}
		Generator.UI.CloseInfo ();
		Generator.UI.CloseConfirm ();
		UIPause.ShowEndRun (true);
		DamageTarget.Clear ();
		UIPause.RemoveDelegate ();

		if (me != null && me.truck != null) {
			me.truck.DeInitialise ();
		}
	}

	void OnPeerDisconnected (long peer, int playersLeft)
	{
		Debug.Log (playersLeft);
		if (State != GameModeMultiplayerState.Quitting && State != GameModeMultiplayerState.Finished) {
			if (playersLeft == 0) {
				Generator.UI.Confirm (Quit, "Multiplayer", "All players have disconnected or you were disconnected.", "OK");
			}
		}
	}

	void OnClose ()
	{
		Quit ();
	}

	void OnError (string message)
	{
		Generator.UI.Confirm (Quit, "Multiplayer", message, "QUIT");
	}

	void OnAsk (string message, string yes, string no, Action<bool> callback)
	{
		Generator.UI.Confirm (callback, "Multiplayer", message, yes, no);
	}

	void StateChange (GameModeMultiplayerState previous, GameModeMultiplayerState current)
	{

	}
}
