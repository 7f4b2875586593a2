/*
 * Offers the unlock-everything in-app product as a menu shown from the garage.
 */
using UnityEngine;

public class UIPurchaseEverything : Menu 
{
	public SpriteText description;
	public SpriteText inappPrice;

	public UIButton3D back;
	public UIButton inappButton;
	
	private GameModeGarage gameModeGarage; 
	
	public override void OnUpdateLanguage()
	{
	}
	
	private void Awake()
	{
		back.SetInputDelegate(BackDelegate);
		inappButton.SetInputDelegate(BuyDelegate);
		
		// The cast requires the current game mode to be GameModeGarage when this menu wakes.
		gameModeGarage = (GameModeGarage)GameModeMachine.Instance.Mode;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		gameModeGarage = null;
	}

	private void BuyDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Generator.UI.Info("PLEASE WAIT...");
			// The garage mode's InAppPurchased receives the purchase outcome. The menu hides at
			// once, leaving the wait message showing.
			Store.PurchaseProduct(Store.PRODUCT_ID.UNLOCK_EVERYTHING, gameModeGarage.InAppPurchased);
			Visibility = false;
		}
	}

	private void BackDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Visibility = false;
		}
	}
}
