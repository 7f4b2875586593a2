using UnityEngine;

/// <summary>
/// The information screen opened from the main menu. Closing it (Back or Escape) returns the main
/// menu to its truck view.
/// </summary>
public class UIInfo : Menu
{
	public static UIInfo Instance;

	public UIButton3D back;

	public static void Create()
	{
		if (Instance == null)
		{
			Instance = Generator.UI.CreateImmediate("ui_info", "ui_info", "ui_info", null, Vector3.zero, Quaternion.identity).GetComponent<UIInfo>();
		}
		Instance.Visibility = true;
	}

	public override void Awake()
	{
		base.Awake();
		back.SetInputDelegate(Back);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Back(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			Close();
		}
	}

	protected override void OnEscapeKey()
	{
		Close();
	}

	void Close()
	{
		Visibility = false;
		GameModeMainMenu.state = GameModeMainMenu.GameModeMainMenuState.Truck;
	}
}
