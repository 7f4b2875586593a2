/*
 * Sound options menu. Two sliders write music and sound volume straight into SoundManager as they
 * move, a button skips to the Jukebox's next track, and the track label follows the Jukebox's song
 * change events. Create builds the menu once and on every call reloads the sliders from
 * SoundManager before showing it; Back returns to the options menu.
 */
using System.IO;
using UnityEngine;

public class UISound : Menu 
{
	[SerializeField]
	private UISlider musicSlider;
	
	[SerializeField]
	private UISlider soundSlider;
	
	[SerializeField]
	private SpriteText track;
	
	[SerializeField]
	private UIButton3D skipTrack;
	
	[SerializeField]
	private UIButton3D back;
	
	public static UISound instance;
	
	public override void Awake()
	{
		base.Awake();
		instance = this;
		
		// Registered in Awake rather than when the menu is shown, so song changes update the label
		// even while the menu is hidden.
		Jukebox.Instance.AddHandler (SongChange);
		
		skipTrack.SetInputDelegate(InputDelegateSkipTrack);
		back.SetInputDelegate(InputDelegateBack);
	}
	
	public override bool Visibility
	{
		get
		{
			return visibility;
		}
		set
		{
			visibility = value;
			SetVisibility(value);
		}
	}

	public override void OnUpdateLanguage()
	{
		Language.Update(Menu.GetText("ui_sound/sound/sound"), "SOUND:");
		Language.Update(Menu.GetText("ui_sound/back/back"), "BACK");
		Language.Update(Menu.GetText("ui_sound/music/music"), "MUSIC:");
		Language.Update(Menu.GetText("ui_sound/skip_track/skip"), "SKIP TRACK");
		Language.Update(Menu.GetText("ui_sound/title"), "SOUND OPTIONS");
		Language.Update(Menu.GetText("ui_sound/track/track"), "TRACK:");
	}
	
	public void InputDelegateSkipTrack(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			Jukebox.Instance.NextTrack();
		}
	}
	
	public void InputDelegateBack(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			Visibility = false;
			UIOptions.Create();
		}
	}
	
	public void InputDelegateMusic(IUIObject obj)
	{
		// The slider value goes to SoundManager unchanged, in whatever range the slider provides.
		SoundManager.MusicVolume = ((UISlider)obj).Value;
	}
	
	public void InputDelegateSound(IUIObject obj)
	{
		SoundManager.SoundVolume = ((UISlider)obj).Value;
	}
	
	public static void Create()
	{
		if(instance == null)
		{
			instance = Generator.UI.CreateImmediate("ui_sound", "ui_sound", "ui_sound", null, Vector3.zero, Quaternion.identity).GetComponent<UISound>();
			// Slider Start runs only on first creation, before any Value is assigned.
			instance.musicSlider.Start();
			instance.soundSlider.Start();

		}

		// Values are loaded before the change handlers are set. SetValueChangedDelegate replaces a
		// handler from an earlier Create rather than adding a second one.
		instance.musicSlider.Value = SoundManager.MusicVolume;
		instance.soundSlider.Value = SoundManager.SoundVolume;
		
		instance.musicSlider.SetValueChangedDelegate(instance.InputDelegateMusic);
		instance.soundSlider.SetValueChangedDelegate(instance.InputDelegateSound);
	
		instance.Visibility = true;
	}
	
	public void SongChange(object sender, CorruptedSmileStudio.JukeBox.JukeBoxArgs args)
	{
		track.Text = args.title.ToUpper ();
	}
	
	protected override void OnEscapeKey()
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		InputDelegateBack(ref ptr);
	}
}
