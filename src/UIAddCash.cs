using System;
using UnityEngine;

/// <summary>
/// The add-cash panel of the main menu: three cash packs bought through the Store, with their
/// prices from the store's product list. After a purchase it calls action and closes.
/// </summary>
public class UIAddCash : Menu
{
	public static UIAddCash Instance;

	public UIButton3D cash1;
	public UIButton3D cash2;
	public UIButton3D cash3;
	public UIButton3D back;

	public SpriteText price1;
	public SpriteText price2;
	public SpriteText price3;

	/// <summary>
	/// Run after a pack has been bought, so the caller can redraw what depends on cash.
	/// </summary>
	public Action action;

	public override bool Visibility
	{
		get { return base.Visibility; }
		set
		{
			base.Visibility = value;
			if (value)
			{
				Price(Store.PRODUCT_ID.CASH_1, price1);
				Price(Store.PRODUCT_ID.CASH_2, price2);
				Price(Store.PRODUCT_ID.CASH_3, price3);
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		Instance = this;
		cash1.SetInputDelegate(Buy);
		cash2.SetInputDelegate(Buy);
		cash3.SetInputDelegate(Buy);
		back.SetInputDelegate(Back);
		Visibility = false;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Price(Store.PRODUCT_ID id, SpriteText text)
	{
		GenericStoreProduct product;
		if (Store.GetProductInfo(id, out product))
		{
			text.Text = product.formattedPrice;
		}
	}

	void Buy(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			if (ptr.targetObj == cash1)
			{
				Store.PurchaseProduct(Store.PRODUCT_ID.CASH_1, Purchased);
			}
			else if (ptr.targetObj == cash2)
			{
				Store.PurchaseProduct(Store.PRODUCT_ID.CASH_2, Purchased);
			}
			else
			{
				Store.PurchaseProduct(Store.PRODUCT_ID.CASH_3, Purchased);
			}
		}
	}

	void Purchased(Store.StoreResultEnum result, GenericStoreTransaction transaction)
	{
		if (result == Store.StoreResultEnum.Success)
		{
			if (action != null)
			{
				action();
			}
			Visibility = false;
		}
	}

	void Back(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			Visibility = false;
		}
	}

	protected override void OnEscapeKey()
	{
		Visibility = false;
	}
}
