// Stand-in for the Unity engine: Input, fed by the host or a test for the next frame (keys, axes, touches).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7,
		JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15
	}

	public static class Input
	{
		static readonly List<KeyCode> queued = new List<KeyCode>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] queuedTouches, current = new Touch[0];
		static Vector3 accel = new Vector3(0f, 0f, -1f);
		static DeviceOrientation orientation = DeviceOrientation.LandscapeLeft;

		// ---- fed by the host and the tests ----
		/// <summary>The key goes down on the next frame and up the frame after.</summary>
		public static void PressKey(KeyCode key) { queued.Add(key); }
		/// <summary>Sets an axis value; it stays until set again.</summary>
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		/// <summary>These touches are seen on the next frame only.</summary>
		public static void SetTouches(params Touch[] touches) { queuedTouches = touches; }

		internal static void NextFrame()
		{
			up.Clear();
			foreach (KeyCode k in down) { up.Add(k); held.Remove(k); }
			down.Clear();
			foreach (KeyCode k in queued) { down.Add(k); held.Add(k); up.Remove(k); }
			queued.Clear();
			current = queuedTouches ?? new Touch[0];
			queuedTouches = null;
		}
		internal static void Reset()
		{
			queued.Clear(); held.Clear(); down.Clear(); up.Clear(); axes.Clear();
			queuedTouches = null;
			current = new Touch[0];
			accel = new Vector3(0f, 0f, -1f);
			orientation = DeviceOrientation.LandscapeLeft;
		}

		// ---- read by the game ----
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		/// <summary>The value set with SetAxis; Horizontal/Vertical also follow the arrow keys.</summary>
		public static float GetAxis(string axisName)
		{
			float v;
			// An axis name never passed to SetAxis reads as 0 here, while Unity throws an
			// ArgumentException for an axis that is not set up in its input settings.
			axes.TryGetValue(axisName, out v);
			if (axisName == "Horizontal") v += (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
			if (axisName == "Vertical") v += (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
			return Mathf.Clamp(v, -1f, 1f);
		}
		/// <summary>
		/// Unity smooths GetAxis over several frames and leaves only GetAxisRaw unsmoothed; in this
		/// stub both return the same value at once.
		/// </summary>
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }
		/// <summary>
		/// Stays (0, 0, -1) here, and Reset sets that same value again; Unity reads the device's
		/// accelerometer.
		/// </summary>
		public static Vector3 acceleration { get { return accel; } }
		public static DeviceOrientation deviceOrientation { get { return orientation; } }
	}
}
