using System.Collections.Generic;
using UnityEngine;

namespace Multiplayer
{
	/// <summary>
	/// Drives a body of a remote truck through the states its owner sends, about delay seconds (or
	/// the network latency, if longer) behind, so there are states on both sides to blend between.
	/// A teleport snaps the body at once.
	/// </summary>
	public class MultiplayerDeserializer : MonoBehaviour
	{
		public long participantId;
		public int id;
		public float delay;
		P2PNetwork network;
		Rigidbody body;
		// The sender's clock to ours, at the smallest lag seen.
		float offset = float.MaxValue;
		List<RigidbodyPosition> states = new List<RigidbodyPosition>();

		public static MultiplayerDeserializer Add(GameObject target, long participantId, int id, float delay, P2PNetwork network)
		{
			MultiplayerDeserializer deserializer = target.AddComponent<MultiplayerDeserializer>();
			deserializer.participantId = participantId;
			deserializer.id = id;
			deserializer.delay = delay;
			deserializer.network = network;
			deserializer.body = target.GetComponent<Rigidbody>();
			return deserializer;
		}

		public void Buffer(float time, Vector3 position, Quaternion rotation, Vector3 velocity, Vector3 angularVelocity, bool teleport)
		{
			offset = Mathf.Min(offset, Time.time - time);
			RigidbodyPosition state = new RigidbodyPosition();
			state.id = id;
			state.time = time + offset;
			state.position = position;
			state.rotation = rotation;
			state.velocity = velocity;
			state.angularVelocity = angularVelocity;
			if (teleport)
			{
				states.Clear();
				Apply(state, state, 0f);
			}
			// A state older than the last one came late and is dropped.
			if (states.Count == 0 || states[states.Count - 1].time < state.time)
			{
				states.Add(state);
			}
		}

		void FixedUpdate()
		{
			float at = Time.time - Mathf.Max(delay, network.Latency);
			while (states.Count > 1 && states[1].time <= at)
			{
				states.RemoveAt(0);
			}
			if (states.Count == 0)
			{
				return;
			}
			RigidbodyPosition a = states[0];
			RigidbodyPosition b = states.Count > 1 ? states[1] : a;
			Apply(a, b, b.time > a.time ? (at - a.time) / (b.time - a.time) : 0f);
		}

		void Apply(RigidbodyPosition a, RigidbodyPosition b, float t)
		{
			body.position = Vector3.Lerp(a.position, b.position, t);
			body.rotation = Quaternion.Slerp(a.rotation, b.rotation, t);
			body.velocity = Vector3.Lerp(a.velocity, b.velocity, t);
			body.angularVelocity = Vector3.Lerp(a.angularVelocity, b.angularVelocity, t);
		}
	}
}
