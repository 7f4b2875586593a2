using System;
using UnityEngine;

/// <summary>
/// The language screen opened from the options: the arrows step through the languages the game
/// offers, each choice is applied and saved at once, and Back returns to the options.
/// </summary>
public class UILanguage : Menu
{
	static UILanguage instance;

	public SpriteText language;
	public UIButton3D next;
	public UIButton3D previous;
	public UIButton3D back;

	public static void Create()
	{
		if (instance == null)
		{
			instance = Generator.UI.CreateImmediate("ui_language", "ui_language", "ui_language", null, Vector3.zero, Quaternion.identity).GetComponent<UILanguage>();
		}
		instance.Visibility = true;
		instance.language.Text = Language.Current;
	}

	public override void Awake()
	{
		base.Awake();
		next.SetInputDelegate(Step);
		previous.SetInputDelegate(Step);
		back.SetInputDelegate(Back);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (instance == this)
		{
			instance = null;
		}
	}

	void Step(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			string[] languages = Language.Languages;
			int index = Array.IndexOf(languages, Language.Current) + (ptr.targetObj == next ? 1 : -1);
			string chosen = languages[(index + languages.Length) % languages.Length];
			Language.SelectLanguage(chosen);
			Database.SetSystemProperty(Database.SystemPropertyEnum.Language, chosen);
			language.Text = chosen;
		}
	}

	void Back(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			OnEscapeKey();
		}
	}

	protected override void OnEscapeKey()
	{
		Visibility = false;
		UIOptions.Create();
	}
}
