/*
 * Modal confirm dialog whose latest awoken instance is kept in Instance and cleared on OnDestroy.
 * A caller sets one of three callbacks (plain, bool or int), and each setter clears the other two,
 * so only one kind answers. Button taps, the escape key and controller Select/Cancel all raise
 * that callback and then call Close. Close hides the dialog and turns UIManager listeners back on.
 */
using System;
using System.Linq;

using UnityEngine;

public class UIConfirm : Menu 
{
	public static UIConfirm Instance 
	{
		set;
		get;
	}
	
	public SpriteText titleText;
	public SpriteText bodyText;
	public SpriteText okOnlyText;
	
	public UIButton3D btnOk;
	public UIButton3D btnCancel;
	public UIButton3D btnOkOnly;
	
	public Transform image;
	
	private System.Action confirmed;
	private System.Action<bool> confirmedBool;
	private System.Action<int> confirmedMulti;
	
	public Transform background;
	private float originalBackgroundWidth;
	
	private Menu[] menus;		
	
	public override void OnDestroy ()
	{
		base.OnDestroy();
		Instance = null;
	}
	
	public override void OnUpdateLanguage ()
	{
	}
	
	public override void Awake ()
	{
		base.Awake();
		this.image.renderer.enabled = false;
		this.originalBackgroundWidth = this.background.localScale.x;
		
		Instance = this;
	}
	
	public override void Start ()
	{
		base.Start();
		// Removing before adding keeps each button at one Select delegate, even if Start runs more
		// than once.
		this.btnOk.RemoveInputDelegate(Select);
		this.btnCancel.RemoveInputDelegate(Select);
		this.btnOkOnly.RemoveInputDelegate(Select);
		
		this.btnOk.AddInputDelegate(Select);
		this.btnCancel.AddInputDelegate(Select);
		this.btnOkOnly.AddInputDelegate(Select);
	}
	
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
	
	public void Select(ref POINTER_INFO pointer)
	
	{
		if (pointer.evt  == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			this.Visibility = false;
			
			if (this.confirmedMulti != null)
			{
				// With an int callback, OK gives 2, OK-only gives 1 and Cancel gives 0. A tap on
				// any other object raises nothing, but the dialog still closes.
				if (pointer.targetObj == this.btnOk)
					this.RaiseMultiEvent(2);
				else if (pointer.targetObj == this.btnOkOnly)
					this.RaiseMultiEvent(1);
				else if (pointer.targetObj == this.btnCancel)
					this.RaiseMultiEvent(0);
			}
			else if (pointer.targetObj == this.btnOk || pointer.targetObj == this.btnOkOnly)
				this.RaiseEvent(true);
			else if (pointer.targetObj == this.btnCancel)
				this.RaiseEvent(false);
			
			this.Close();
		}
	}
	
	/// <summary>
	/// Select and Cancel actions from a controller answer the dialog only while it is shown and no
	/// pointer cursor is in use; with a multi callback they count as OK (2) and Cancel (0).
	/// </summary>
	public void LateUpdate()
	{
		if (this.visibility && !PlayerActions.Cursor)
		{
			if (PlayerActions.Select.WasPressed)
			{
				// Both raisers are called, but the setters keep only one callback at a time, so
				// only the set one runs.
				this.RaiseMultiEvent(2);
				this.RaiseEvent(true);
				this.Close();
			}
			else if (PlayerActions.Cancel.WasPressed)
			{
				this.RaiseMultiEvent(0);
				this.RaiseEvent(false);
				this.Close();
			}
		}
	}
	
	private void RaiseMultiEvent(int result)
	{
		if (this.confirmedMulti != null)
			this.confirmedMulti(result);
	}
	
	private void RaiseEvent(bool result)
	{
		// The plain callback takes no result, so it runs for Cancel as well as OK.
		if (this.confirmed != null)
			this.confirmed();
		if (this.confirmedBool != null)
			this.confirmedBool(result);
	}
	
	public void Close()
	{
		UIManager.instance.AllowListeners = true;
		this.Visibility = false;
	}
	
	public void SetImage(Vector2 positionOffset, Texture2D texture)
	{
		// Puts the texture on the image and narrows the background to a fixed 0.18 width. Every
		// delegate setter hides the image and restores the Awake width, so SetImage must come
		// after setting the delegate.
		this.image.renderer.enabled = true;
		this.image.renderer.material.SetTexture("_MainTex", texture);
		this.background.localScale = new Vector3(0.18f, this.background.localScale.y, this.background.localScale.z);
	}
	
	public void SetEventDelegate(System.Action callback)
	{
		this.image.renderer.enabled = false;
		this.background.localScale = new Vector3(this.originalBackgroundWidth, this.background.localScale.y, this.background.localScale.z);
		this.confirmedBool = null;
		this.confirmed = callback;
		this.confirmedMulti = null;
	}
	
	public void SetMultiEventDelegate(Action<int> callback)
	{
		this.image.renderer.enabled = false;
		this.background.localScale = new Vector3(this.originalBackgroundWidth, this.background.localScale.y, this.background.localScale.z);
		this.confirmedBool = null;
		this.confirmed = null;
		this.confirmedMulti = callback;
	}
	
	public void SetEventDelegate(System.Action<bool> callback)
	{
		this.image.renderer.enabled = false;
		this.background.localScale = new Vector3(this.originalBackgroundWidth, this.background.localScale.y, this.background.localScale.z);
		this.confirmed = null;
		this.confirmedMulti = null;
		this.confirmedBool = callback;
	}
	
	/// <summary>
	/// The unlock dialog shows only if both the level record and its screenshot resource load.
	/// Otherwise nothing is shown and del is never called.
	/// </summary>
	public static void LevelUnlocked(int level, System.Action del)
	{
		GameEntities.LevelInfo levelInfo = null;
		Database.Level(level, out levelInfo);
		
		if (levelInfo != null)
		{
			Texture2D screenshot = (Texture2D)Resources.Load("Assets/Levels/" + Generator.UI.ScreenshotPath() + "/screenshot" + "_" + levelInfo.prefab);
			
			if (screenshot != null)
            	Generator.UI.Confirm(del, Language.Translate("Level " + level ) + " " + Language.Translate("Unlocked") + "!", screenshot, Vector2.zero, "OK");
		}
	}
	
	protected override void OnEscapeKey()
	{
		// Escape acts as a tap on Cancel, so it answers 0 to an int callback and false otherwise.
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		ptr.targetObj = this.btnCancel;
		this.Select(ref ptr);
	}
}
