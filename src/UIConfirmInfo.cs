/*
 * Info dialog with body and tip texts. Awake stores the instance in Instance and OnDestroy clears
 * it, and the class has no other behaviour.
 */
using UnityEngine;

public class UIConfirmInfo : Menu 
{
	
	public static UIConfirmInfo Instance 
	{
		set;
		get;
	}
	
	//UI
	public SpriteText bodyText;
	public SpriteText tipText;
	
	//menu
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
		Instance = this;
	}
	
	public override void Start ()
	{
		base.Start();
	}
	
}
