using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Multiplayer;
using UnityEngine;
using Xunit;
using State = GameModeMultiplayer.GameModeMultiplayerState;

/// <summary>
/// Job 18: the game hosts a two-player quick match from the main menu; the test plays the other
/// player through its own P2PNetwork on the same port.
/// </summary>
public class MultiplayerJobTests
{
	P2PNetwork peer = new P2PNetwork(2, 0, 0x3);
	List<IMessage> got = new List<IMessage>();

	GameModeMultiplayer Mode { get { return GameHarness.Machine.Mode as GameModeMultiplayer; } }

	/// <summary>Steps the game a frame and the peer's network a step, with a short real wait, until done (game seconds).</summary>
	void Run(Func<bool> done, float seconds, bool sleep = true)
	{
		for (int i = 0; i < seconds * 60 && done() == false; i++)
		{
			GameHarness.Frames(1);
			peer.FixedUpdate();
			if (sleep) Thread.Sleep(1);
		}
		Assert.True(done(), "not reached in " + seconds + " s");
	}

	T Last<T>() where T : IMessage { return got.OfType<T>().LastOrDefault(); }

	/// <summary>A match port of its own, a boot, a truck bought, then main menu multiplayer, two players.</summary>
	void OpenTwoPlayers(bool peerHosts)
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		Environment.SetEnvironmentVariable("GAME_MATCH_PORT", ((IPEndPoint)free.LocalEndpoint).Port.ToString());
		free.Stop();
		GameHarness.Boot();
		if (peerHosts) peer.StartQuickMatch(2, 0, 1);
		GameHarness.Tap("buyButton");
		GameHarness.Tap("confirm_yes");
		GameHarness.Tap("main_multiplayer");
		GameHarness.Tap("two");
		GameHarness.Until(() => Mode != null && GameHarness.Machine.NextGameMode == null, 10);
		if (peerHosts == false) peer.StartQuickMatch(2, 0, 1);
	}

	[Fact]
	public void TwoPlayerMatchPlaysARoundToResultsThenTheNextLevelUntilThePeerLeaves()
	{
		OpenTwoPlayers(false);
		// The peer answers like another game: its truck after the host's, then ready; its score.
		peer.OnMessage += (id, m) =>
		{
			got.Add(m);
			if (m is Spawn)
			{
				Spawn spawn = (Spawn)m;
				spawn.name = "PEER";
				peer.SendReliableAll(spawn, true);
				peer.SendReliableAll(new Ready());
			}
		};
		UIMultiplayerSetup setup = (UIMultiplayerSetup)UnityEngine.Object.FindObjectOfType(typeof(UIMultiplayerSetup));
		Run(() => setup.SetupVisibility, 5);
		// The host picks two levels: 1, then the next of the second slot.
		GameHarness.Tap("level2_next");
		GameHarness.Tap("btnStart");
		Run(() => Mode.State == State.Playing && Last<Begin>() != null, 10);
		Assert.IsType<Information>(got[0]);
		Load load = Last<Load>();
		Assert.Equal(new int[] { 1, 1, 0 }, load.levels);
		Assert.Equal(2, load.count);
		Assert.Equal(120, Last<Begin>().duration);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<CarController>().Length);

		// Live: the game streams its truck's bodies; the peer's score tops the board.
		peer.SendReliableAll(new Score { score = 5000 });
		UIMultiScores board = (UIMultiScores)UnityEngine.Object.FindObjectOfType(typeof(UIMultiScores));
		Run(() => got.OfType<RigidbodyPosition>().Any() && board.scores[0].Text.StartsWith("PEER"), 3);
		Assert.EndsWith("5,000", board.scores[0].Text);
		// The round runs out on the host's timer (lights, then 120 s).
		float begun = Time.time;
		Run(() => Mode.State == State.Finished, 130, false);
		Assert.InRange(Time.time - begun, 120, 125);
		Run(() => Last<End>() != null, 1);
		int cash = Database.Profile.cash;
		UIEndScreen end = (UIEndScreen)UnityEngine.Object.FindObjectOfType(typeof(UIEndScreen));
		Run(() => end.Visibility && end.positions.item[1].cash.Text != "", 6);
		Assert.Equal("PEER", end.positions.item[0].score.Text);
		Assert.Equal("5,000", end.positions.item[0].points.Text);
		Assert.Equal("YOU", end.positions.item[1].score.Text);
		Run(() => Database.Profile.cash != cash, 3);
		Assert.Equal(cash + 1000 * Database.MultiplierCash(), Database.Profile.cash);

		// A tap leaves the results; both ready, the host loads the second level.
		got.Clear();
		GameHarness.Tap("");
		peer.SendReliableAll(new Ready());
		Run(() => Last<Load>() != null, 5);
		Assert.Equal(1, Last<Load>().index);

		// The peer leaves on the last level: the game drops it and, alone, quits to the main menu.
		peer.Disconnect();
		Run(() => GameHarness.Machine.Mode is GameModeMainMenu, 5);
		Assert.DoesNotContain("disconnected", UIConfirm.Instance.bodyText.Text);
	}

	[Fact]
	public void JoiningAnotherHostsMatchTheGameLoadsWhereToldReadiesAfterTheHostsTruckAndEndsOnTheHostsWord()
	{
		long game = 0;
		peer.OnStarting += p => { game = p[1]; peer.SendReliableAll(new Information("The host is selecting levels..."), true); };
		peer.OnMessage += (id, m) => got.Add(m);
		OpenTwoPlayers(true);
		Run(() => UIConfirm.Instance != null && UIConfirm.Instance.bodyText.Text.Contains("selecting"), 5);
		Assert.Equal(State.Selecting, Mode.State);
		Assert.False(((UIMultiplayerSetup)UnityEngine.Object.FindObjectOfType(typeof(UIMultiplayerSetup))).SetupVisibility);

		peer.SendReliable(game, new Load { index = 0, levels = new int[] { 2, 0, 0 }, count = 1 });
		Run(() => Last<Spawn>() != null, 5);
		Assert.Equal(State.Loading, Mode.State);
		// No ready while the host's truck is unknown; once it spawns, ready.
		float t = Time.time;
		Run(() => Time.time > t + 1, 2);
		Assert.Null(Last<Ready>());
		Spawn spawn = Last<Spawn>();
		spawn.name = "HOST";
		peer.SendReliableAll(spawn, true);
		Run(() => Last<Ready>() != null, 2);

		// The host begins and ends the round; the game sends its final score and shows the results.
		peer.SendReliableAll(new Begin { duration = 120 });
		Run(() => Mode.State == State.Playing, 2);
		peer.SendReliableAll(new End());
		Run(() => Mode.State == State.Finished && Last<Score>() != null, 2);
		UIEndScreen end = (UIEndScreen)UnityEngine.Object.FindObjectOfType(typeof(UIEndScreen));
		Run(() => end.Visibility, 5);
		Assert.Equal(new[] { "HOST", "YOU" }, end.positions.item.Take(2).Select(i => i.score.Text).OrderBy(n => n));

		// The host's Disconnect ends the bout: after a round, to the garage.
		peer.SendReliableAll(new Disconnect(), true);
		Run(() => GameHarness.Machine.Mode is GameModeGarage, 5);
		peer.Disconnect();
	}
}
