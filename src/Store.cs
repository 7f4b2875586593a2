/*
 * Wraps platform in-app purchasing behind one abstract base class. InitaliseStore picks a platform
 * subclass, keeps it in the static Instance and asks it to fetch the product list. The arrival of
 * that list (ProductListReceived) sets the flag that gates every purchase. PurchaseProduct finds a
 * product by using its PRODUCT_ID as an index into productIdentifiers, stores the caller's
 * callback in shared static state and hands off to the subclass, which reports back through
 * PurchaseSucceeded or PurchaseFailed. ProcessTransaction turns a product identifier into rewards
 * by writing unlocks, flags and cash to Database. Results drained by Update reach that same path
 * without a callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEntities;

public abstract class Store
{
	
	/// <summary>
	/// The numeric values run without gaps from 0 to 70 (TRUCK_50 is 49, UNLOCK_TRUCKS 51, CASH_3
	/// 58, UPGRADE_51 59, TRUCK_59 70), whatever the names suggest. Code casts them straight to
	/// indexes into productIdentifiers and passes them to Database as the purchase source, so
	/// inserting or reordering a member shifts every later index.
	/// </summary>
	public enum PRODUCT_ID { UPGRADE_1=0, UPGRADE_2=1, UPGRADE_3=2, UPGRADE_4=3, UPGRADE_5=4, UPGRADE_6=5,
							UPGRADE_7=6, UPGRADE_8=7, UPGRADE_9=8, UPGRADE_10=9, UPGRADE_11=10, UPGRADE_12=11,
							UPGRADE_13=12, UPGRADE_14=13, UPGRADE_15=14, UPGRADE_16=15, UPGRADE_17=16,
							UPGRADE_18=17, UPGRADE_19=18, UPGRADE_20=19, UPGRADE_21=20, UPGRADE_22=21, 
							UPGRADE_23=22, UPGRADE_24=23, UPGRADE_25=24, UPGRADE_26=25, UPGRADE_27=26,
							UPGRADE_28=27, UPGRADE_29=28,  UPGRADE_35 = 29, UPGRADE_36 = 30, UPGRADE_37 = 31,
							UPGRADE_38 = 32, UPGRADE_39 = 33, UPGRADE_40 = 34, UPGRADE_41 = 35, UPGRADE_42 = 36,
							UPGRADE_43 = 37, UPGRADE_44 = 38, UPGRADE_45 = 39, UPGRADE_46 = 40, UPGRADE_47 = 41,
							UPGRADE_48 = 42, TRUCK_26 = 43, TRUCK_27 = 44, TRUCK_28 = 45, TRUCK_29 = 46, 
							TRUCK_30 = 47, TRUCK_49 = 48, TRUCK_50, UNLOCK_LEVELS = 50, UNLOCK_TRUCKS, 
							UNLOCK_EVERYTHING, MULTIPLIER_2, MULTIPLIER_3, REMOVE_ADS, CASH_1, CASH_2, CASH_3,
							UPGRADE_51, UPGRADE_52, UPGRADE_53, UPGRADE_54, UPGRADE_55, UPGRADE_56, UPGRADE_57, UPGRADE_58,
							UPGRADE_59, UPGRADE_60, UPGRADE_61, TRUCK_59 };
	
	/// <summary>
	/// Display names keyed by store identifier, rebuilt by GenerateDefaultProducts; all prices are
	/// empty.
	/// </summary>
	protected static Dictionary<string, GenericStoreProduct> defaultProducts = new Dictionary<string, GenericStoreProduct>();
	/// <summary>
	/// Set once by InitaliseStore and never replaced by it; the static helpers below dereference it
	/// directly.
	/// </summary>
	public static Store Instance;
	
	/// <summary>
	/// Seconds ProductListFailed waits before asking the server for the product list again.
	/// </summary>
	public static float productListRetry = 2;
	/// <summary>
	/// Store identifiers indexed by PRODUCT_ID value; GenerateDefaultProducts reads up to index 70,
	/// so it needs at least 71 entries.
	/// </summary>
	public static string[] productIdentifiers;
	/// <summary>
	/// Only one callback is held at a time: a second PurchaseProduct call replaces it, and nothing
	/// here clears it, so it keeps receiving results until replaced.
	/// </summary>
	protected static StoreResultCallback purchaseCallback;

	/// <summary>
	/// Verified is an alias of Success, so the two compare equal and a switch cannot have separate
	/// cases for both.
	/// </summary>
	public enum StoreResultEnum { Success, Failed, Cancelled, Verified = Success }
	public delegate void StoreResultCallback(StoreResultEnum evt, GenericStoreTransaction transaction);
	/// <summary>
	/// Pending purchase results; Update locks the queue, drains it and feeds each ProductId to
	/// Process.
	/// </summary>
	public static Queue<GoogleMobileAds.Api.IInAppPurchaseResult> ToProcess = new Queue<GoogleMobileAds.Api.IInAppPurchaseResult>();

	public enum StoreType { IOS, ANDROID, WINDOWS8PHONE, UNITYEDITOR, BLACKBERRY }
	
	protected static bool productListReceived = false;
	protected static List<GenericStoreProduct> products = null;
	private static event System.Action onProductListReceived;
	/// <summary>
	/// Subscribers that add a handler after the list already arrived are called at once, and they
	/// stay subscribed, so a later ProductListReceived (for example after a retry) calls them
	/// again.
	/// </summary>
	public static event System.Action OnProductListReceived
	{
		add
		{
			onProductListReceived += value;

			// in case it already did throw
			if (IsProductListReceived)
				value();
		}
		remove
		{
			onProductListReceived -= value;
		}
	}

	/// <summary>
	/// Builds the platform store only on the first call. The product list fetch runs on every call,
	/// so calling again re-requests the list from the existing Instance.
	/// </summary>
	public static Store InitaliseStore (StoreType type)
	{
		if (Instance == null)
		{
			switch (type)
			{
				case StoreType.IOS:
					Instance = new StoreIOS ();
					Instance.Initialise();
					break;
				case StoreType.ANDROID:
					Instance = new StoreAndroid ();
					Instance.Initialise();
					break;
				case StoreType.WINDOWS8PHONE:
					Instance.Initialise();
					break;
				case StoreType.UNITYEDITOR:
					Instance = new StoreUnityEditor ();
					Instance.Initialise();
					break;
				// Any other type, including BLACKBERRY, falls back to the editor store.
				default:
					Instance = new StoreUnityEditor ();
					Instance.Initialise();
					break;
			}
		}
		Instance.GetProductListFromServer();
		return Instance;
	}
	
	public abstract void Initialise ();
	protected abstract void SetShopCallbacks ();
	protected abstract void SetProductIdentifiers ();
	
	public static bool IsProductListReceived { get { return productListReceived; } }
	/// <summary>
	/// Same flag as IsProductListReceived: payments are allowed exactly while a product list is
	/// held.
	/// </summary>
	public static bool AllowPayments { get { return productListReceived; } }

	// STORE OPERATIONS ----------------------------------------------------------------
	protected abstract void PurchaseProductThroughSpecificStore(GenericStoreProduct product);
	
	/// <summary>
	/// No-op in the base class; cash products call it before the cash is credited, so platform
	/// stores that must consume purchases override it.
	/// </summary>
	public virtual void Consume (GenericStoreTransaction transaction)
	{
	}
	
	/// <summary>
	/// Returns false with a null result while no product list is held; otherwise the product comes
	/// from GetProduct, which throws rather than returning false when the identifier is not in the
	/// list.
	/// </summary>
	public static bool GetProductInfo(PRODUCT_ID ProductID, out GenericStoreProduct result)
	{
		if (AllowPayments)
		{
			// Instance is NEVER null if AllowPayments is true
			GenericStoreProduct prod;
			Instance.GetProduct(ProductID, out prod);
			if (prod == null)
			{
				prod = new GenericStoreProduct();
				result = prod;
				return false;
			}
			result = prod;
			return true;
		}
		else
		{
			result = null;
			return false;
		}
	}
	
	// STORE OPERATIONS ----------------------------------------------------------------
	public static void PurchaseProduct (PRODUCT_ID ProductID, StoreResultCallback resultCallback, bool debug = false)
	{
		// With no network, a dialog is shown after a one-second delay under the "Store" owner, and
		// the callback is never invoked.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Delayed.Skip(delegate
			{
				Generator.UI.Confirm(null, "Purchased Failed", "Unable to connect to the internet, please check your data connection and try again.", "OK");
			}, delay: 1, owner: "Store");
		}
		else if (AllowPayments)
		{
			// Instance is NEVER null if AllowPayments is true
			if (Instance != null)
			{
				GenericStoreProduct product = null;
				// The callback is stored before the platform call so that PurchaseSucceeded or
				// PurchaseFailed, which may run later, can find it.
				if (Instance.GetProduct(ProductID, out product))
				{
					purchaseCallback = resultCallback;
					Instance.PurchaseProductThroughSpecificStore(product);
				}
			}
		}
		else
		{
			// Reached when the product list has not arrived or its last fetch failed; the callback
			// is never invoked here either.
			Delayed.Skip(delegate
			{
				Generator.UI.Confirm(null, "Unable to make a purchase", "There is a problem connecting to the store, please restart the app or try again later.", "OK");
			}, delay: 1, owner: "Store");
		}
	}
	
	public static void RestorePurchasesDevice()
	{
	}
	
	/// <summary>
	/// Calls through Instance with no null check, so it needs InitaliseStore to have run first.
	/// </summary>
	public static void RestorePurchases()
	{
		{
			Instance.RestorePurchasesFromAppStore();
		}
	}
	
	protected abstract void RestorePurchasesFromAppStore ();
	public abstract void RestorePurchasesFromDevice ();
	
	public static void ConsumeAll ()
	{
		// Only development builds forward to the platform; release builds do nothing.
		if (Debug.isDebugBuild)
		{
			Instance.ConsumeAllDevice ();
		}
	}
	
	protected virtual void ConsumeAllDevice()
	{
		// Not supported on all platforms
	}
	
	/// <summary>
	/// Maps the enum value to an identifier by index, then searches the received products list by
	/// exact, case-sensitive match. Throws if no product matches, and also throws before any list
	/// is received, since products is then null.
	/// </summary>
	public bool GetProduct (PRODUCT_ID productId, out GenericStoreProduct result)
	{
		int i = (int)productId;
		
		string productIdentifier = productIdentifiers [i];
		// This single identifier is rewritten before matching so that it equals the identifier the
		// store list uses.
		if (productIdentifier == "com.zalrizo.monstertruckdestruction.UPGRADE_1")
		{
			productIdentifier = "com.zalrizo.monstertruckdestruction.UPGRADE_01";
		}

		result = products.Where (p => p.productIdentifier.Equals (productIdentifier)).FirstOrDefault ();
		
		// The matched product object is modified in place, so the character removal and the
		// productEnum tag persist on the shared list entry for later lookups.
		if (result != null)
		{
			// remove the gremlin from the impossible to locate Â· character
			result.formattedPrice = result.formattedPrice.Replace ("�", string.Empty);
			result.productEnum = productId;
			return true;
		}
		else
		{
			// The message includes the whole identifier array and the received flag to show
			// whether the cause was a missing list or a missing entry.
			throw new System.Exception(string.Format("Store.GetProduct() is unable to locate store product ProductID={0}, productIdentifiers.Length={1}, productListReceived={2}",
				productId.ToString(), Debug.ToSafeString(productIdentifiers), productListReceived.ToString()));
		}
	}
	
	public abstract void GetProductListFromServer ();
	
	/// <summary>
	/// Runs each transaction in order; individual false results are ignored.
	/// </summary>
	public void ProcessTransactions (List<GenericStoreTransaction> transactions)
	{
		foreach (GenericStoreTransaction transaction in transactions)
		{
			ProcessTransaction (transaction);
		}
	}
	
	/// <summary>
	/// Clears and refills defaultProducts with a display name for each identifier. Dictionary.Add
	/// throws if two identifiers are equal, and the method also throws if productIdentifiers has
	/// fewer than 71 entries.
	/// </summary>
	protected void GenerateDefaultProducts()
	{
		defaultProducts.Clear();
		defaultProducts.Add(productIdentifiers[0], new GenericStoreProduct(productIdentifiers[0], "BIGFOOT FIRESTONE 2010", ""));
		defaultProducts.Add(productIdentifiers[1], new GenericStoreProduct(productIdentifiers[1], "RISLONE DEFENDER", ""));
		defaultProducts.Add(productIdentifiers[2], new GenericStoreProduct(productIdentifiers[2], "USA-1 2012", ""));
		defaultProducts.Add(productIdentifiers[3], new GenericStoreProduct(productIdentifiers[3], "BEARFOOT", ""));
		defaultProducts.Add(productIdentifiers[4], new GenericStoreProduct(productIdentifiers[4], "BIGFOOT #16", ""));
		defaultProducts.Add(productIdentifiers[5], new GenericStoreProduct(productIdentifiers[5], "SNAKEBITE 2004", ""));
		defaultProducts.Add(productIdentifiers[6], new GenericStoreProduct(productIdentifiers[6], "BIGFOOT SUMMIT", ""));
		defaultProducts.Add(productIdentifiers[7], new GenericStoreProduct(productIdentifiers[7], "ROCKSTAR", ""));
		defaultProducts.Add(productIdentifiers[8], new GenericStoreProduct(productIdentifiers[8], "BIGFOOT FIRESTONE 2007", ""));
		defaultProducts.Add(productIdentifiers[9], new GenericStoreProduct(productIdentifiers[9], "OUTBACK THUNDA", ""));
		defaultProducts.Add(productIdentifiers[10], new GenericStoreProduct(productIdentifiers[10], "WESTERN RENEGADE", ""));
		defaultProducts.Add(productIdentifiers[11], new GenericStoreProduct(productIdentifiers[11], "BIGFOOT ODYSSEY", ""));
		defaultProducts.Add(productIdentifiers[12], new GenericStoreProduct(productIdentifiers[12], "CAROLINA CRUSHER", ""));
		defaultProducts.Add(productIdentifiers[13], new GenericStoreProduct(productIdentifiers[13], "BIGFOOT MFWD", ""));
		defaultProducts.Add(productIdentifiers[14], new GenericStoreProduct(productIdentifiers[14], "MONSTER MAYHEM", ""));
		defaultProducts.Add(productIdentifiers[15], new GenericStoreProduct(productIdentifiers[15], "RAMPAGE", ""));
		defaultProducts.Add(productIdentifiers[16], new GenericStoreProduct(productIdentifiers[16], "BIGFOOT CFP", ""));
		defaultProducts.Add(productIdentifiers[17], new GenericStoreProduct(productIdentifiers[17], "CAPTAIN USA", ""));
		defaultProducts.Add(productIdentifiers[18], new GenericStoreProduct(productIdentifiers[18], "MONSTER PATROL", ""));
		defaultProducts.Add(productIdentifiers[19], new GenericStoreProduct(productIdentifiers[19], "BLACK WIDOW", ""));
		defaultProducts.Add(productIdentifiers[20], new GenericStoreProduct(productIdentifiers[20], "BIGFOOT #18", ""));
		defaultProducts.Add(productIdentifiers[21], new GenericStoreProduct(productIdentifiers[21], "SNAKEBITE 2009", ""));
		defaultProducts.Add(productIdentifiers[22], new GenericStoreProduct(productIdentifiers[22], "CALIFORNIA KID", ""));
		defaultProducts.Add(productIdentifiers[23], new GenericStoreProduct(productIdentifiers[23], "BOOGEY VAN", ""));
		defaultProducts.Add(productIdentifiers[24], new GenericStoreProduct(productIdentifiers[24], "WILDTHANG", ""));
		defaultProducts.Add(productIdentifiers[25], new GenericStoreProduct(productIdentifiers[25], "SPEED ENERGY", ""));
		defaultProducts.Add(productIdentifiers[26], new GenericStoreProduct(productIdentifiers[26], "VICOR", ""));
		defaultProducts.Add(productIdentifiers[27], new GenericStoreProduct(productIdentifiers[27], "BAD HABIT", ""));
		defaultProducts.Add(productIdentifiers[28], new GenericStoreProduct(productIdentifiers[28], "BIGFOOT #8", ""));
		defaultProducts.Add(productIdentifiers[29], new GenericStoreProduct(productIdentifiers[29], "BIGFOOT X TOUR", ""));
		defaultProducts.Add(productIdentifiers[30], new GenericStoreProduct(productIdentifiers[30], "RAPTORS RAMPAGE", ""));
		defaultProducts.Add(productIdentifiers[31], new GenericStoreProduct(productIdentifiers[31], "KRAZY TRAIN", ""));
		defaultProducts.Add(productIdentifiers[32], new GenericStoreProduct(productIdentifiers[32], "LUCAS OIL 2014", ""));
		defaultProducts.Add(productIdentifiers[33], new GenericStoreProduct(productIdentifiers[33], "BIGFOOT 25 YEARS", ""));
		defaultProducts.Add(productIdentifiers[34], new GenericStoreProduct(productIdentifiers[34], "WICKED", ""));
		defaultProducts.Add(productIdentifiers[35], new GenericStoreProduct(productIdentifiers[35], "TORNADO", ""));
		defaultProducts.Add(productIdentifiers[36], new GenericStoreProduct(productIdentifiers[36], "CONVICT", ""));
		defaultProducts.Add(productIdentifiers[37], new GenericStoreProduct(productIdentifiers[37], "LIL' BULLY", ""));
		defaultProducts.Add(productIdentifiers[38], new GenericStoreProduct(productIdentifiers[38], "MONSTER BEAR", ""));
		defaultProducts.Add(productIdentifiers[39], new GenericStoreProduct(productIdentifiers[39], "SIR CRUSH-A-LOT", ""));
		defaultProducts.Add(productIdentifiers[40], new GenericStoreProduct(productIdentifiers[40], "DEMOLITION DIVA", ""));
		defaultProducts.Add(productIdentifiers[41], new GenericStoreProduct(productIdentifiers[41], "AFTERSHOCK", ""));
		defaultProducts.Add(productIdentifiers[42], new GenericStoreProduct(productIdentifiers[42], "BLACK KNIGHT", ""));
		defaultProducts.Add(productIdentifiers[43], new GenericStoreProduct(productIdentifiers[43], "BIGFOOT #1", ""));
		defaultProducts.Add(productIdentifiers[44], new GenericStoreProduct(productIdentifiers[44], "USA-1 1970", ""));
		defaultProducts.Add(productIdentifiers[45], new GenericStoreProduct(productIdentifiers[45], "CAROLINA CRUSHER 1980", ""));
		defaultProducts.Add(productIdentifiers[46], new GenericStoreProduct(productIdentifiers[46], "USA-1 1980", ""));
		defaultProducts.Add(productIdentifiers[47], new GenericStoreProduct(productIdentifiers[47], "BEARFOOT 1980", ""));
		defaultProducts.Add(productIdentifiers[48], new GenericStoreProduct(productIdentifiers[48], "VIRGINIA BEAST CLASSIC", ""));
		defaultProducts.Add(productIdentifiers[49], new GenericStoreProduct(productIdentifiers[49], "VIRGINIA BEAST", ""));
		// Indexes 50 to 55 are added out of order; this does not matter, since the dictionary is
		// keyed by identifier.
		defaultProducts.Add(productIdentifiers[53], new GenericStoreProduct(productIdentifiers[53], "+2X REWARDS", ""));
		defaultProducts.Add(productIdentifiers[54], new GenericStoreProduct(productIdentifiers[54], "+3X REWARDS", ""));
		defaultProducts.Add(productIdentifiers[50], new GenericStoreProduct(productIdentifiers[50], "UNLOCK ALL LEVELS", ""));
		defaultProducts.Add(productIdentifiers[52], new GenericStoreProduct(productIdentifiers[52], "GIVE ME EVERYTHING", ""));
		defaultProducts.Add(productIdentifiers[51], new GenericStoreProduct(productIdentifiers[51], "UNLOCK ALL TRUCKS", ""));
		defaultProducts.Add(productIdentifiers[55], new GenericStoreProduct(productIdentifiers[55], "REMOVE ADS", ""));
		defaultProducts.Add(productIdentifiers[56], new GenericStoreProduct(productIdentifiers[56], "ADD 500,000", ""));
		defaultProducts.Add(productIdentifiers[57], new GenericStoreProduct(productIdentifiers[57], "ADD 2,000,000", ""));
		defaultProducts.Add(productIdentifiers[58], new GenericStoreProduct(productIdentifiers[58], "ADD 10,000,000", ""));
		defaultProducts.Add(productIdentifiers[59], new GenericStoreProduct(productIdentifiers[59], "USA-1 2015", ""));
		defaultProducts.Add(productIdentifiers[60], new GenericStoreProduct(productIdentifiers[60], "RISLONE 2015", ""));
		defaultProducts.Add(productIdentifiers[61], new GenericStoreProduct(productIdentifiers[61], "RISLONE 2014", ""));
		defaultProducts.Add(productIdentifiers[62], new GenericStoreProduct(productIdentifiers[62], "BIGFOOT 5", ""));
		defaultProducts.Add(productIdentifiers[63], new GenericStoreProduct(productIdentifiers[63], "SNAKEBITE 1996", ""));
		defaultProducts.Add(productIdentifiers[64], new GenericStoreProduct(productIdentifiers[64], "WILDFOOT", ""));
		defaultProducts.Add(productIdentifiers[65], new GenericStoreProduct(productIdentifiers[65], "BIGFOOT 15", ""));
		defaultProducts.Add(productIdentifiers[66], new GenericStoreProduct(productIdentifiers[66], "TANTRUM", ""));
		defaultProducts.Add(productIdentifiers[67], new GenericStoreProduct(productIdentifiers[67], "SKULLY", ""));
		defaultProducts.Add(productIdentifiers[68], new GenericStoreProduct(productIdentifiers[68], "CRANIAC", ""));
		defaultProducts.Add(productIdentifiers[69], new GenericStoreProduct(productIdentifiers[69], "XMAXX", ""));
		defaultProducts.Add(productIdentifiers[70], new GenericStoreProduct(productIdentifiers[70], "GRIM", ""));
	}
	
	public static void Update ()
	{
		// The queue itself is the lock object, so any code that enqueues under the same lock
		// cannot add items partway through a drain.
		lock (ToProcess)
		{
			// Note: this solution is hacky but it allows us to not allow Android-specific code:
			// on the StoreAndroid object, which would in turn complicate the building for iOS.
			while (ToProcess.Count > 0)
			{
				// Each result is reduced to its product identifier and granted without a purchase
				// callback.
				Process (ToProcess.Dequeue().ProductId);
			}
		}
	}
	
	/// <summary>
	/// Wraps a bare identifier in a new transaction with only productIdentifier set. If Instance is
	/// null the identifier is dropped, because Update has already dequeued it.
	/// </summary>
	public static void Process (string id)
	{
		if (Instance != null)
		{
			var trans = new GenericStoreTransaction();
			trans.productIdentifier = id;
			Instance.ProcessTransaction (trans);
		}
	}
	
	/// <summary>
	/// Returns true when a reward was granted; PurchaseSucceeded turns false into a failure. The
	/// bundle products are matched exactly against fixed indexes first, so they never fall into the
	/// substring branches below. The later checks are case-insensitive substring tests, so for
	/// example an identifier ending in "truck_12" goes to UnlockTruckOrUpgrade.
	/// </summary>
	public bool ProcessTransaction (GenericStoreTransaction transaction)
	{
		if (transaction.productIdentifier == productIdentifiers[52]) // UNLOCK_EVERYTHING
		{
			return UnlockEverything ();		
		}
		else if (transaction.productIdentifier == productIdentifiers[50]) // UNLOCK_LEVELS
		{
			return UnlockLevels ();		
		}
		else if (transaction.productIdentifier == productIdentifiers[51]) // UNLOCK_TRUCKS
		{
			return UnlockTrucks ();		
		}
		else if (transaction.productIdentifier == productIdentifiers[53]) // MULTIPLIER_2
		{
			return UnlockMultiplier2 ();		
		}
		else if (transaction.productIdentifier == productIdentifiers[54]) // MULTIPLIER_3
		{
			return UnlockMultiplier3 ();		
		}
		else if (transaction.productIdentifier == productIdentifiers[55]) // REMOVE ADS
		{
			return UnlockAds ();		
		}
		else if (transaction.productIdentifier.ToUpper().Contains("TRUCK_") || transaction.productIdentifier.ToUpper().Contains("UPGRADE_"))
		{
			return UnlockTruckOrUpgrade (transaction.productIdentifier);
		}
		else if (transaction.productIdentifier.ToUpper().Contains("CASH_1") || transaction.productIdentifier.ToUpper().Contains("CASH_A"))
		{
			// Consumed before crediting so the platform can sell the same cash pack again; each
			// pack adds a fixed amount and saves the profile at once.
			Consume(transaction);
			Database.Profile.AddCash(500000);
			Database.Save();
			return true;
		}
		else if (transaction.productIdentifier.ToUpper().Contains("CASH_2") || transaction.productIdentifier.ToUpper().Contains("CASH_B"))
		{
			Consume(transaction);
			Database.Profile.AddCash(2000000);
			Database.Save();
			return true;
		}
		else if (transaction.productIdentifier.ToUpper().Contains("CASH_3") || transaction.productIdentifier.ToUpper().Contains("CASH_C"))
		{
			Consume(transaction);
			Database.Profile.AddCash(10000000);
			Database.Save();
			return true;
		}
		else
		{
			// Unknown identifiers grant nothing and make a purchase report as failed.
			DebugHelper.StoreLog("Product ID Invalid: " + transaction.productIdentifier);
			return false;
		}
	}
	
	/// <summary>
	/// Exact, case-sensitive membership test that scans the whole array even after a match.
	/// </summary>
	protected bool IsProductValid (string productID)
	{
		DebugHelper.StoreLog("IsProductValid: " + productID);
		
		bool contains = false;
		
		foreach(string s in productIdentifiers)
		{
			if(productID == s)
				contains = true;
		}
		
		return contains;
	}
	
	/// <summary>
	/// Unlike ProductIdToInt, this compares lower-cased and trimmed text. For example, " Truck_1 "
	/// matches "truck_1". It returns the first match, or -1 if none matches.
	/// </summary>
	public static int GetProductIndex (string productID)
	{
		int index = 0;
		
		foreach(string s in productIdentifiers)
		{
			if(productID.ToLower().Trim() == s.ToLower().Trim())
			{
				return index;
			}
			
			index++;
		}
		
		return -1;
	}

	/// <summary>
	/// Returns false when the identifier contains neither text, although ProcessTransaction only
	/// calls it after one of them was found.
	/// </summary>
	protected bool UnlockTruckOrUpgrade (string productID)
	{
		DebugHelper.StoreLog("UnlockTruckOrUpgrade " + productID);
		if (productID.ToUpper().Contains("TRUCK_"))
		{
			return UnlockTruck (productID);
		}
		else if (productID.ToUpper().Contains("UPGRADE_"))
		{
			return UnlockUpgrade (productID);
		}
		
		return false;
	}

	public static void DebugUnlockEverything()
	{
		Instance.UnlockEverything();
	}

	/// <summary>
	/// Flags the bundle, then unlocks every truck, every upgrade on every truck (trucks times
	/// upgrades calls), and every level, all recorded with the UNLOCK_EVERYTHING value. It then
	/// grants three achievements through the native platform.
	/// </summary>
	protected bool UnlockEverything()
	{
		DebugHelper.StoreLog("UnlockEverything ");
		Database.SetIAPAvailable((int)PRODUCT_ID.UNLOCK_EVERYTHING);

		GameEntities.TruckInfo[] trucks;
		Database.Trucks(out trucks);
		
		GameEntities.UpgradeInfo[] upgrades;
		Database.Upgrades(out upgrades);
		
		GameEntities.LevelInfo[] levels;
		Database.Levels(out levels);

		foreach(GameEntities.TruckInfo truck in trucks)
		{
			Database.SetUnlockedTruckSkipHorsePower(truck.OID, (int)PRODUCT_ID.UNLOCK_EVERYTHING);
			
			foreach(GameEntities.UpgradeInfo upgrade in upgrades)
			{
				Database.SetUnlockedUpgradeSkipHorsePower(truck.OID, upgrade, (int)PRODUCT_ID.UNLOCK_EVERYTHING);
			}
		}
		
		foreach(GameEntities.LevelInfo level in levels)
		{
			Database.SetUnlockedLevelSkipAchievement(level.OID, (int)PRODUCT_ID.UNLOCK_EVERYTHING);
		}
		
		GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("OWN1000"));
		GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("LEVELS"));
		GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("OWN5"));
		
		return true;
	}
	
	/// <summary>
	/// Unlocks every level one call at a time, using the UNLOCK_LEVELS value as the source.
	/// </summary>
	protected bool UnlockLevels ()
	{
		DebugHelper.StoreLog("UnlockLevels()");
		Database.SetIAPAvailable((int)PRODUCT_ID.UNLOCK_LEVELS);
		
		GameEntities.LevelInfo[] levels;
		Database.Levels(out levels);
		
		foreach(GameEntities.LevelInfo level in levels)
		{
			Database.SetUnlockedLevel(level.OID, (int)PRODUCT_ID.UNLOCK_LEVELS);
		}
		
		return true;
	}
	
	/// <summary>
	/// Unlocks all trucks in one batched Database call with an array of their OIDs.
	/// </summary>
	protected bool UnlockTrucks ()
	{
		DebugHelper.StoreLog("UnlockTrucks()");
		Database.SetIAPAvailable((int)PRODUCT_ID.UNLOCK_TRUCKS);
		
		GameEntities.TruckInfo[] trucks;
		Database.Trucks(out trucks);
		Database.SetUnlockedTrucks(trucks.Select(t => t.OID).ToArray(), (int)PRODUCT_ID.UNLOCK_TRUCKS);
		return true;
	}

	/// <summary>
	/// Only records the purchase flag; whatever reads the flag applies the multiplier.
	/// </summary>
	protected bool UnlockMultiplier2 ()
	{
		DebugHelper.StoreLog("UnlockMultiplier2()");
		Database.SetIAPAvailable((int)PRODUCT_ID.MULTIPLIER_2);
		return true;
	}
	
	protected bool UnlockMultiplier3 ()
	{
		DebugHelper.StoreLog("UnlockMultiplier3()");
		Database.SetIAPAvailable((int)PRODUCT_ID.MULTIPLIER_3);
		return true;
	}

	/// <summary>
	/// Only records the purchase flag; whatever reads the flag suppresses ads.
	/// </summary>
	protected bool UnlockAds ()
	{
		DebugHelper.StoreLog("UnlockAds()");
		Database.SetIAPAvailable((int)PRODUCT_ID.REMOVE_ADS);
		return true;
	}

	/// <summary>
	/// The product's position in productIdentifiers doubles as the truck index passed to
	/// Database.TruckIdent; for example, the identifier at index 43 selects truck index 43. The
	/// flag uses the exact-match index, while the truck lookup uses the case-insensitive index.
	/// </summary>
	protected bool UnlockTruck (string productID)
	{
		DebugHelper.StoreLog("UnlockTruck: " + productID);
		
		PRODUCT_ID prodID = (PRODUCT_ID)ProductIdToInt(productID);
		
		Database.SetIAPAvailable((int)prodID);
		
		GameEntities.TruckInfo truck;
		int truckID;
    	int index = GetProductIndex (productID);
		Database.TruckIdent(index, out truck);
		truckID = truck.OID;
		Database.SetUnlockedTruck(truckID, (int)prodID);
		return true;
	}

	/// <summary>
	/// An upgrade purchase also unlocks its truck: the identifier's index picks the truck, as in
	/// UnlockTruck, and then every upgrade in the table is unlocked for that truck under the same
	/// product value.
	/// </summary>
	protected bool UnlockUpgrade (string productID)
	{
		DebugHelper.StoreLog("UnlockUpgrade: " + productID);
		PRODUCT_ID prodID = (PRODUCT_ID)ProductIdToInt (productID);
		Database.SetIAPAvailable((int)prodID);

    	int truckID;
		GameEntities.TruckInfo truck;
    	int index = GetProductIndex (productID);
		Database.TruckIdent(index, out truck);
		truckID = truck.OID;
		
		GameEntities.UpgradeInfo[] upgrades;
		Database.Upgrades(out upgrades);

		Database.SetUnlockedTruck(truckID, (int)prodID);

		foreach(GameEntities.UpgradeInfo upgrade in upgrades)
		{
			Database.SetUnlockedUpgrade(truckID, upgrade, (int)prodID);
		}
		return true;
	}

	/// <summary>
	/// Exact, case-sensitive search that returns the first index or -1. A -1 cast to PRODUCT_ID
	/// matches no named member.
	/// </summary>
	protected static int ProductIdToInt (string productIdentifier)
	{
		for (int i = 0; i < productIdentifiers.Length; i ++)
		{
			if (productIdentifiers[i] == productIdentifier)
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Called when the platform store reports a completed purchase. It cancels pending delayed
	/// tasks owned by "StorePurchase", marks the first purchase in PlayerPrefs, grants the reward
	/// and then reports to the stored callback. A transaction that grants nothing is routed to
	/// PurchaseFailed instead.
	/// </summary>
	public void PurchaseSucceeded (GenericStoreTransaction transaction)
	{
		DebugHelper.StoreLog("Purchase succeeded: " + transaction.productIdentifier);
		Delayed.RemoveAll("StorePurchase");
		
		if (PlayerPrefs.GetString("IAP_FIRST", "FALSE") == "FALSE")
		{
			PlayerPrefs.SetString("IAP_FIRST", "TRUE");
		}
		
		if (ProcessTransaction (transaction))
		{
			if (purchaseCallback != null)
			{
				purchaseCallback (StoreResultEnum.Success, transaction);
			}
		}
		else
		{
			PurchaseFailed("Unable to process transaction!");
		}
		
		// The info panel is closed on both the success and failure paths.
		Generator.UI.CloseInfo();
	}
	
	/// <summary>
	/// Classifies the failure from the message text alone: lower-cased text containing "cancel" or
	/// "unknown reason" reports Cancelled with no dialog; for example, "User cancelled" is
	/// Cancelled. Anything else reports Failed and shows a dialog. Without a stored callback,
	/// neither the report nor the dialog happens.
	/// </summary>
	public static void PurchaseFailed(string message)
	{
		DebugHelper.StoreLog("Purchase failed: " + message);
		
		Delayed.RemoveAll("StorePurchase");
	
		Generator.UI.CloseInfo();
		
		if (purchaseCallback != null)
		{
			// CANCELLED
			if (message.ToLower().Contains("cancel") || message.ToLower().Contains("unknown reason"))
			{
				purchaseCallback (StoreResultEnum.Cancelled, null);
			}
			// NON CANCEL
			else
			{
				purchaseCallback (StoreResultEnum.Failed, null);
				Generator.UI.Confirm(null, "Purchase Failed", "The purchase you tried to make failed, please try again later.", "OK", true);
			}
		}
	}
	
	/// <summary>
	/// Sets the flag before firing the event, so handlers can already buy; the event also releases
	/// late subscribers through the add accessor.
	/// </summary>
	protected void ProductListReceived (List<GenericStoreProduct> storeProducts)
	{
		Debug.Log("Product List Received");
		productListReceived = true;
		products = storeProducts;
		
		if (onProductListReceived != null)
		{
			onProductListReceived();
		}
	}
	
	/// <summary>
	/// Clearing the flag blocks purchases until a retry succeeds. The retry repeats after each
	/// failure, as long as the platform keeps reporting failures here.
	/// </summary>
	protected virtual void ProductListFailed(string message)
	{
		productListReceived = false;
		
		// Try again in 2 seconds
		Delayed.Add(delegate()
		{ 
			Instance.GetProductListFromServer();
		}, productListRetry, "Store");
		
	}
}
