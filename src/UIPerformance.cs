/*
 * Lets the player choose a step for each of five graphics settings on sliders and commits them
 * together. Start loads the current Quality values as step indices, counts each setting's steps
 * and hooks the sliders. Moving any slider restarts a short coroutine that snaps every slider to
 * its nearest step and relabels it through Refresh. Apply runs from a confirmation prompt: it
 * writes the steps to Quality, destroys the menus and restarts the main menu game mode.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIPerformance : Menu 
{
	/// <summary>
	/// Menu reused by Create. The Refresh call inside Start shows the new menu the first time it is
	/// created.
	/// </summary>
	private static UIPerformance instance;

	[SerializeField]
	private UISlider resolutionQuality;

	[SerializeField]
	private UISlider shadowQuality;
	
	[SerializeField]
	private UISlider effectsQuality;

	[SerializeField]
	private UISlider physicsQuality;
	
	[SerializeField]
	private UISlider decalsQuality;
	
	[SerializeField]
	private SpriteText resolutionText;

	[SerializeField]
	private SpriteText shadowText;
	
	[SerializeField]
	private SpriteText effectsText;

	[SerializeField]
	private SpriteText physicsText;
	
	[SerializeField]
	private SpriteText decalsText;
	
	[SerializeField]
	private UIButton3D cancel;
	
	[SerializeField]
	private UIButton3D apply;
	
	/// <summary>
	/// Chosen step index of each setting, stored as a float so that dividing it by the matching
	/// count gives a slider position.
	/// </summary>
	private float resolution;
	private float shadow;
	private float effects;
	private float physics;
	private float decals;
	
	/// <summary>
	/// Highest step index of each setting, which is the enum's name count minus one. For example,
	/// four names give 3, so the slider positions are 0, 1/3, 2/3 and 1.
	/// </summary>
	private float resolutionCount; 
	private float shadowCount;
	private float effectsCount;
	private float physicsCount;
	private float decalsCount;
		
	private void Start ()
	{
		resolution = (int)Quality.Resolution;
		shadow = (int)Quality.Shadow;
		effects = (int)Quality.Effects;
		physics = (int)Quality.Physics;
		decals = (int)Quality.Decals;
		
		resolutionCount = Enum.GetNames (typeof(Quality.ResolutionQuality)).Length - 1;
		shadowCount = Enum.GetNames (typeof(Quality.ShadowQuality)).Length - 1;
		effectsCount = Enum.GetNames (typeof(Quality.EffectsQuality)).Length - 1;
		physicsCount = Enum.GetNames (typeof(Quality.PhysicsQuality)).Length - 1;
		decalsCount = Enum.GetNames (typeof(Quality.DecalsQuality)).Length - 1;
		
		resolutionQuality.AddValueChangedDelegate(new EZValueChangedDelegate(RefreshSlider));
		shadowQuality.AddValueChangedDelegate(new EZValueChangedDelegate(RefreshSlider));
		effectsQuality.AddValueChangedDelegate(new EZValueChangedDelegate(RefreshSlider));
		physicsQuality.AddValueChangedDelegate(new EZValueChangedDelegate(RefreshSlider));
		decalsQuality.AddValueChangedDelegate(new EZValueChangedDelegate(RefreshSlider));
		
		Refresh();
		
		cancel.SetInputDelegate(OnBackDelegate);
		apply.SetInputDelegate(OnApplyDelegate);
	}
	
	/// <summary>
	/// From the main menu the existing options menu is shown again; in any other mode the options
	/// menu is built through its pause path.
	/// </summary>
	private void OnBackDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(GameModeMachine.Instance.Mode is GameModeMainMenu)
			{
				Visibility = false;
				UIOptions.Instance.Visibility = true;
			}
			else
			{
				Visibility = false;
				UIOptions.CreateFromPause();
			}
		}
	}

	private void OnApplyDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Nothing reaches Quality until Apply receives a true result from this prompt.
			Generator.UI.Confirm(Apply, "Apply Changes", "Apply graphics settings requires a restart of your game, would you like to apply changes?", "Yes", "No");
		}
	}
	
	public static void Create()
	{
		if(instance == null)
		{
			instance = Generator.UI.CreateImmediate("ui_performance", "ui_performance", "ui_performance", null, Vector3.zero, Quaternion.identity).GetComponent<UIPerformance>();
		}
		else
		{
			// Shows the settings in use again, not values changed and then cancelled.
			instance.resolution = (int)Quality.Resolution;
			instance.shadow = (int)Quality.Shadow;
			instance.effects = (int)Quality.Effects;
			instance.physics = (int)Quality.Physics;
			instance.decals = (int)Quality.Decals;
			instance.Refresh();
		}
	}
	
	
	private void Apply(bool result)
	{
		if(result)
		{
			// On Windows 10 the slider's resolution step is ignored and Full is stored.
			if (Win10Helper.IsWindows10)
			{
				Quality.Resolution = Quality.ResolutionQuality.Full;
			}
			else
			{
				Quality.Resolution = (Quality.ResolutionQuality)resolution;
			}

			Quality.Shadow = (Quality.ShadowQuality)shadow;
			Quality.Effects = (Quality.EffectsQuality)effects;
			Quality.Physics = (Quality.PhysicsQuality)physics;
			Quality.Decals = (Quality.DecalsQuality)decals;

			// Every Menu found is destroyed, this one included. The confirm, info and cash menus
			// are then recreated hidden at fixed z depths, before the game mode switches to a new
			// main menu for the profile's truck.
			foreach(Menu m in FindObjectsOfType(typeof(Menu)))
			{
				if(m != null)
				{
					Destroy(m.gameObject);
				}
			}

			Generator.UI.CreateImmediate("ui_confirm", "Menu", "ui_confirm", null, new Vector3(0, 0, -.95f), Quaternion.identity).GetComponent<Menu>().Visibility = false;
			Generator.UI.CreateImmediate("ui_confirm_info", "Menu", "ui_confirm_info", null, new Vector3(0, 0, -.9f), Quaternion.identity).GetComponent<Menu>().Visibility = false;
			Generator.UI.CreateImmediate("ui_cash", "Menu", "ui_cash", null, new Vector3(0, 0, -.95f), Quaternion.identity).GetComponent<Menu>().Visibility = false;
			
			GameModeMachine.Instance.Mode = new GameModeMainMenu(Database.Profile.truck);
		}
	}
	
	/// <summary>
	/// Pending delayed refresh. Restarting it on each change means the snap happens 0.1 s after the
	/// last slider movement, not after every one.
	/// </summary>
	private Coroutine refreshCoroutine;
	private void RefreshSlider(IUIObject obj)
	{
		if(refreshCoroutine != null)
		{
			StopCoroutine(refreshCoroutine);
		}
		refreshCoroutine = StartCoroutine (RefreshCoroutine ());
	}
	
	private IEnumerator RefreshCoroutine()
	{
		yield return new WaitForSeconds (.1f);
		
		// Each slider position is turned back into a whole step. For example, 0.4 on a setting
		// whose count is 3 gives round(1.2) = 1.
		resolution = NearestInterval(resolutionQuality.Value, resolutionCount);
		shadow = NearestInterval(shadowQuality.Value, shadowCount);
		effects = NearestInterval(effectsQuality.Value, effectsCount);
		physics = NearestInterval(physicsQuality.Value, physicsCount);
		decals = NearestInterval(decalsQuality.Value, decalsCount);
		
		Refresh();
	}
	
	private float NearestInterval(float value, float options)
	{
		return Mathf.RoundToInt ((value * (options)));
	}

	private void Refresh()
	{
		resolutionQuality.Start();
		shadowQuality.Start();
		effectsQuality.Start();
		physicsQuality.Start();
		decalsQuality.Start();
		
		// Writes each step back as a position, so a slider left between steps jumps to the step it
		// rounded to. For example, step 1 of count 3 becomes 0.333.
		resolutionQuality.Value = resolution / resolutionCount;
		shadowQuality.Value = shadow / shadowCount;
		effectsQuality.Value = effects / effectsCount;
		physicsQuality.Value = physics / physicsCount;
		decalsQuality.Value = decals / decalsCount;

		// Labels are the enum member names of the current steps, spaced by ToLabelFormat.
		resolutionText.Text = ToLabelFormat(((Quality.ResolutionQuality)resolution).ToString());
		shadowText.Text = ToLabelFormat(((Quality.ShadowQuality)shadow).ToString());
		effectsText.Text = ToLabelFormat(((Quality.EffectsQuality)effects).ToString());
		physicsText.Text = ToLabelFormat(((Quality.PhysicsQuality)physics).ToString());
		decalsText.Text = ToLabelFormat(((Quality.DecalsQuality)decals).ToString());

		Visibility = true;
	}
	
	protected override void OnEscapeKey()
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		OnBackDelegate(ref ptr);
	}

	public string ToLabelFormat(string s)
	{
		// Three passes, each working on the previous one's output. The first puts a space between
		// a run of capitals and a following capitalised word, the second before any capital that
		// follows a non-capital, and the third after any letter followed by a non-letter. For
		// example, Level2 matches only the third pass and becomes Level 2.
		string r = System.Text.RegularExpressions.Regex.Replace(s, "(?<=[A-Z])(?=[A-Z][a-z])", " ");
		r = System.Text.RegularExpressions.Regex.Replace(r, "(?<=[^A-Z])(?=[A-Z])", " ");
		r = System.Text.RegularExpressions.Regex.Replace(r, "(?<=[A-Za-z])(?=[^A-Za-z])", " ");
		return r;
	}
}
