/*
 * Runs two P2PNetwork players in one process. Match points both at a free loopback port through
 * GAME_MATCH_PORT, starts a two-player quick match on each, and Pump steps both networks until
 * each has been told its participants. Each Player records what its network's events deliver, so
 * checks read those lists after pumping until the expected counts arrive.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Multiplayer;
using Xunit;

/// <summary>
/// Two players in one process play a quick match through P2PNetwork on a free loopback port.
/// </summary>
public class MultiplayerNetworkTests
{
	class Player
	{
		public P2PNetwork network = new P2PNetwork(2, 0, 0x2);
		public long[] participants;
		public List<IMessage> messages = new List<IMessage>();
		public List<long> senders = new List<long>();
		public long leftPeer;
		/// <summary>
		/// Starts at -1 so that a report of zero players left can be told apart from no report at
		/// all.
		/// </summary>
		public int left = -1;

		public Player()
		{
			network.OnStarting += p => participants = p;
			network.OnMessage += (id, m) => { senders.Add(id); messages.Add(m); };
			network.OnPeerDisconnected += (peer, playersLeft) => { leftPeer = peer; left = playersLeft; };
		}
	}

	static Player[] Match()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		// Port 0 lets the system choose a free port; the listener is stopped so the match can bind
		// that port itself.
		free.Start();
		Environment.SetEnvironmentVariable("GAME_MATCH_PORT", ((IPEndPoint)free.LocalEndpoint).Port.ToString());
		free.Stop();
		Player[] players = { new Player(), new Player() };
		players[0].network.StartQuickMatch(2, 0, 1);
		players[1].network.StartQuickMatch(2, 0, 1);
		Pump(() => players[0].participants != null && players[1].participants != null, players);
		return players;
	}

	/// <summary>
	/// Steps both networks until done, for at most about three seconds.
	/// </summary>
	static void Pump(Func<bool> done, Player[] players)
	{
		// 300 passes with a 10 ms sleep each come to about three seconds before the assertion
		// fails.
		for (int i = 0; i < 300 && done() == false; i++)
		{
			foreach (Player player in players)
			{
				player.network.FixedUpdate();
			}
			Thread.Sleep(10);
		}
		Assert.True(done());
	}

	static void End(Player[] players)
	{
		foreach (Player player in players)
		{
			player.network.Disconnect();
		}
	}

	[Fact]
	public void MessageToAllReachesTheSenderUnlessExcluded()
	{
		Player[] p = Match();
		Load load = new Load();
		load.levels = new int[] { 3, 1, 0 };
		load.position = new UnityEngine.Vector3(1, 2, 3);
		// The sender gets its own message too, as a separate object, and the change to levels
		// after sending reaches neither copy.
		p[1].network.SendReliableAll(load);
		load.levels[0] = 9;
		Pump(() => p[0].messages.Count == 1 && p[1].messages.Count == 1, p);
		Assert.Equal(new int[] { 3, 1, 0 }, ((Load)p[0].messages[0]).levels);
		Assert.Equal(2f, ((Load)p[0].messages[0]).position.y);
		Assert.NotSame(load, p[1].messages[0]);
		Assert.Equal(3, ((Load)p[1].messages[0]).levels[0]);
		Assert.Equal(p[1].network.ParticipantId, p[0].senders[0]);

		// With true the sender is left out, so each side's second message is the other's.
		p[1].network.SendReliableAll(new Information("hello"), true);
		p[0].network.SendReliableAll(new Ready(), true);
		Pump(() => p[0].messages.Count == 2 && p[1].messages.Count == 2, p);
		Assert.Equal("hello", ((Information)p[0].messages[1]).message);
		Assert.IsType<Ready>(p[1].messages[1]);
		End(p);
	}

	[Fact]
	public void PlayerLeavingIsToldToTheOther()
	{
		Player[] p = Match();
		long leaver = p[1].network.ParticipantId;
		p[1].network.Disconnect();
		Pump(() => p[0].left >= 0, p);
		Assert.Equal(leaver, p[0].leftPeer);
		// Zero players left once the only other player is gone.
		Assert.Equal(0, p[0].left);
		End(p);
	}
}
