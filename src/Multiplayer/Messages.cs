using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Multiplayer
{
	/// <summary>
	/// A message whose log text lists its fields.
	/// </summary>
	public abstract class Message : IMessage
	{
		public override string ToString()
		{
			return "[" + GetType().Name + ": " + string.Join(", ", GetType().GetFields().Select(f => f.Name + "=" + Text(f.GetValue(this)))) + "]";
		}

		static string Text(object value)
		{
			return value is int[] ? string.Join("/", (int[])value) : value == null ? "null" : value.ToString();
		}
	}

	/// <summary>
	/// The host tells a player to load levels[index] of the bout's count levels and to start at position.
	/// </summary>
	public class Load : Message
	{
		public int index;
		public int[] levels;
		public int count;
		public Vector3 position;
		public Quaternion rotation;
	}

	/// <summary>
	/// A player's truck (TruckInfo OID), where it starts and its upgrades (UpgradeInfo index).
	/// </summary>
	public class Spawn : Message
	{
		public string name;
		public int truck;
		public Vector3 position;
		public Quaternion rotation;
		public int engine, exhaust, intake, suspension, transmission;
	}

	/// <summary>
	/// The host starts the round, lasting duration seconds.
	/// </summary>
	public class Begin : Message
	{
		public int duration;
	}

	/// <summary>
	/// A player's trick total.
	/// </summary>
	public class Score : Message
	{
		public int score;
	}

	/// <summary>
	/// A note to show the players.
	/// </summary>
	public class Information : Message
	{
		public string message;

		public Information()
		{
		}

		public Information(string message)
		{
			this.message = message;
		}
	}

	/// <summary>
	/// The host ends the round.
	/// </summary>
	public class End : Message
	{
	}

	/// <summary>
	/// A player is ready for the next step.
	/// </summary>
	public class Ready : Message
	{
	}

	/// <summary>
	/// The host ends the bout; everyone leaves.
	/// </summary>
	public class Disconnect : Message
	{
	}

	/// <summary>
	/// The state of one of a truck's bodies (0 chassis, 1 front, 2 back) at the sender's time.
	/// teleport asks the receiver to snap the body there.
	/// </summary>
	public class RigidbodyPosition : Message
	{
		public int id;
		public float time;
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool teleport;
	}

	/// <summary>
	/// A player's driving input.
	/// </summary>
	public class Controls : Message
	{
		public float throttle, brake, steering;
	}
}
