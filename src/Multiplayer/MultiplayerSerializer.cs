using UnityEngine;

namespace Multiplayer
{
	/// <summary>
	/// Reads the state of a body of the local truck for sending. Data is taken afresh once a moment
	/// of game time; what is set on it (a teleport) holds for the rest of that moment.
	/// </summary>
	public class MultiplayerSerializer : MonoBehaviour
	{
		public int id;
		Rigidbody body;
		RigidbodyPosition data;
		float taken = -1f;

		public static MultiplayerSerializer Add(GameObject target, int id, P2PNetwork network)
		{
			MultiplayerSerializer serializer = target.AddComponent<MultiplayerSerializer>();
			serializer.id = id;
			serializer.body = target.GetComponent<Rigidbody>();
			return serializer;
		}

		public RigidbodyPosition Data
		{
			get
			{
				if (data == null || taken != Time.time)
				{
					data = new RigidbodyPosition();
					data.id = id;
					data.time = Time.time;
					data.position = body.position;
					data.rotation = body.rotation;
					data.velocity = body.velocity;
					data.angularVelocity = body.angularVelocity;
					taken = Time.time;
				}
				return data;
			}
			set
			{
				data = value;
				taken = Time.time;
			}
		}
	}
}
