using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Multiplayer
{
	/// <summary>
	/// The game's multiplayer transport, over TCP. A quick match lives at the address the settings
	/// GAME_MATCH_HOST and GAME_MATCH_PORT give (this machine by default): the first player to arrive
	/// binds it and hosts, the others connect to it. The host numbers the participants (itself first),
	/// lets in players asking for the same match (player count, variant, and a flag in common), and
	/// when the match is full tells everyone the participant list. Every message goes through the
	/// host; a message to all reaches its sender too unless excluded. A message is serialized when it
	/// is sent, so the receiver gets a copy. Sockets are read on their own threads into a queue that
	/// FixedUpdate drains, so the events are raised on the game's thread.
	/// </summary>
	public class P2PNetwork
	{
		enum Kind : byte { Hello, Welcome, Refuse, Waiting, Start, Data, Left, Ping, Pong, Closed }

		// Data targets besides a participant id: everyone, or everyone but the sender.
		const long All = 0, Others = -1;

		class Peer { public TcpClient client; public BinaryWriter writer; public long id; }

		// A frame as read from a link (from), or made here (from null).
		class Frame { public Peer from; public Kind kind; public long a, b; public byte[] data; }

		public event Action<long, IMessage> OnMessage;
		public event Action<long[]> OnStarting;
		public event Action<string> OnWaiting;
		public event Action<string> OnError;
		public event Action OnClose;
		public event Action<string, string, string, Action<bool>> OnAsk;
		public event Action<long, int> OnPeerDisconnected;

		int players, variant, flags, waitMinutes;
		TcpListener listener;
		// The host's joined players; a player's one link, to the host.
		List<Peer> peers = new List<Peer>();
		ConcurrentQueue<Frame> frames = new ConcurrentQueue<Frame>();
		long[] participants = new long[0];
		long nextId = 1;
		bool closed;
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		double lastPing, askAt;

		public bool IsServer { get; private set; }
		public bool ConnectionCompleted { get; private set; }
		public long ParticipantId { get; private set; }
		/// <summary>Seconds a message takes one way, from the last ping.</summary>
		public float Latency { get; private set; }

		/// <summary>
		/// flags: the player matches only with players sharing one of these bits.
		/// </summary>
		public P2PNetwork(int players, int variant, int flags)
		{
			this.players = players;
			this.variant = variant;
			this.flags = flags;
		}

		/// <summary>
		/// Joins or hosts a match of players; after waitMinutes without it filling, the player is asked
		/// whether to keep waiting.
		/// </summary>
		public void StartQuickMatch(int players, int variant, int waitMinutes)
		{
			this.players = players;
			this.variant = variant;
			this.waitMinutes = waitMinutes;
			askAt = clock.Elapsed.TotalSeconds + 60 * waitMinutes;
			string host = Environment.GetEnvironmentVariable("GAME_MATCH_HOST") ?? "127.0.0.1";
			int port = int.Parse(Environment.GetEnvironmentVariable("GAME_MATCH_PORT") ?? "47800");
			IPAddress address = Dns.GetHostAddresses(host)[0];
			listener = new TcpListener(address, port);
			try
			{
				// Whoever binds the match port first hosts.
				listener.Start();
				IsServer = true;
			}
			catch (SocketException)
			{
				listener = null;
			}
			if (IsServer)
			{
				Debug.Log("P2PNetwork: hosting the match at " + address + ":" + port);
				ParticipantId = nextId++;
				participants = new long[] { ParticipantId };
				frames.Enqueue(new Frame { kind = Kind.Waiting, a = 1 });
				new Thread(Accept) { IsBackground = true }.Start();
				return;
			}
			try
			{
				TcpClient client = new TcpClient();
				client.Connect(address, port);
				Debug.Log("P2PNetwork: joining the match at " + address + ":" + port);
				peers.Add(Open(client));
				Send(peers[0], Kind.Hello, players, variant, Encoding.UTF8.GetBytes(flags.ToString()));
			}
			catch (SocketException e)
			{
				frames.Enqueue(new Frame { kind = Kind.Refuse, data = Encoding.UTF8.GetBytes("Unable to reach the match: " + e.Message) });
			}
		}

		/// <summary>
		/// Leaves the match. No event is raised after this.
		/// </summary>
		public void Disconnect()
		{
			closed = true;
			if (listener != null)
				listener.Stop();
			foreach (Peer peer in peers)
			{
				// What was sent still arrives; the reader closes the socket once the other side has.
				try { peer.client.Client.Shutdown(SocketShutdown.Send); } catch (Exception) { }
			}
		}

		public void FixedUpdate()
		{
			double now = clock.Elapsed.TotalSeconds;
			if (closed == false && now - lastPing > 1)
			{
				lastPing = now;
				foreach (Peer peer in peers)
					Send(peer, Kind.Ping, clock.Elapsed.Ticks, 0, null);
			}
			if (closed == false && ConnectionCompleted == false && waitMinutes > 0 && askAt > 0 && now > askAt)
			{
				askAt = 0;
				if (OnAsk != null)
				{
					OnAsk("No other players have been found yet. Keep waiting?", "WAIT", "QUIT", KeepWaiting);
				}
			}
			Frame frame;
			for (int n = frames.Count; n > 0 && closed == false && frames.TryDequeue(out frame); n--)
				Handle(frame);
		}

		void KeepWaiting(bool wait)
		{
			if (wait)
				askAt = clock.Elapsed.TotalSeconds + 60 * waitMinutes;
			else
			{
				Disconnect();
				if (OnClose != null)
				{
					OnClose();
				}
			}
		}

		public void SendReliableAll(IMessage message, bool excludeSelf = false)
		{
			Send(excludeSelf ? Others : All, message);
		}

		/// <summary>
		/// Goes over the same stream as the reliable sends.
		/// </summary>
		public void SendUnreliableAll(IMessage message, bool excludeSelf = false)
		{
			Send(excludeSelf ? Others : All, message);
		}

		public void SendReliable(long participantId, IMessage message)
		{
			Send(participantId, message);
		}

		void Send(long target, IMessage message)
		{
			byte[] data = Pack(message);
			if (IsServer)
				Route(ParticipantId, target, data);
			else if (peers.Count > 0)
				Send(peers[0], Kind.Data, target, 0, data);
		}

		/// <summary>
		/// The host delivers a message from a participant (itself included) to its targets.
		/// </summary>
		void Route(long from, long target, byte[] data)
		{
			if (target == All || target == ParticipantId || (target == Others && from != ParticipantId))
				frames.Enqueue(new Frame { kind = Kind.Data, a = from, data = data });
			foreach (Peer peer in peers)
				if (target == All || target == peer.id || (target == Others && from != peer.id))
					Send(peer, Kind.Data, from, 0, data);
		}

		/// <summary>
		/// The host sends a frame to its players and handles it itself.
		/// </summary>
		void Tell(Kind kind, long a, long b, byte[] data)
		{
			foreach (Peer peer in peers)
				Send(peer, kind, a, b, data);
			Handle(new Frame { kind = kind, a = a, b = b, data = data });
		}

		void Handle(Frame frame)
		{
			switch (frame.kind)
			{
				case Kind.Hello:
					Join(frame);
					break;
				case Kind.Welcome:
					ParticipantId = frame.a;
					break;
				case Kind.Refuse:
					Disconnect();
					if (OnError != null)
					{
						OnError(Encoding.UTF8.GetString(frame.data));
					}
					break;
				case Kind.Waiting:
					if (OnWaiting != null)
					{
						OnWaiting(string.Format("Looking for players... {0} of {1} have joined.", frame.a, players));
					}
					break;
				case Kind.Start:
					participants = Encoding.UTF8.GetString(frame.data).Split(',').Select(long.Parse).ToArray();
					ConnectionCompleted = true;
					if (OnStarting != null)
					{
						OnStarting(participants);
					}
					break;
				case Kind.Data:
					if (IsServer && frame.from != null)
					{
						Route(frame.from.id, frame.a, frame.data);
					}
					else
					{
						if (OnMessage != null)
						{
							OnMessage(frame.a, Unpack(frame.data));
						}
					}
					break;
				case Kind.Left:
					participants = participants.Where(p => p != frame.a).ToArray();
					if (OnPeerDisconnected != null)
					{
						OnPeerDisconnected(frame.a, (int)frame.b);
					}
					break;
				case Kind.Ping:
					Send(frame.from, Kind.Pong, frame.a, 0, null);
					break;
				case Kind.Pong:
					Latency = (clock.Elapsed.Ticks - frame.a) / 2f / TimeSpan.TicksPerSecond;
					break;
				case Kind.Closed:
					Leave(frame.from);
					break;
			}
		}

		/// <summary>
		/// The host lets a player in, or refuses it when the match is full or of another kind.
		/// </summary>
		void Join(Frame hello)
		{
			string refusal = null;
			if (ConnectionCompleted || participants.Length >= players)
				refusal = "The match is already full.";
			else if (hello.a != players || hello.b != variant || (int.Parse(Encoding.UTF8.GetString(hello.data)) & flags) == 0)
				refusal = "The match here is of another kind.";
			if (refusal != null)
			{
				Send(hello.from, Kind.Refuse, 0, 0, Encoding.UTF8.GetBytes(refusal));
				return;
			}
			hello.from.id = nextId++;
			peers.Add(hello.from);
			participants = participants.Concat(new long[] { hello.from.id }).ToArray();
			Send(hello.from, Kind.Welcome, hello.from.id, 0, null);
			if (participants.Length < players)
				Tell(Kind.Waiting, participants.Length, 0, null);
			else
				Tell(Kind.Start, 0, 0, Encoding.UTF8.GetBytes(string.Join(",", participants)));
		}

		/// <summary>
		/// A link has closed. For the host, a player has left; for a player, the host is gone.
		/// </summary>
		void Leave(Peer peer)
		{
			if (IsServer == false)
			{
				Disconnect();
				if (ConnectionCompleted)
				{
					if (OnPeerDisconnected != null)
					{
						OnPeerDisconnected(participants[0], 0);
					}
				}
				else
				{
					if (OnError != null)
					{
						OnError("Lost the connection to the match.");
					}
				}
			}
			else if (peers.Remove(peer))
			{
				if (ConnectionCompleted)
				{
					// The players left besides each receiver.
					Tell(Kind.Left, peer.id, participants.Length - 2, null);
				}
				else
				{
					participants = participants.Where(p => p != peer.id).ToArray();
					Tell(Kind.Waiting, participants.Length, 0, null);
				}
			}
		}

		void Accept()
		{
			try
			{
				while (true)
					Open(listener.AcceptTcpClient());
			}
			catch (Exception)
			{
				// The listener was stopped.
			}
		}

		Peer Open(TcpClient client)
		{
			client.NoDelay = true;
			Peer peer = new Peer { client = client, writer = new BinaryWriter(new BufferedStream(client.GetStream())) };
			new Thread(() => Read(peer)) { IsBackground = true }.Start();
			return peer;
		}

		void Read(Peer peer)
		{
			try
			{
				BinaryReader reader = new BinaryReader(peer.client.GetStream());
				while (true)
				{
					Frame frame = new Frame { from = peer, kind = (Kind)reader.ReadByte(), a = reader.ReadInt64(), b = reader.ReadInt64() };
					frame.data = reader.ReadBytes(reader.ReadInt32());
					frames.Enqueue(frame);
				}
			}
			catch (Exception)
			{
				peer.client.Close();
				frames.Enqueue(new Frame { from = peer, kind = Kind.Closed });
			}
		}

		void Send(Peer peer, Kind kind, long a, long b, byte[] data)
		{
			data = data ?? new byte[0];
			try
			{
				peer.writer.Write((byte)kind);
				peer.writer.Write(a);
				peer.writer.Write(b);
				peer.writer.Write(data.Length);
				peer.writer.Write(data);
				peer.writer.Flush();
			}
			catch (Exception)
			{
				// The link's reader sees it close.
			}
		}

		/// <summary>
		/// A message as its type name and its public fields in order (a Vector3 or Quaternion as its
		/// floats).
		/// </summary>
		static byte[] Pack(IMessage message)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(message.GetType().FullName);
			Write(writer, message.GetType(), message);
			return stream.ToArray();
		}

		static IMessage Unpack(byte[] data)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(data));
			return (IMessage)Read(reader, typeof(IMessage).Assembly.GetType(reader.ReadString()));
		}

		static void Write(BinaryWriter writer, Type type, object value)
		{
			if (type == typeof(int))
			{
				writer.Write((int)value);
			}
			else if (type == typeof(float))
			{
				writer.Write((float)value);
			}
			else if (type == typeof(bool))
			{
				writer.Write((bool)value);
			}
			else if (type.IsValueType == false && value == null)
			{
				writer.Write(false);
			}
			else if (type == typeof(string))
			{
				writer.Write(true);
				writer.Write((string)value);
			}
			else if (type == typeof(int[]))
			{
				writer.Write(true);
				writer.Write(((int[])value).Length);
				foreach (int i in (int[])value) writer.Write(i);
			}
			else
			{
				if (type.IsValueType == false)
				{
					writer.Write(true);
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
					Write(writer, field.FieldType, field.GetValue(value));
			}
		}

		static object Read(BinaryReader reader, Type type)
		{
			if (type == typeof(int))
			{
				return reader.ReadInt32();
			}
			if (type == typeof(float))
			{
				return reader.ReadSingle();
			}
			if (type == typeof(bool))
			{
				return reader.ReadBoolean();
			}
			if (type.IsValueType == false && reader.ReadBoolean() == false)
			{
				return null;
			}
			if (type == typeof(string))
			{
				return reader.ReadString();
			}
			if (type == typeof(int[]))
			{
				int[] values = new int[reader.ReadInt32()];
				for (int i = 0; i < values.Length; i++) values[i] = reader.ReadInt32();
				return values;
			}
			object value = Activator.CreateInstance(type);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				field.SetValue(value, Read(reader, field.FieldType));
			return value;
		}
	}
}
