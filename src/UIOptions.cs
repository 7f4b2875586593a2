/*
 * Runs the options menu, which leads to the controls, sound, language and performance screens and
 * also handles restore purchases, rating and back. Create and CreateFromPause build the menu once
 * into the static Instance and show it. CreateFromPause also sets a flag, so that Back or Restore
 * outside the main menu sets UIPause.IsPaused to true and brings the pause menu back. Each screen
 * button hides this menu before creating its screen. Debug builds also wire two store test
 * buttons, which other builds deactivate.
 */
using UnityEngine;

public class UIOptions : Menu
{
	public UIButton3D controls;

	public UIButton3D sound;

	public UIButton3D back;

	public UIButton3D restore;

	public UIButton3D language;

	public UIButton3D rate;

	public UIButton3D consume;

	public UIButton3D alliaps;

	public UIButton3D performance;

	public UIButton3D facebookLogout;

	public static UIOptions Instance;

	/// <summary>
	/// Set only by CreateFromPause; outside the main menu it makes Back and Restore return to the
	/// pause menu.
	/// </summary>
	private bool createFromPause;

	/// <summary>
	/// The setter stores the value and then passes it to SetVisibility.
	/// </summary>
	public override bool Visibility
	{
		get
		{
			return this.visibility;
		}
		set
		{
			this.visibility = value;
			this.SetVisibility(value);
		}
	}

	public UIOptions()
	{
	}

	public static void Create()
	{
		if (UIOptions.Instance == null)
		{
			UIOptions.Instance = Generator.UI.CreateImmediate("ui_options", "ui_options", "ui_options", null, Vector3.zero, Quaternion.identity).GetComponent<UIOptions>();
		}
		UIOptions.Instance.Visibility = true;
	}

	public static void CreateFromPause()
	{
		if (UIOptions.Instance == null)
		{
			UIOptions.Instance = Generator.UI.CreateImmediate("ui_options", "ui_options", "ui_options", null, Vector3.zero, Quaternion.identity).GetComponent<UIOptions>();
		}
		UIOptions.Instance.Visibility = true;
		UIOptions.Instance.createFromPause = true;
	}

	public override void Awake()
	{
		base.Awake();
		this.controls.SetInputDelegate(new EZInputDelegate(this.InputDelegateControls));
		this.sound.SetInputDelegate(new EZInputDelegate(this.InputDelegateSound));
		this.back.SetInputDelegate(new EZInputDelegate(this.InputDelegateBack));
		this.language.SetInputDelegate(new EZInputDelegate(this.InputDelegateLanguage));
		this.rate.SetInputDelegate(new EZInputDelegate(this.InputDelegateRate));
		this.performance.SetInputDelegate(new EZInputDelegate(this.InputDelegatePerformance));
		this.facebookLogout.SetInputDelegate(new EZInputDelegate(this.InputDelegateFacebookLogout));
		// Store test buttons get handlers only in debug builds and are deactivated otherwise, so
		// release players never see them.
		if (Debug.isDebugBuild)
		{
			this.consume.SetInputDelegate(new EZInputDelegate(this.InputDelegateConsume));
			this.alliaps.SetInputDelegate(new EZInputDelegate(this.InputDelegateAllIAPS));
		}
		this.restore.SetInputDelegate(new EZInputDelegate(this.InputDelegateRestore));
		if (!Debug.isDebugBuild)
		{
			this.consume.gameObject.SetActive(false);
			this.alliaps.gameObject.SetActive(false);
		}
	}

	private void InputDelegateAllIAPS(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Store.DebugUnlockEverything();
			// Unlocks everything, then on confirmation restarts the main menu with the profile's
			// truck.
			Generator.UI.Confirm(() => GameModeMachine.Instance.Mode = new GameModeMainMenu(Database.Profile.truck), "Cheater!", "Well Done... Cheater!", "I RULE!");
		}
	}

	private void InputDelegateBack(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			this.Visibility = false;
			// Back returns to pause only when the menu was opened from pause and the mode is not
			// the main menu; the mode check keeps the main menu from being paused.
			if (this.createFromPause && !(GameModeMachine.Instance.Mode is GameModeMainMenu))
			{
				UIPause.IsPaused = true;
			}
		}
	}

	private void InputDelegateConsume(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Store.ConsumeAll();
		}
	}

	private void InputDelegateControls(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			this.Visibility = false;
			UIControls.Create();
		}
	}

	private void InputDelegateFacebookLogout(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
		}
	}

	private void InputDelegateLanguage(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			this.Visibility = false;
			UILanguage.Create();
		}
	}

	private void InputDelegatePerformance(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			this.Visibility = false;
			UIPerformance.Create();
		}
	}

	private void InputDelegateRate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Opens the Android rating link from GameVars, with no platform check.
			Application.OpenURL(GameVars.RateURLAndroid);
		}
	}

	private void InputDelegateRestore(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			this.Visibility = false;
			// Hides the menu before restoring purchases, then applies the same return-to-pause
			// rule as Back.
			Store.RestorePurchases();
			if (this.createFromPause && !(GameModeMachine.Instance.Mode is GameModeMainMenu))
			{
				UIPause.IsPaused = true;
			}
		}
	}

	private void InputDelegateSound(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			this.Visibility = false;
			UISound.Create();
		}
	}

	private void OnGUI()
	{
		// On each GUI pass, sets the shared label font size and GUI color, then draws the Bugsnag
		// user ID in a label up to 50 high and 500 wide.
		GUI.skin.label.fontSize = 25;
		GUI.color = new Color(0.3f, 0.3f, 0.3f, 1f);
		GUILayout.Label(Bugsnag.UserID, new GUILayoutOption[] { GUILayout.MaxHeight(50f), GUILayout.Width(500f) });
	}

	public override void OnUpdateLanguage()
	{
		// Passes each text object looked up by path, together with its English default, to
		// Language.Update.
		Language.Update(Menu.GetText("ui_options/performance/title"), "PERFORMANCE SETTINGS");
		Language.Update(Menu.GetText("ui_options/restore/title"), "RESTORE PURCHASES");
		Language.Update(Menu.GetText("ui_options/controls/title"), "CONTROLS");
		Language.Update(Menu.GetText("ui_options/sound/title"), "SOUND");
		Language.Update(Menu.GetText("ui_options/title"), "OPTIONS");
		Language.Update(Menu.GetText("ui_options/language/title"), "LANGUAGE");
		Language.Update(Menu.GetText("ui_options/back/title"), "BACK");
		Language.Update(Menu.GetText("ui_options/rate/title"), "RATE MTD");
	}

	protected override void OnEscapeKey()
	{
		// Escape acts as a tap on Back, including the return to pause.
		POINTER_INFO ptr = new POINTER_INFO()
		{
			evt = POINTER_INFO.INPUT_EVENT.TAP
		};
		this.InputDelegateBack(ref ptr);
	}
}
