using UnityEngine;

namespace Multiplayer
{
	/// <summary>
	/// Watches the input of the local truck (the CarController above this body). Changed is set when
	/// the throttle, brake or steering moves and cleared when Data is taken to be sent.
	/// </summary>
	public class MultiplayerInputSerializer : MonoBehaviour
	{
		Controls data = new Controls();
		CarController car;

		public bool Changed { get; private set; }

		public Controls Data
		{
			get
			{
				Changed = false;
				return data;
			}
		}

		void FixedUpdate()
		{
			for (Transform t = transform; car == null && t != null; t = t.parent)
			{
				car = t.GetComponent<CarController>();
			}
			if (car == null)
			{
				return;
			}
			InputBase input = car.inputController;
			if (input.Throttle != data.throttle || input.Brake != data.brake || input.Steering != data.steering)
			{
				data.throttle = input.Throttle;
				data.brake = input.Brake;
				data.steering = input.Steering;
				Changed = true;
			}
		}
	}
}
