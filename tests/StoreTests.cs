using System;
using System.Collections.Generic;
using System.Linq;
using GameEntities;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// The store (Android billing, as the start picks it) and the adverts, as the game calls them.
/// </summary>
public class StoreTests
{
	static Store.StoreResultEnum? Buy(Store.PRODUCT_ID id, bool pay)
	{
		Store.StoreResultEnum? result = null;
		if (pay)
			GoogleIAB.PayNextPurchaseForTest();
		Store.PurchaseProduct(id, (r, t) => result = r);
		GameHarness.Frames(3);
		return result;
	}

	// Paid purchases stay owned on the billing account; consumed here so that later boots start clean.
	static void ConsumeOwned()
	{
		foreach (string id in Store.productIdentifiers)
			GoogleIAB.consumeProduct(id);
	}

	static TruckInfo[] Owned()
	{
		TruckInfo[] trucks;
		Database.FindUnlockedTrucks(out trucks);
		return trucks;
	}

	static bool Granted(Store.PRODUCT_ID id)
	{
		TruckInfo truck;
		LevelInfo[] levels;
		Database.FindUnlockedLevels(out levels);
		bool allLevels = levels.Length == DatabaseAssets.AllLevels.Count;
		switch (id)
		{
			case Store.PRODUCT_ID.UNLOCK_LEVELS: return allLevels;
			case Store.PRODUCT_ID.UNLOCK_TRUCKS: return Owned().Length == DatabaseAssets.AllTrucks.Count;
			case Store.PRODUCT_ID.UNLOCK_EVERYTHING: return allLevels && DatabaseAssets.AllTrucks.All(t => Database.HasFullPower(t.OID));
			case Store.PRODUCT_ID.MULTIPLIER_2: return Database.MultiplierCash() % 2 == 0;
			case Store.PRODUCT_ID.MULTIPLIER_3: return Database.MultiplierCash() % 3 == 0;
			case Store.PRODUCT_ID.REMOVE_ADS: return Database.GetIAPAvailable((int)id);
		}
		// A TRUCK_ product unlocks its truck; an UPGRADE_ product its truck with every upgrade.
		Database.TruckIdent((int)id, out truck);
		return Owned().Any(t => t.OID == truck.OID) && (id.ToString().StartsWith("TRUCK_") || Database.HasFullPower(truck.OID));
	}

	[Fact]
	public void EveryPaidProductGrantsExactlyItsOwnAndIsRestored()
	{
		var cashPacks = new Dictionary<Store.PRODUCT_ID, int> { { Store.PRODUCT_ID.CASH_1, 500000 }, { Store.PRODUCT_ID.CASH_2, 2000000 }, { Store.PRODUCT_ID.CASH_3, 10000000 } };
		Store.PRODUCT_ID[] last = { Store.PRODUCT_ID.UNLOCK_LEVELS, Store.PRODUCT_ID.UNLOCK_TRUCKS, Store.PRODUCT_ID.UNLOCK_EVERYTHING };
		try
		{
			GameHarness.Boot();
			GenericStoreProduct product;
			Assert.True(Store.GetProductInfo(Store.PRODUCT_ID.REMOVE_ADS, out product));
			// The UPGRADE_ products share one path (25 unlock rows each): the first and the last stand for the rest.
			IEnumerable<Store.PRODUCT_ID> ids = Enum.GetValues(typeof(Store.PRODUCT_ID)).Cast<Store.PRODUCT_ID>()
				.Where(id => !id.ToString().StartsWith("UPGRADE_") || id == Store.PRODUCT_ID.UPGRADE_1 || id == Store.PRODUCT_ID.UPGRADE_61);
			foreach (Store.PRODUCT_ID id in ids.Except(last).Concat(last))
			{
				if (id == Store.PRODUCT_ID.UNLOCK_TRUCKS)
				{
					// A new profile on the same billing account gets the owned products back as the store starts
					// (ConsumeAll consumes only in debug builds), and again on a restore; the cash packs were consumed.
					Store.ConsumeAll();
					GameHarness.Boot();
					Assert.True(Granted(Store.PRODUCT_ID.REMOVE_ADS) && Granted(Store.PRODUCT_ID.UPGRADE_61) && Granted(Store.PRODUCT_ID.TRUCK_59));
					Assert.Equal(150000, Database.Profile.cash);
					Database.SetIAPAvailable((int)Store.PRODUCT_ID.REMOVE_ADS, false);
					Store.RestorePurchases();
					GameHarness.Frames(2);
					Assert.True(Granted(Store.PRODUCT_ID.REMOVE_ADS));
					// Every truck is owned by now: unlock-all and everything are bought on another new profile.
					ConsumeOwned();
					GameHarness.Boot();
				}
				int cash = Database.Profile.cash, trucks = Owned().Length;
				bool cashPack = cashPacks.ContainsKey(id);
				Assert.True(cashPack || !Granted(id), id + " granted before it was bought");
				Assert.Equal(Store.StoreResultEnum.Success, Buy(id, true));
				Assert.True(cashPack || Granted(id), id + " not granted");
				Assert.Equal(cash + (cashPack ? cashPacks[id] : 0), Database.Profile.cash);
				if (!last.Contains(id))
					Assert.Equal(trucks + (id.ToString().StartsWith("TRUCK_") || id.ToString().StartsWith("UPGRADE_") ? 1 : 0), Owned().Length);
			}
			// Everything alone gives both reward multipliers.
			Assert.Equal(7500, Database.MultiplyCash(1250));
		}
		finally
		{
			ConsumeOwned();
		}
	}

	[Fact]
	public void UnpaidPurchaseIsRefusedAndFailuresAreReported()
	{
		GameHarness.Boot();
		int cash = Database.Profile.cash;
		Assert.Equal(Store.StoreResultEnum.Cancelled, Buy(Store.PRODUCT_ID.CASH_3, false));
		Assert.Equal(cash, Database.Profile.cash);
		// The main menu's remove-ads offer asks the store; unpaid, nothing is granted and the offer stays.
		GameHarness.Until(() => MainMenu.Instance.removeAds.Visibility, 3);
		GameHarness.Tap("removeAdsButton");
		Assert.False(Database.GetIAPAvailable((int)Store.PRODUCT_ID.REMOVE_ADS));
		Assert.True(MainMenu.Instance.removeAds.Visibility);
		Assert.False(UIConfirm.Instance.Visibility);

		// A billing error other than a cancel is reported to the caller and the player.
		Store.StoreResultEnum? result = null;
		Store.PurchaseProduct(Store.PRODUCT_ID.REMOVE_ADS, (r, t) => result = r);
		GoogleIABManager.purchaseFailedEvent("Item unavailable", 4);
		Assert.Equal(Store.StoreResultEnum.Failed, result);
		Assert.True(UIConfirm.Instance.Visibility);
		Assert.Equal("Purchase Failed", UIConfirm.Instance.titleText.Text);
		Assert.False(Database.GetIAPAvailable((int)Store.PRODUCT_ID.REMOVE_ADS));

		// "Already owned" counts as bought.
		GoogleIABManager.purchaseFailedEvent("Item already owned", 7);
		Assert.Equal(Store.StoreResultEnum.Success, result);
		Assert.True(Database.GetIAPAvailable((int)Store.PRODUCT_ID.REMOVE_ADS));

		// Without a connection the store is not asked.
		Application.internetReachability = NetworkReachability.NotReachable;
		UIConfirm.Instance.Close();
		Store.StoreResultEnum? offline = Buy(Store.PRODUCT_ID.CASH_1, false);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.Null(offline);
		Assert.Equal("Purchased Failed", UIConfirm.Instance.titleText.Text);
	}

	[Fact]
	public void AdvertsPreloadShowHideAndCallListeners()
	{
		GameHarness.Boot();
		int shown = 0, hidden = 0, count = Adverts.InterstitialCount;
		Action onShow = () => shown++, onHide = () => hidden++;
		Adverts.OnShowInterstitial += onShow;
		Adverts.OnHideInterstitial += onHide;
		try
		{
			Assert.True(Adverts.InterstitialReady);
			float since = Adverts.TimeSinceInterstitial;
			GameHarness.Seconds(2);
			Assert.True(Adverts.TimeSinceInterstitial >= since + 1.99f);
			Assert.True(Adverts.ShowInterstitial(AdvertPlatform.InterstitialType.Standard));
			Assert.Equal(1, shown);
			Assert.Equal(count + 1, Adverts.InterstitialCount);
			Assert.True(Adverts.TimeSinceInterstitial < 0.1f);
			Assert.False(Adverts.InterstitialReady);
			// With no ad loaded nothing is shown, and that is reported.
			Assert.False(Adverts.ShowInterstitial(AdvertPlatform.InterstitialType.Standard));
			Assert.Equal(1, shown);

			Adverts.PreloadInterstitial();
			Assert.True(Adverts.InterstitialReady);
			Adverts.HideInterstitial();
			Assert.Equal(1, hidden);
			Assert.False(Adverts.InterstitialReady);
			Adverts.PreloadInterstitial();
			Assert.True(Adverts.InterstitialReady);

			Adverts.OnShowInterstitial -= onShow;
			Adverts.Enabled = false;
			Assert.False(Adverts.ShowInterstitial(AdvertPlatform.InterstitialType.Standard));
			Assert.Equal(count + 2, Adverts.InterstitialCount);
		}
		finally
		{
			Adverts.OnShowInterstitial -= onShow;
			Adverts.OnHideInterstitial -= onHide;
			Adverts.Enabled = true;
		}
	}
}
