/*
 * Controls settings screen with two panels: menuControls shows the current control type, the
 * sensitivity slider and the vibration switch, and menuSelect lists the control types. Refresh
 * reads the stored settings through Retrieve and redraws the main panel. It runs on the first
 * Start, when Create finds an existing instance, and after each control-type tap. A picked type is
 * applied and stored at once. Sensitivity is stored and pushed to the player truck only on Back or
 * escape, which then return to the options menu.
 */
using UnityEngine;

using GameEntities;

public class UIControls : Menu
{
	[SerializeField] private Menu menuControls;
	[SerializeField] private Menu menuSelect;
	
	[SerializeField] private UIButton3D back;
	[SerializeField] private UIButton3D changeType;
	
	[SerializeField] private UIButton3D controlsTap;
	[SerializeField] private UIButton3D controlsJoystick;
	[SerializeField] private UIButton3D controlsBladepad;
	[SerializeField] private UIButton3D controlsDual;
	[SerializeField] private UIButton3D controlsTilt;
	[SerializeField] private UIButton3D controlsFour;
	
	[SerializeField] private UISlider sensitivity;
	[SerializeField] private SpriteText[] controlTypeText;
	
	[SerializeField] private SpriteText vibrationOn;
	[SerializeField] private SpriteText vibrationOff;
	[SerializeField] private UIButton3D vibrationOnButton;
	[SerializeField] private UIButton3D vibrationOffButton;
	
	private InputMode steeringMode;
	private InputMode throttleMode;
	private bool vibrationEnabled;
	
	[SerializeField] private Material normalText;
	[SerializeField] private Material highlightText;
	
	public GameObject[] disableOnStandalone;	
	
	public override void OnUpdateLanguage ()
	{
		Language.Update(GetText("ui_controls/controls/back"), "BACK");
		
		Language.Update(GetText("ui_controls/controls/vibration/on"), "ON");
		
		Language.Update(GetText("ui_controls/controls/vibration/off"), "OFF");
		
		Language.Update(GetText("ui_controls/controls/sensitivity"), "SENSITIVTY");
		
		Language.Update(GetText("ui_controls/controls/steering"), "STEERING / THROTTLE");
		
		Language.Update(GetText("ui_controls/controls/vibration/title"), "VIBRATION");
		
		Language.Update(GetText("ui_controls/select/dual/title"), "DUAL JOYSTICKS");
		
		Language.Update(GetText("ui_controls/select/tap/title"), "TAP STEERING");
		
		Language.Update(GetText("ui_controls/controls/title"), "CONTROLS");
		
		Language.Update(GetText("ui_controls/select/tilt/title"), "TILT STEERING");
		
		Language.Update(GetText("ui_controls/select/title"), "SELECT CONTROL TYPE");
		
		Language.Update(GetText("ui_controls/select/blade/title"), "BLADE PAD");
		
		Language.Update(GetText("ui_controls/select/joystick/title"), "JOYSTICK STEERING");
	}
	
	private bool hasStarted = false;
	
	public override void Start ()
	{
		// The flag lets only the first Start run base.Start and Refresh; later redraws come from
		// Create or a control-type tap.
		if (this.hasStarted)
			return;
		
		base.Start();
		this.hasStarted = true;
		this.Refresh();
	}
	
	private void Refresh()
	{
		// Default sensitivity used when none is stored. In that case the modes and vibration keep
		// their current field values.
		float sens = 0.5f;
		
		Retrieve(ref steeringMode, ref throttleMode, ref sens, ref vibrationEnabled);
		
		this.sensitivity.defaultValue = sens;
		this.sensitivity.Value = sens;
		
		// Refresh always reopens the screen on the main panel and hides the type list.
		this.Visibility = true;
		this.menuControls.Visibility = true;
		this.menuSelect.Visibility = false;
		
		// Four mode pairs are recognised, each with a label and highlight index: Tap/Tap is TAP 0,
		// Joystick/Tap is JOYSTICK 1, Joystick/Joystick is JOYSTICKS 2, and Accelerometer/Tap is
		// TILT 3. Any other pair leaves the label and highlight unchanged.
		if (steeringMode == InputMode.Tap && throttleMode == InputMode.Tap)
		{
			changeType.transform.Find("title").GetComponent<SpriteText>().Text = "TAP";
			SetTextMaterial(0);
		}
		else if (steeringMode == InputMode.Joystick && throttleMode == InputMode.Tap)
		{
			changeType.transform.Find("title").GetComponent<SpriteText>().Text = "JOYSTICK";
			SetTextMaterial(1);
		}
		else if (steeringMode == InputMode.Joystick && throttleMode == InputMode.Joystick)
		{
			changeType.transform.Find("title").GetComponent<SpriteText>().Text = "JOYSTICKS";
			SetTextMaterial(2);
		}
		else if (steeringMode == InputMode.Accelerometer && throttleMode == InputMode.Tap)
		{
			changeType.transform.Find("title").GetComponent<SpriteText>().Text = "TILT";
			SetTextMaterial(3);
		}
		
		// The chosen word gets the highlight material and the other word gets the normal one.
		if (vibrationEnabled)
		{
			this.vibrationOn.renderer.material = this.highlightText;
			this.vibrationOff.renderer.material = this.normalText;
		}
		else
		{
			this.vibrationOn.renderer.material = this.normalText;
			this.vibrationOff.renderer.material = this.highlightText;
		}
	}
	
	public static UIControls instance;
	
	/// <summary>
	/// Builds the screen once from the ui_controls prefab and keeps it in instance. Later calls
	/// reuse it and only call Refresh, which also makes it visible again.
	/// </summary>
	public static void Create()
	{		
		if (UIControls.instance == null)
			UIControls.instance = Generator.UI.CreateImmediate("ui_controls", "ui_controls", "ui_controls", null, Vector3.zero, Quaternion.identity).GetComponent<UIControls>();
		
		else
			UIControls.instance.Refresh();
	}
	
	/// <summary>
	/// Highlights the text at the given index, in controlTypeText order, and resets the rest. An
	/// index outside the array, such as -1, leaves all of them normal.
	/// </summary>
	public void SetTextMaterial(int highlight)
	{
		int i = 0;
		
		foreach(SpriteText text in controlTypeText)
		{
			if (i == highlight)
				text.renderer.material = this.highlightText;
			else text.renderer.material = this.normalText;
			i++;
		}
	}
	
	/// <summary>
	/// Reads the four stored settings. Each ref keeps the caller's value when its property is
	/// missing, so callers pass in defaults. A stored vibration value also sets the global
	/// Vibration.vibration flag.
	/// </summary>
	public static void Retrieve(ref InputMode steeringMode, ref InputMode throttleMode, ref float sensitivity, ref bool vibration)
	{
		SystemProperty prop;
		
		if (Database.GetSystemProperty(Database.SystemPropertyEnum.SteeringMode, out prop))
			steeringMode = (InputMode)prop.valInt;
			
		if (Database.GetSystemProperty(Database.SystemPropertyEnum.ThrottleMode, out prop))		
			throttleMode = (InputMode)prop.valInt;
		
		if (Database.GetSystemProperty(Database.SystemPropertyEnum.SteeringSensitivty, out prop))
			sensitivity = prop.valFloat;
			
		if (Database.GetSystemProperty(Database.SystemPropertyEnum.VibrationEnabled, out prop))
		{
			vibration = prop.valBool;
			Vibration.vibration = prop.valBool;
		}
	}
	
	#region Unity Standard Methods
	public override void Awake()
	{
		base.Awake();
		this.back.SetInputDelegate(this.InputDelegateBack);
		// The four control-type buttons share one handler, which tells them apart by object name.
		this.changeType.SetInputDelegate(this.InputDelegateSelect);
		
		this.controlsTap.SetInputDelegate(this.InputDelegateControls);
		this.controlsTilt.SetInputDelegate(this.InputDelegateControls);
		this.controlsDual.SetInputDelegate(this.InputDelegateControls);
		this.controlsJoystick.SetInputDelegate(this.InputDelegateControls);
		
		this.vibrationOnButton.SetInputDelegate(this.InputDelegateVibrationOn);
		this.vibrationOffButton.SetInputDelegate(this.InputDelegateVibrationOff);
	}
	#endregion
	
	public override bool Visibility
	{
		set
		{
			this.visibility = value;
			SetVisibility(value);
		}
		
		get
		{
			return this.visibility;
		}
	}
	
	private void InputDelegateVibrationOn(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			
			// Saves the choice and repaints the on/off words directly, without a full Refresh.
			Database.SetSystemProperty(Database.SystemPropertyEnum.VibrationEnabled, true);
			this.vibrationEnabled = true;
			this.vibrationOn.renderer.material = this.highlightText;
			this.vibrationOff.renderer.material = this.normalText;
		}
	}
	
	private void InputDelegateVibrationOff(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			
			Database.SetSystemProperty(Database.SystemPropertyEnum.VibrationEnabled, false);
			this.vibrationEnabled = false;
			this.vibrationOn.renderer.material = this.normalText;
			this.vibrationOff.renderer.material = this.highlightText;
		}
	}
	
	
	private void InputDelegateControls(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			
			// Names are lowercased first, so an object named Tilt matches "tilt". An unmatched
			// name changes no setting but still returns to the main panel.
			switch (ptr.targetObj.name.ToLower())
			{
			case "tap":				
				// Each case passes the steering and throttle pair to UIButtonDrive.SetControls and
				// stores both modes.
				UIButtonDrive.SetControls(InputMode.Tap, InputMode.Tap);
				Database.SetSystemProperty(Database.SystemPropertyEnum.SteeringMode, (int)InputMode.Tap);
				Database.SetSystemProperty(Database.SystemPropertyEnum.ThrottleMode, (int)InputMode.Tap);
				break;
			case "joystick":
				UIButtonDrive.SetControls(InputMode.Joystick, InputMode.Tap);
				Database.SetSystemProperty(Database.SystemPropertyEnum.SteeringMode, (int)InputMode.Joystick);
				Database.SetSystemProperty(Database.SystemPropertyEnum.ThrottleMode, (int)InputMode.Tap);
				break;
			case "dual":
				UIButtonDrive.SetControls(InputMode.Joystick, InputMode.Joystick);
				Database.SetSystemProperty(Database.SystemPropertyEnum.SteeringMode, (int)InputMode.Joystick);
				Database.SetSystemProperty(Database.SystemPropertyEnum.ThrottleMode, (int)InputMode.Joystick);
				break;
			case "tilt":
				UIButtonDrive.SetControls(InputMode.Accelerometer, InputMode.Tap);
				Database.SetSystemProperty(Database.SystemPropertyEnum.SteeringMode, (int)InputMode.Accelerometer);
				Database.SetSystemProperty(Database.SystemPropertyEnum.ThrottleMode, (int)InputMode.Tap);
				break;
			default:
				break;
			}
			
			this.menuSelect.Visibility = false;
			this.menuControls.Visibility = true;
			
			// Re-reads the modes just stored, which updates the label, the highlight and the
			// steeringMode/throttleMode fields that Back later applies.
			this.Refresh();
		}
	}
	
	private void InputDelegateBack(ref POINTER_INFO ptr)
	{
		//set sensitivity
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			// Sensitivity is stored only here, so slider moves take effect when the player leaves
			// by Back or escape.
			Database.SetSystemProperty(Database.SystemPropertyEnum.SteeringSensitivty, this.sensitivity.Value);
			
			Generator.Trucks.PlayerTruck.GetSteeringValues(true);
			
			// The mode pair is pushed only when the truck's controller is not the base kind; that
			// controller is cast to InputiPhone.
			if (!Generator.Trucks.PlayerTruck.inputController.IsBase)
			{
				InputiPhone input = (InputiPhone)Generator.Trucks.PlayerTruck.inputController;
				input.SetSteeringMode(this.steeringMode, this.throttleMode);
			}
			
			UIControls.instance.Visibility = false;
			UIOptions.Instance.Visibility = true;
			
		}
	}
	
	private void InputDelegateSelect(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			
			// Switches to the type list; a type tap in InputDelegateControls switches back.
			this.menuSelect.Visibility = true;
			this.menuControls.Visibility = false;
		}
	}
	
	protected override void OnEscapeKey()
	{
		// Escape acts as a tap on Back, so it also stores the sensitivity and returns to options.
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		InputDelegateBack(ref ptr);
	}
}
