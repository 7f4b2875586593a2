/*
 * Drives the game's main menu end to end, each test on a new data folder booted by GameHarness, by
 * tapping controls by name, pressing keys, raising swipes and stepping frames, then checking the
 * menu's labels against what the database holds. The helpers read trucks, unlocks and purchases
 * straight from the database, so each assertion compares the screen with stored state rather than
 * with the menu's own fields. Store purchases only succeed after PayNextPurchaseForTest marks the
 * next one paid, and the purchase test consumes every product at the end so that a later boot
 * restores none of them.
 */
using System;
using System.IO;
using System.Linq;
using GameEntities;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu jobs from the start: boot, mode switch, truck browsing and buying, in-app purchases,
/// level browsing, single events and exit, driven by taps, keys, swipes and frames.
/// </summary>
public class MenuJobTests
{
	/// <summary>
	/// Read anew on every use, because switching modes drops the menu and MainMenu.Instance becomes
	/// null until a new main menu opens.
	/// </summary>
	static MainMenu Menu { get { return MainMenu.Instance; } }

	static TruckInfo[] Trucks()
	{
		TruckInfo[] trucks;
		// The order the menu pages through: index 0 is the truck shown after boot, and paging back
		// from index 0 reaches the last entry.
		Database.TrucksMobile(out trucks);
		return trucks;
	}

	static bool Unlocked(int truckOid)
	{
		TruckInfo[] unlocked;
		Database.FindUnlockedTrucks(out unlocked);
		// False for an OID that is not in the list, including one that does not exist at all.
		return unlocked.Any(t => t.OID == truckOid);
	}

	/// <summary>The purchases the profile holds, by Store.PRODUCT_ID index.</summary>
	static int[] Bought()
	{
		// Sorted so that the expected arrays don't depend on the order in which the database
		// returns the records.
		return Database.SIAQODB.Query<IAPInfo>().Select(i => i.productIdentifier).OrderBy(i => i).ToArray();
	}

	static void UntilOpen<T>()
	{
		// Waits up to 20 game seconds for a mode of type T with no switch still pending.
		GameHarness.Until(() => GameHarness.Machine.Mode is T && GameHarness.Machine.NextGameMode == null, 20);
	}

	/// <summary>Buys the first truck of a new profile through the buy panel and its dialog.</summary>
	static void BuyShownTruck()
	{
		// The buy button opens a confirm dialog titled with the truck's name; the purchase only
		// happens on confirm_yes.
		GameHarness.Tap("buyButton");
		GameHarness.Tap("confirm_yes");
		// Lets the menu swap the buy panel for the main panel. The other tests show the first
		// truck costs 25,000, which leaves 125,000 of the 150,000 the new profile starts with.
		GameHarness.Frames(10);
	}

	/// <summary>A boot on a new data folder.</summary>
	static void Start()
	{
		GameHarness.Boot();
	}

	static string ConfirmTitle { get { return UIConfirm.Instance.titleText.Text; } }

	[Fact]
	public void Boot_MakesNewProfileAndOpensTheMainMenu()
	{
		Start();
		Assert.IsType<GameModeMainMenu>(GameHarness.Machine.Mode);
		Assert.True(Menu.Visibility);
		Assert.Equal(150000, Database.Profile.cash);
		Assert.True(Store.IsProductListReceived);
		Assert.Equal(263.12f, PlayerPrefs.GetFloat("PERFORMANCE_CHECKED"));
		Assert.True(Vibration.vibration);
		foreach (string shared in new[] { "ui_confirm", "ui_confirm_info", "ui_cash", "ui_pause" })
			Assert.False(GameObject.Find(shared).GetComponent<Menu>().Visibility, shared);
	}

	[Fact]
	public void SwitchMode_LoadsOverThreeFramesClosesAndSavesThenOpens()
	{
		Start();
		BuyShownTruck();
		GameModeMainMenu menu = (GameModeMainMenu)GameHarness.Machine.Mode;
		// Takes one more unit of cash from the in-memory profile, so the saved value (150,000 −
		// 25,000 − 1 = 124,999) proves that closing the menu saves the profile.
		Database.Profile.AddCash(-1);
		// Made in the main menu's object group, so its destruction shows that the group goes with
		// the mode.
		GameObject logo = Generator.Objects.CreateImmediate("logo", "GameModeMainMenu", "UI_ALL/ui_logo_norrinix", null, Vector3.zero, Quaternion.identity);
		GameModeGarage garage = new GameModeGarage();

		// Assigning Mode only starts the switch: the loading flag and the loading text appear at
		// once, while the old mode stays current for three more frames.
		GameHarness.Machine.Mode = garage;
		Assert.True(GameModeMachine.Loading);
		Assert.True(UIConfirmInfo.Instance.Visibility);
		Assert.Equal("LOADING...", UIConfirmInfo.Instance.bodyText.Text);

		GameHarness.Frames(3);
		Assert.Same(menu, GameHarness.Machine.Mode);
		Assert.NotNull(MainMenu.Instance);

		// The fourth frame closes the old mode; nothing is current until the fifth frame opens the
		// garage.
		GameHarness.Frames(1);
		Assert.Null(GameHarness.Machine.Mode);
		Assert.Null(MainMenu.Instance);
		// The menu's objects go with it, though it clears another type of object first.
		Assert.True(logo == null);
		Assert.Equal(150000 - 25000 - 1, Database.SIAQODB.Query<Profile>().First().cash);

		GameHarness.Frames(1);
		Assert.Same(garage, GameHarness.Machine.Mode);
		Assert.Null(GameHarness.Machine.NextGameMode);
		Assert.False(GameModeMachine.Loading);
		Assert.Null(GameObject.Find("ui_loading"));
		// The garage reports itself loaded with a skip of one frame: the info closes a frame later.
		Assert.True(UIConfirmInfo.Instance.Visibility);
		GameHarness.Frames(1);
		Assert.False(UIConfirmInfo.Instance.Visibility);
	}

	[Fact]
	public void SwitchMode_GarageShowsAnInterstitialUnlessAdsAreRemoved()
	{
		// The advert spacing is the server's value; a negative one lets the first switch show it,
		// whatever an earlier boot of this process showed.
		string vars = Path.GetTempFileName();
		// A negative advert spacing means that no gap since the last interstitial is too short.
		File.WriteAllText(vars, "advert_delay=-1000000\n");
		// Passed as a file URI so the game reads its server variables from this temporary file.
		Environment.SetEnvironmentVariable("GAME_VARS_URL", new Uri(vars).AbsoluteUri);
		try
		{
			Start();
			BuyShownTruck();
			// The variables arrive after boot; the tap must wait until the negative delay has been
			// taken up.
			GameHarness.Until(() => GameVars.AdvertDelay < 0, 5);
			int shown = Adverts.InterstitialCount;
			GameHarness.Tap("main_garage");
			UntilOpen<GameModeGarage>();
			Assert.Equal(shown + 1, Adverts.InterstitialCount);

			GameHarness.Enter(new GameModeMainMenu(Database.Profile.truck));
			// Once ads are removed, the same switch leaves the interstitial count unchanged.
			Database.SetIAPAvailable((int)Store.PRODUCT_ID.REMOVE_ADS);
			GameHarness.Tap("main_garage");
			UntilOpen<GameModeGarage>();
			Assert.Equal(shown + 1, Adverts.InterstitialCount);
		}
		finally
		{
			// Cleared so that later boots in this process read their variables as usual again.
			Environment.SetEnvironmentVariable("GAME_VARS_URL", null);
			File.Delete(vars);
		}
	}

	[Fact]
	public void BrowseTrucks_ByButtonsArrowKeysAndSwipes()
	{
		Start();
		TruckInfo[] trucks = Trucks();
		Assert.Equal(trucks[0].displayName, Menu.truck_name.Text);
		Assert.True(Menu.buy.Visibility);
		Assert.False(Menu.main.Visibility);
		Assert.Equal(trucks[0].cost.ToString("c0"), Menu.buy.price.Text);

		GameHarness.Tap("btnNext");
		Assert.Equal(trucks[1].displayName, Menu.truck_name.Text);
		Assert.Equal(trucks[1].horsepower, Menu.power.Number);
		GameHarness.Key(KeyCode.RightArrow);
		Assert.Equal(trucks[2].displayName, Menu.truck_name.Text);
		GameHarness.Key(KeyCode.LeftArrow);
		Assert.Equal(trucks[1].displayName, Menu.truck_name.Text);
		// A leftward swipe at speed 1000 pages forward, here from index 1 to index 2.
		IT_Gesture.RaiseSwipe(new SwipeInfo { direction = new Vector2(-1, 0), speed = 1000 });
		Assert.Equal(trucks[2].displayName, Menu.truck_name.Text);
		// A second swipe within a second, or a slow one, is not taken.
		IT_Gesture.RaiseSwipe(new SwipeInfo { direction = new Vector2(1, 0), speed = 1000 });
		// Passing one second ends the gap after the ignored swipe; the slow swipe at 400 is still
		// refused, and only the fast one after it pages back to index 1.
		GameHarness.Seconds(1.1f);
		IT_Gesture.RaiseSwipe(new SwipeInfo { direction = new Vector2(1, 0), speed = 400 });
		Assert.Equal(trucks[2].displayName, Menu.truck_name.Text);
		IT_Gesture.RaiseSwipe(new SwipeInfo { direction = new Vector2(1, 0), speed = 1000 });
		Assert.Equal(trucks[1].displayName, Menu.truck_name.Text);

		// From index 1 two taps go to 0 and then wrap round to the last truck.
		GameHarness.Tap("btnPrev");
		GameHarness.Tap("btnPrev");
		TruckInfo last = trucks[trucks.Length - 1];
		Assert.Equal(last.displayName, Menu.truck_name.Text);
		// The last truck shows its in-app price text in place of a cash cost.
		Assert.Equal(last.inappPrice, Menu.buy.price.Text);
		// Given time, the shown truck becomes the profile's truck and is spawned as the player's
		// truck.
		GameHarness.Frames(60);
		Assert.Equal(last.OID, Database.Profile.truck);
		Assert.Equal(last.OID, Generator.Trucks.PlayerTruck.TruckInfo.OID);
	}

	[Fact]
	public void BuyTruck_TakesCashAndUnlocks_RefusedWithTooLittleCash()
	{
		Start();
		TruckInfo first = Trucks()[0];
		GameHarness.Tap("buyButton");
		Assert.Equal(first.displayName, ConfirmTitle);
		GameHarness.Tap("confirm_yes");
		Assert.Equal(150000 - first.cost, Database.Profile.cash);
		Assert.True(Unlocked(first.OID));
		Assert.True(Menu.main.Visibility);
		Assert.False(Menu.buy.Visibility);

		// 125,000 left: the truck at that price may be bought, the next one may not.
		TruckInfo[] trucks = Trucks();
		// Four taps from index 0 land on trucks[4], whose cost equals the 125,000 left, the
		// boundary case that may still be bought.
		for (int i = 0; i < 4; i++)
			GameHarness.Tap("btnNext");
		Assert.Equal(Database.Profile.cash, trucks[4].cost);
		GameHarness.Tap("buyButton");
		Assert.Equal(trucks[4].displayName, ConfirmTitle);
		GameHarness.Tap("confirm_no");
		GameHarness.Tap("btnNext");
		// One truck further, the price is above the cash, so the not-enough-cash label shows.
		Assert.False(Menu.buy.notEnoughCash.IsHidden());
		GameHarness.Tap("buyButton");
		Assert.Equal("Not enough cash", ConfirmTitle);
		// On the refusal dialog, yes only closes it: cash and unlocks stay as they were.
		GameHarness.Tap("confirm_yes");
		Assert.Equal(150000 - first.cost, Database.Profile.cash);
		Assert.False(Unlocked(trucks[5].OID));
		Assert.False(Database.GetIAPAvailable((int)Store.PRODUCT_ID.UNLOCK_TRUCKS));
	}

	[Fact]
	public void InAppPurchases_TruckTrucksLevelsEverythingAndTheGrimOffer()
	{
		try
		{
			Start();
			// A later main menu offers GRIM, once, to a player who owns neither all trucks nor everything.
			GameHarness.Enter(new GameModeMainMenu(Database.Profile.truck));
			Assert.StartsWith("Get GRIM for ", ConfirmTitle);
			GameHarness.Tap("confirm_no");
			// Declining records the offer as shown, so it does not come back.
			Assert.Equal(1, PlayerPrefs.GetInt("GRIM_DEAL"));
			Assert.Empty(Bought());

			// An in-app truck: the one before the last (the last is GRIM).
			GameHarness.Tap("btnPrev");
			GameHarness.Tap("btnPrev");
			GameHarness.Frames(30);
			TruckInfo inApp = Generator.Trucks.PlayerTruck.TruckInfo;
			Assert.True(inApp.isInApp);
			GameHarness.Tap("buyButton");
			// Without a paid purchase the first tap unlocks nothing and records no purchase.
			Assert.False(Unlocked(inApp.OID));
			Prime31.GoogleIAB.PayNextPurchaseForTest();
			GameHarness.Tap("buyButton");
			// The purchase is stored under the truck's purchaseKey, and exactly one truck unlock
			// is written.
			Assert.Equal(new[] { inApp.purchaseKey }, Bought());
			Assert.Equal(new[] { inApp.OID }, Database.SIAQODB.Query<TruckUnlocked>().Select(t => t.truck));
			Assert.True(Menu.main.Visibility);

			// GRIM's button shows GRIM; unlock all trucks from its buy panel.
			GameHarness.Tap("btnGrim");
			Assert.Equal("GRIM", Menu.truck_name.Text);
			Prime31.GoogleIAB.PayNextPurchaseForTest();
			GameHarness.Tap("unlockAllButton");
			Assert.Equal(new[] { inApp.purchaseKey, (int)Store.PRODUCT_ID.UNLOCK_TRUCKS }, Bought());
			Assert.All(Trucks(), t => Assert.True(Unlocked(t.OID)));
			Assert.True(Menu.main.Visibility);

			// Unlock all levels from a locked level.
			GameHarness.Tap("main_single_event");
			GameHarness.Frames(10);
			// Level 1 is open on a new profile; the next level is locked, so the unlock prompt
			// shows.
			GameHarness.Tap("btnNext");
			Assert.True(Menu.unlocklevels.gameObject.activeSelf);
			GameHarness.Tap("unlocklevels");
			Assert.Equal("Level Locked", ConfirmTitle);
			Prime31.GoogleIAB.PayNextPurchaseForTest();
			GameHarness.Tap("confirm_yes");
			// The levels purchase adds two records, and afterwards every level in the assets is
			// unlocked.
			Assert.Equal(new[] { inApp.purchaseKey, 50, 51 }, Bought());
			LevelInfo[] levels;
			Database.FindUnlockedLevels(out levels);
			Assert.Equal(DatabaseAssets.AllLevels.Count, levels.Length);
			Assert.False(Menu.unlocklevels.gameObject.activeSelf);
			Assert.True(Menu.btnEventDrag.gameObject.activeSelf);

			// The garage's unlock everything asks the store.
			GameHarness.Tap("event_back");
			GameHarness.Tap("main_garage");
			UntilOpen<GameModeGarage>();
			GameHarness.Tap("garage_unlock");
			// The first buy is not paid, so unlock everything stays unavailable.
			GameHarness.Tap("offer_buy");
			Assert.False(Database.GetIAPAvailable((int)Store.PRODUCT_ID.UNLOCK_EVERYTHING));
			GameHarness.Tap("garage_unlock");
			Prime31.GoogleIAB.PayNextPurchaseForTest();
			GameHarness.Tap("offer_buy");
			Assert.Equal(new[] { inApp.purchaseKey, 50, 51, 52 }, Bought());

			// With trucks and everything bought, a later main menu offers GRIM no more.
			GameHarness.Tap("confirm_ok");
			// Clearing the shown flag leaves only the bought products to keep the offer away on
			// the next open.
			PlayerPrefs.SetInt("GRIM_DEAL", 0);
			GameHarness.Enter(new GameModeMainMenu(Database.Profile.truck));
			Assert.False(UIConfirm.Instance.Visibility);
		}
		finally
		{
			// Runs even when an assertion fails, so the paid purchases never outlive the test.
			ConsumeAll();
		}
	}

	/// <summary>Takes back the test-paid purchases, so that no later boot restores them.</summary>
	static void ConsumeAll()
	{
		foreach (string sku in Store.productIdentifiers)
			Prime31.GoogleIAB.consumeProduct(sku);
	}

	[Fact]
	public void BrowseLevels_ShowsNamePrizeBestsAndTheLockedPrompt()
	{
		Start();
		BuyShownTruck();
		// Stored before the view opens, so level 1 shows these values as its best points and time.
		Database.StoreObject(new FreestyleResult { level = 1, points = 12345 });
		Database.StoreObject(new DragResult { level = 1, splitTotal = 11.234f });
		GameHarness.Tap("main_single_event");
		Assert.True(Menu.single.Visibility);
		Assert.False(Menu.main.Visibility);
		Assert.Equal("Level 1", Menu.level_name.Text);
		Assert.Equal(DatabaseAssets.AllLevels[0].positionEarnings[0].ToString("c0"), Menu.stat_1st.Text);
		Assert.Equal("12,345", Menu.stat_points.Text);
		Assert.Equal(TimeHelperS.SSmmmDot(11.234f), Menu.stat_time.Text);
		Assert.True(Menu.btnEventDrag.gameObject.activeSelf);
		Assert.False(Menu.unlocklevels.gameObject.activeSelf);

		GameHarness.Frames(10);
		GameHarness.Tap("btnNext");
		Assert.Equal("Level 2", Menu.level_name.Text);
		Assert.Equal("0", Menu.stat_points.Text);
		Assert.Equal("Not set", Menu.stat_time.Text);
		Assert.False(Menu.btnEventDrag.gameObject.activeSelf);
		Assert.True(Menu.unlocklevels.gameObject.activeSelf);
		// Paging to a locked level still makes it the profile's level.
		Assert.Equal(2, Database.Profile.level);
		GameHarness.Tap("unlocklevels");
		Assert.Equal("Level Locked", ConfirmTitle);
		GameHarness.Tap("confirm_no");

		GameHarness.Frames(10);
		GameHarness.Key(KeyCode.LeftArrow);
		Assert.Equal("Level 1", Menu.level_name.Text);

		// Back on the truck view the arrows page trucks again, not levels.
		GameHarness.Tap("event_back");
		Assert.True(Menu.main.Visibility);
		GameHarness.Frames(10);
		GameHarness.Tap("btnNext");
		Assert.Equal(Trucks()[1].displayName, Menu.truck_name.Text);
		Assert.Equal("Level 1", Menu.level_name.Text);
	}

	[Fact]
	public void SingleEvent_OpensDragFreestyleAndPracticeOnTheChosenLevelAndTruck()
	{
		Start();
		BuyShownTruck();
		// The menu is opened anew so that its level view reads the newly unlocked level 2.
		Database.SetUnlockedLevel(2);
		GameHarness.Enter(new GameModeMainMenu(Database.Profile.truck));
		GameHarness.Tap("main_single_event");
		GameHarness.Frames(10);
		GameHarness.Tap("btnNext");
		foreach (string button in new[] { "event_drag", "event_freestyle", "event_practice" })
		{
			Assert.Equal("Level 2", Menu.level_name.Text);
			GameHarness.Tap(button);
			GameHarness.Until(() => GameHarness.Machine.NextGameMode == null && !(GameHarness.Machine.Mode is GameModeMainMenu), 30);
			// "event_drag".Substring(6) is "drag", and "GameModeDrag".Substring(8) lowercased is
			// "drag", so each button must open its own mode.
			Assert.Equal(button.Substring(6), GameHarness.Machine.Mode.GetType().Name.Substring(8).ToLowerInvariant());
			Assert.Equal(2, LevelInfo.CurrentOID);
			GameHarness.Until(() => Generator.Trucks.PlayerTruck != null, 30);
			// The event spawns the profile's truck, here OID 1.
			Assert.Equal(1, Generator.Trucks.PlayerTruck.TruckInfo.OID);
			// Back in the main menu, the single event view opens on the level last played.
			GameHarness.Enter(new GameModeMainMenu(Database.Profile.truck));
			// Tapped again so the next pass can check that the view still opens on level 2.
			GameHarness.Tap("main_single_event");
		}
	}

	[Fact]
	public void Exit_AsksThenQuits_AfterTheQuitAdvertWhenAdsAreOn()
	{
		Start();
		GameHarness.Key(KeyCode.Escape);
		// The exit dialog needs two more frames after the key before its title is set.
		GameHarness.Frames(2);
		Assert.Equal("Exit MTD?", ConfirmTitle);
		GameHarness.Tap("confirm_no");
		Assert.False(UIConfirm.Instance.Visibility);
		Assert.False(Host.QuitRequested);

		int adverts = Adverts.InterstitialCount;
		GameHarness.Tap("btnExit");
		GameHarness.Frames(2);
		Assert.True(UIConfirm.Instance.Visibility);
		// The console is captured only while the tap runs, so the log holds just what the quit
		// step wrote.
		string log = GameHarness.Log(() => GameHarness.Tap("confirm_yes"));
		Assert.Equal(adverts + 1, Adverts.InterstitialCount);
		Assert.Contains("Interstitial ad shown: ca-app-pub-0000000000000000/1111111111", log);
		// The quit advert was loaded beforehand, with the others.
		Assert.DoesNotContain("Interstitial ad loaded", log);
		Assert.Equal("Leaving MTD", ConfirmTitle);
		Assert.False(Host.QuitRequested);
		// Quitting waits on a delay after the leaving message; 1.5 s is enough to pass it.
		GameHarness.Seconds(1.5f);
		Assert.True(Host.QuitRequested);

		Host.QuitRequested = false;
		// With ads removed, yes quits at once and shows no further interstitial.
		Database.SetIAPAvailable((int)Store.PRODUCT_ID.REMOVE_ADS);
		GameHarness.Tap("btnExit");
		GameHarness.Frames(2);
		GameHarness.Tap("confirm_yes");
		Assert.True(Host.QuitRequested);
		Assert.Equal(adverts + 1, Adverts.InterstitialCount);
	}
}
