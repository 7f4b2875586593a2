using UnityEngine;

/// <summary>
/// The buy panel under a locked truck: the price, a buy button (for cash or in-app), an unlock-all
/// button, a redeem button when the truck can be redeemed, and a "not enough cash" note when a
/// cash price is above the profile's cash.
/// </summary>
public class UITruckBuyButton : Menu
{
	public enum TruckBuyButtonType { InApp, Buy }

	public UIButton3D buyButton;
	public UIButton3D unlockAllButton;
	public UIButton3D redeemButton;
	public SpriteText price;
	public SpriteText notEnoughCash;

	public void Set(TruckBuyButtonType type, string price, EZInputDelegate buy, EZInputDelegate unlockAll, EZInputDelegate redeem = null, bool redeemable = false, int cost = 0)
	{
		this.price.Text = price;
		buyButton.SetInputDelegate(buy);
		unlockAllButton.SetInputDelegate(unlockAll);
		redeemButton.SetInputDelegate(redeem);
		redeemButton.gameObject.SetActive(redeemable);
		notEnoughCash.Hide(type == TruckBuyButtonType.InApp || cost <= Database.Profile.cash);
	}
}
