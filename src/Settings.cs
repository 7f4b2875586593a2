using UnityEngine;

/// <summary>
/// Fixed layout and camera settings of the game, in two groups: the menus' (UI) and the races'
/// (Game).
/// </summary>
public class Settings
{
	public class UISettings
	{
		/// <summary>
		/// Where the truck selection sits from the UI camera; with the level panel's own offset it
		/// puts that panel centred ten units in front of the camera.
		/// </summary>
		public Vector3 TruckSelectionPosition = new Vector3(11.33f, 1.7f, 9f);
	}

	public class GameSettings
	{
		/// <summary>
		/// Mount points of the truck's cameras, local to the truck, one for each of its
		/// CameraAngles in turn; each looks at lookHeight above the truck's middle.
		/// </summary>
		public Vector3[] cameraOffsets = { new Vector3(0f, 3f, -8f), new Vector3(0f, 6f, -16f), new Vector3(7f, 1.5f, 0f) };
		public float lookHeight = 1f;
		public float fov = 60f;
		public float rotateDistance = 8f;

		/// <summary>
		/// The race cameras for a truck on a level: its own cameras, mounted on it under the names
		/// of its CameraAngles for the player to switch between, and the "Auto Rotate" orbit of
		/// the photo mode. All belong to the truck, so they go with it. All start off;
		/// ChangePreferredCamera picks one.
		/// </summary>
		public void CreateCameras(CarController truck, Level level)
		{
			for (int i = 0; i < truck.CameraAngles.Length; i++)
			{
				Vector3 offset = cameraOffsets[i % cameraOffsets.Length];
				Quaternion look = Quaternion.LookRotation(Vector3.up * lookHeight - offset);
				Generator.Cameras.CreateStatic(truck.CameraAngles[i], truck, truck.transform, offset, look, fov, true, 0f, true);
			}
			Generator.Cameras.CreateRotate("Auto Rotate", truck.gameObject, truck.transform, rotateDistance);
		}
	}

	public static readonly Settings Instance = new Settings();

	public UISettings UI = new UISettings();
	public GameSettings Game = new GameSettings();
}
