using UnityEngine;

namespace Multiplayer
{
	/// <summary>
	/// Drives a remote truck (the CarController above this body) with the input its owner sends.
	/// </summary>
	public class MultiplayerInputDeserializer : MonoBehaviour
	{
		/// <summary>
		/// Input that gives the last controls received.
		/// </summary>
		class RemoteInput : InputBase
		{
			public Controls controls = new Controls();

			public override bool IsBase
			{
				get { return false; }
			}

			public override float RawThrottle
			{
				get { return controls.throttle; }
			}

			public override float Brake
			{
				get { return Blocked ? 0f : controls.brake; }
			}

			public override float Steering
			{
				get { return Blocked ? 0f : controls.steering; }
			}
		}

		public void Synchronize(Controls controls)
		{
			CarController car = null;
			for (Transform t = transform; car == null && t != null; t = t.parent)
			{
				car = t.GetComponent<CarController>();
			}
			RemoteInput input = car.inputController as RemoteInput;
			if (input == null)
			{
				input = new RemoteInput();
				input.Blocked = car.inputController.Blocked;
				input.Initialise(car);
				car.inputController = input;
			}
			input.controls = controls;
		}
	}
}
