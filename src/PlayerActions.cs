using UnityEngine;

/// <summary>
/// The menu actions from the keyboard and a game controller: Select (Return, Space, button 0),
/// Cancel (Escape, button 1), Left and Right (arrow keys and the horizontal axis). Each action
/// reads its input once a frame, when first asked. Cursor tells whether the pointer (touch or
/// mouse) is the way the player is working the menus, rather than the controller.
/// </summary>
public class PlayerActions
{
	public class Control
	{
		KeyCode[] keys;
		KeyCode[] buttons;
		float axisSign;
		int frame = -1;
		bool isPressed, wasPressed, hasChanged, axisOn;

		public Control(float axisSign, KeyCode[] buttons, params KeyCode[] keys)
		{
			this.axisSign = axisSign;
			this.buttons = buttons;
			this.keys = keys;
		}

		public bool IsPressed { get { Read(); return isPressed; } }
		public bool WasPressed { get { Read(); return wasPressed; } }
		public bool HasChanged { get { Read(); return hasChanged; } }

		internal void Read()
		{
			if (frame == Time.frameCount)
				return;
			frame = Time.frameCount;
			bool down = false, held = false, up = false, controller = false;
			foreach (KeyCode k in keys)
			{
				down |= Input.GetKeyDown(k);
				held |= Input.GetKey(k);
				up |= Input.GetKeyUp(k);
			}
			foreach (KeyCode b in buttons)
			{
				controller |= Input.GetKeyDown(b);
				down |= Input.GetKeyDown(b);
				held |= Input.GetKey(b);
				up |= Input.GetKeyUp(b);
			}
			bool axis = axisSign != 0f && Input.GetAxisRaw("Horizontal") * axisSign > 0.5f;
			controller |= axis && !held;
			if (controller)
				cursor = false;
			wasPressed = down || (axis && !axisOn);
			hasChanged = down || up || axis != axisOn;
			isPressed = held || down || axis;
			axisOn = axis;
		}
	}

	static bool cursor = true;

	static PlayerActions()
	{
		Init();
	}

	public static Control Select { get; private set; }
	public static Control Cancel { get; private set; }
	public static Control Left { get; private set; }
	public static Control Right { get; private set; }

	/// <summary>
	/// False once the controller is used, true again at the next touch or mouse press.
	/// </summary>
	public static bool Cursor
	{
		get
		{
			Select.Read();
			Cancel.Read();
			Left.Read();
			Right.Read();
			if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
				cursor = true;
			return cursor;
		}
	}

	public static void Init()
	{
		cursor = true;
		Select = new Control(0f, new KeyCode[] { KeyCode.JoystickButton0 }, KeyCode.Return, KeyCode.Space);
		Cancel = new Control(0f, new KeyCode[] { KeyCode.JoystickButton1 }, KeyCode.Escape);
		Left = new Control(-1f, new KeyCode[0], KeyCode.LeftArrow);
		Right = new Control(1f, new KeyCode[0], KeyCode.RightArrow);
	}
}
