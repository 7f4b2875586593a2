/*
 * Keeps a single-profile game save in an embedded Siaqodb object store under the app's persistent
 * data path, and answers read-only catalogue lookups (trucks, levels, upgrades, events,
 * championships) from DatabaseAssets. Open runs OpenAsync as a coroutine. OpenAsync closes any
 * earlier handle, creates the Database/External folders and opens the store there. ExternalCheck
 * then loads or creates the profile, repairs duplicate result rows and seeds base upgrades before
 * a flush. Every stored-data method reads the static siaqodb handle, so each needs OpenAsync to
 * have assigned it first. Writes go through StoreObject, and Save writes the cached profile and
 * flushes. Most lookups return a bool that mirrors whether their out value is non-null.
 */
using UnityEngine;
using GameEntities;
using Sqo;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

public static class Database
{
	/// <summary>
	/// Keys for SystemProperty rows; each member's integer is stored as the row's OID. NewProfile
	/// creates one row for every value from 1 up to Count minus one. Count must therefore stay last
	/// and one above the highest key, and a new key belongs just before it.
	/// </summary>
	public enum SystemPropertyEnum
	{
		MusicVolume = 1,
		SoundVolume = 2,
		PreferredCamera = 3,
		Version = 4,
		DisableStaging = 5,
		SteeringMode = 6,
		ThrottleMode = 7,
		SteeringSensitivty = 8,
		InAppRestored = 9,
		VibrationEnabled = 10,
		RateButtonPressed = 11,
		useAPK = 12,
		Performance = 13,
		DaysPlayed = 14,
		AdsCount = 15,
		CashBonusNotificationId = 16,
		Language = 17,
		DBUnique = 18,
		Count = 19,
	};
	
	public static bool requiredDatabaseRepair = false;
	
	private static Siaqodb siaqodb = null;
	/// <summary>
	/// The Profile row found by ExternalCheck or built by NewProfile. Save writes this same object
	/// back, so changes made to it reach the store on the next Save.
	/// </summary>
	private static Profile profile = null;
	private static Profile profileCurrent = null;
	private static TruckUnlocked[] profileTruckUnlocked = null;
    private static UpgradeAttached[] profileUpgradeAttached = null;
    private static UpgradeUnlocked[] profileUpgradeUnlocked = null;
    private static IAPInfo[] profileIAP = null;
    private static SystemProperty[] profileProperty = null;
	private static ChampionshipProgress[] profileChampionshipProgress = null;
	private static FreestyleResult[] profileFreestyleResult = null;
	private static ChampionshipResults[] profileChampionshipResults = null;
    /// <summary>
    /// Filled by Levels(out) on its first call and handed out unchanged by every later call.
    /// Entries added to DatabaseAssets.AllLevels after that first call are not seen.
    /// </summary>
    private static LevelInfo[] savedLevels = null;

    public static Profile Profile {
        get {
            return profile;
        }
	}
	
	public static Siaqodb SIAQODB {
		get {
			return siaqodb;
		}
	}
	
	/// <summary>
	/// True as soon as OpenAsync has assigned the handle. Close and CloseExternal do not reset the
	/// field, so this stays true after either of them.
	/// </summary>
	public static bool Opened
	{
		get {
			return siaqodb != null;
		}
	}
	
	/// <summary>
	/// Logs the path each time it is read, and OpenAsync reads it several times while opening.
	/// </summary>
	public static string DbPath
	{
		get {

			Debug.Log(Application.persistentDataPath);
			return Application.persistentDataPath;
		}
	}
	
	/// <summary>
	/// Returns at once. The store is opened by the coroutine on GameModeMachine.Instance, not on
	/// the MonoBehaviour argument, and the handle exists only after the coroutine has passed its
	/// first yield. Callers must wait, for example by checking Opened, before touching stored data.
	/// </summary>
	public static void Open(MonoBehaviour mono = null)
	{	
		GameModeMachine.Instance.StartCoroutine(OpenAsync());
	}
	
	public static IEnumerator OpenAsync()
	{		
		DeadMosquito.AndroidGoodies.AndroidGoodiesMisc.ShowToast("MTD writes to your external storage to save your game progresss.", DeadMosquito.AndroidGoodies.AndroidGoodiesMisc.ToastLength.Long);
		
		// An earlier handle is closed before a new one replaces it. If closing throws, the error
		// is only logged and the old handle is overwritten anyway.
		if(siaqodb != null)
		{
			try {
				siaqodb.Close();
			}
			catch(Exception exception) {
				Debug.LogError("Tried to close open SIAQODB: " + exception.Message);
			}
		}
		
		// The license is set before the Siaqodb instance is constructed below.
		SiaqodbConfigurator.SetLicense("YOUR_SIAQODB_LICENSE_KEY");
		
		// Hands control back for one frame before the folders are created and the store is opened.
		yield return null;
				
		// The store lives in the nested Database/External folder under persistentDataPath, and
		// both levels are created if missing.
		if(!Directory.Exists(Path.Combine(DbPath, "Database"))) {
			Directory.CreateDirectory(Path.Combine(DbPath, "Database"));
			Debug.Log("Database Folder");
		}
		
		if(!Directory.Exists(Path.Combine(DbPath, "Database", "External"))) {
			Directory.CreateDirectory(Path.Combine(DbPath, "Database", "External"));
			Debug.Log("Database External Folder");
		}
		
		// From here Opened reports true, and SIAQODB-based methods can run.
		siaqodb = new Siaqodb(Path.Combine(DbPath, "Database", "External"));
		
		// ExternalCheck may create the profile, drop and rewrite tables and seed upgrades. The
		// Flush that follows writes all of that before the next frame.
		ExternalCheck();
		siaqodb.Flush();
		
		yield return null;
		
		// Tags crash reports with profile details; BugsnagDetails returns without doing anything
		// when no profile was loaded.
		BugsnagDetails();
	}
	
	/// <summary>
	/// Rewrites three tables to remove duplicate or incomplete rows. UpgradeUnlocked is rewritten
	/// only past 500 rows and keeps one row per distinct combination of its seven listed fields.
	/// DragResult drops runs whose split rounds to zero, then keeps each level's fastest run.
	/// FreestyleResult drops zero-point runs, then keeps each level's highest score. In each case
	/// the kept rows are materialized with ToArray, the type is dropped, and the rows are stored
	/// again through StoreObject.
	/// </summary>
	private static void RepairDuplicates()
	{
		// Below the 501-row threshold UpgradeUnlocked is left untouched, even if it holds
		// duplicates.
		if(SIAQODB.Count<UpgradeUnlocked>() > 500)
		{
			//upgrades
            UpgradeUnlocked[] distinctUpgrades = SIAQODB.Query<UpgradeUnlocked>().DistinctBy(p => new { p.index, p.purchaseKey, p.truck, p.type, p.unlockTime, p.upgrade, p.iapIdent }).ToArray();
			
			// The kept rows are already in memory from ToArray, because DropType removes every
			// stored UpgradeUnlocked row before they are stored again.
			SIAQODB.DropType<UpgradeUnlocked>();
			
			foreach(UpgradeUnlocked u in distinctUpgrades)
			{
				StoreObject(u);
			}
		}
		
		//drag times that didn't complete
		
		var dragRemove = (from p in SIAQODB.Query<DragResult>()
		                  where Mathf.RoundToInt(p.splitTotal) == 0
		                  select p).ToArray();
		
		// A run is treated as incomplete when its split rounds to 0. For example, 0.4 is deleted
		// while 0.6 rounds to 1 and is kept.
		foreach(var r in dragRemove)
		{
			SIAQODB.Delete(r);
		}
		
		//fix for non-distinct levels
		var distinctDrags = SIAQODB.Query<DragResult>()
								   .OrderBy(p => p.splitTotal)
								   .Select(p => p)
								   .DistinctBy(p => new { p.level })
								   .ToArray();
		// Sorting by splitTotal before DistinctBy makes the first row met for each level the
		// fastest one, so that row is the one kept. For example, if level 3 has 12.1 and 10.4,
		// only 10.4 is stored again.
		SIAQODB.DropType<DragResult>();
		
		foreach(var r in distinctDrags)
		{
			StoreObject(r);
		}
		
		//freestyle times that didn't complete
		var freestyleRemove = (from p in SIAQODB.Query<FreestyleResult>()
		                       where p.points == 0
		                       select p).ToArray();
		
		// Only rows with exactly 0 points are removed here.
		foreach(var r in freestyleRemove)
		{
			SIAQODB.Delete(r);
		}
		
		//fix for non-distinct levels
		var distinctFreestyle = SIAQODB.Query<FreestyleResult>()
								       .OrderByDescending(p => p.points)
								       .Select(p => p)
								       .DistinctBy(p => new { p.level })
								       .ToArray();
		
		// The descending sort makes the kept row per level the highest score; for example, with
		// 800 and 1200 on one level, 1200 survives.
		SIAQODB.DropType<FreestyleResult>();
		
		foreach(var r in distinctFreestyle)
		{
			StoreObject(r);
		}
	}
	
	/// <summary>
	/// Single write path for the rest of the class. Only IOException is caught: it shows a confirm
	/// dialog and the object is not stored, while the caller carries on. Callers such as
	/// SetUnlockedTruck still return true in that case. Other exceptions propagate to the caller.
	/// </summary>
	public static void StoreObject(object obj)
	{
		try {
			SIAQODB.StoreObject(obj);
		}
		catch(IOException) {
			Generator.UI.Confirm(null, "Unable to save data, is your internal disk full?", "Unable to save data", "OK");
		}
	}
	
	/// <summary>
	/// Runs in this order: create a profile if none exists, load the first one, repair duplicates,
	/// top up cash, make sure level 1 is unlocked, then add base upgrade rows. It is reached only
	/// from OpenAsync, after the handle is assigned.
	/// </summary>
	private static void ExternalCheck() 
	{
        if (SIAQODB.Count<Profile>() == 0)
		{
			NewProfile();
		}
		
		// Only the first Profile row is used; any further Profile rows are never read here.
		profile = SIAQODB.Query<Profile>().FirstOrDefault();
		
        if (profile != null)
		{
            RepairDuplicates();
			
			// A profile holding no unlocked trucks and under 150000 cash is lifted to NewProfile's
			// starting 150000. This changes only the cached object; it reaches the store when Save
			// next runs.
			if (profile.cash < 150000 && SIAQODB.Count<TruckUnlocked>() == 0)
            {
                profile._cash = 150000;
            }
			
			// Level 1 is unlocked when the table is empty or when no LevelUnlocked row has OID 1.
			if (SIAQODB.Count<LevelUnlocked>() == 0 || SIAQODB.Query<LevelUnlocked>().Where(l => l.OID == 1).FirstOrDefault() == null)
			{
				SetUnlockedLevel(1);
			}
			
			TruckInfo[] trucks;
			Trucks(out trucks);
			
            UpgradeAttached[] attachedUpgrades = SIAQODB.Query<UpgradeAttached>().ToArray();
            UpgradeUnlocked[] unlockedUpgradess = SIAQODB.Query<UpgradeUnlocked>().ToArray();
            UpgradeInfo[] upgrades;
            Upgrades(out upgrades);
			
            // Keeps only index-0 upgrades, the base part of each type. The loop below reads
            // upgrades[type] for type 0 to 4. The catalogue must therefore yield at least five
            // such upgrades, with the one at position n having type n; fewer throws
            // IndexOutOfRangeException.
            upgrades = upgrades.Where(u => u.index == 0).ToArray();
			
            // For every truck and each of the five types, missing base rows are filled in. An
            // index-0 UpgradeUnlocked row is added when none exists. An UpgradeAttached row is
            // added only when nothing of that type is attached. For example, a truck already
            // running a type-2 part at index 3 gets no new attached row for type 2, but still gets
            // an index-0 unlock if it lacks one.
            for (int type = 0; type < 5; type++)
            {
                foreach (TruckInfo truck in trucks)
                {
                    var att = attachedUpgrades.Where(a => a.truck == truck.OID && a.type == type).FirstOrDefault();
                    var unlocked = unlockedUpgradess.Where(a => a.truck == truck.OID && a.type == type && a.index == 0).FirstOrDefault();

                    if (unlocked == null)
                    {
                        UpgradeUnlocked u = new UpgradeUnlocked(truck.OID, upgrades[type].OID, upgrades[type].type, upgrades[type].index);
                        StoreObject(u);
                    }

                    if (att == null)
                    {
                        UpgradeAttached a = new UpgradeAttached(truck.OID, upgrades[type].OID, upgrades[type].type, upgrades[type].index);
                        // Attached rows take iapIdent -1, the same value the non-purchase unlock
                        // overloads use.
                        a.iapIdent = -1;
                        StoreObject(a);
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// Product 52 gives 2 × 3 = 6 on its own. Otherwise 53 gives ×2 and 54 gives ×3: both together
	/// give 6, one alone gives 2 or 3, and neither gives 1. Each GetIAPAvailable call queries the
	/// store.
	/// </summary>
	public static int MultiplierCash()
	{
		float res = 1.0f;
		
		if(GetIAPAvailable(52))
		{
			res *= 2.0f;
			res *= 3.0f;
		}
		else
		{
			res *= GetIAPAvailable(53) ? 2 : 1;
			res *= GetIAPAvailable(54) ? 3 : 1;
		}
		
		return Mathf.RoundToInt(res);
	}
	
	/// <summary>
	/// Applies the same multiplier as MultiplierCash to an amount. For example, 1250 with only
	/// product 54 becomes 3750. The sum passes through a float, so amounts above 16777216 can lose
	/// integer precision before rounding.
	/// </summary>
	public static int MultiplyCash(int cash)
	{
		float res = cash;
		float mul = 1.0f;
		
		if(GetIAPAvailable(52))
		{
			mul *= 2.0f;
			mul *= 3.0f;
		}
		else
		{
			mul *= GetIAPAvailable(53) ? 2 : 1;
			mul *= GetIAPAvailable(54) ? 3 : 1;
		}
		
		res *= mul;
		
		return Mathf.RoundToInt(res);
	}
	
	public static void SetIAPAvailable(int productIdentifier)
	{
		SetIAPAvailable(productIdentifier, true);
	}
	
	/// <summary>
	/// Replaces instead of updating. It deletes the first row with this identifier, then stores a
	/// new available row only when val is true. Passing false therefore leaves no row, and
	/// GetIAPAvailable then returns false. Only one matching row is deleted per call.
	/// </summary>
	public static void SetIAPAvailable(int productIdentifier, bool val)
	{
        if (SIAQODB.Count<IAPInfo>() > 0)
        {
            IAPInfo iapFound = SIAQODB.Query<IAPInfo>().Where(i => i.productIdentifier == productIdentifier).FirstOrDefault();
			
			if(iapFound != null)
			{
				SIAQODB.Delete(iapFound);
			}
		}
		
		if(val)
		{
			StoreObject(new IAPInfo {productIdentifier = productIdentifier, available = true});
		}
    }

    /// <summary>
    /// Skips the query when the table is empty. Otherwise it returns the stored flag of the first
    /// matching row, or false when there is no match.
    /// </summary>
    public static bool GetIAPAvailable(int productIdentifier)
    {
        if (SIAQODB.Count<IAPInfo>() > 0)
        {
            IAPInfo iapFound = SIAQODB.Query<IAPInfo>().Where(i => i.productIdentifier == productIdentifier).FirstOrDefault();
            if (iapFound != null)
                return iapFound.available;
        }
        return false;
    }
	
	/// <summary>
	/// Looks up the profile's truck in the catalogue and adds five profile values to the "Profile"
	/// tab of crash reports. If the truck OID is not in the catalogue, nothing is added.
	/// </summary>
	private static void BugsnagDetails()
	{
		if(Profile == null)
		{
			return;
		}
		
		TruckInfo profileTruck;
		if(Database.Truck(Profile.truck, out profileTruck)) {
			
			Bugsnag.AddToTab("Profile", "truck", profileTruck.displayName);
			Bugsnag.AddToTab("Profile", "chassis", profileTruck.chassis);
			Bugsnag.AddToTab("Profile", "cash", profile.cash.ToString());
			Bugsnag.AddToTab("Profile", "championship", profile.championship.ToString());
			Bugsnag.AddToTab("Profile", "level", profile.level.ToString());
		}
	}
	
	public static void Save()
	{						
        if (SIAQODB != null && profile != null)
		{			
			try {	
				// The profile is stored before the Flush, so this save writes it to disk.
				Database.StoreObject(profile);
				SIAQODB.Flush();
				return;
			}
			catch(Exception ex) {
				Debug.Log("SIAQODB already open " + ex.Message);
			}
		}
		
		// Reached only when the database or profile is missing or the store or Flush threw,
		// because the successful path returns inside try.
		BugsnagDetails();
	}
	
	/// <summary>
	/// Lock taken by several readers and by the report-writing methods. StoreObject and most other
	/// methods do not take it, so it orders only the callers that lock it.
	/// </summary>
	private static readonly object _syncRoot = new object();
	
	/// <summary>
	/// Builds an unsaved progress record with one int slot per event of the championship, in event
	/// OID order, so slot n is the nth event by OID. It is stored only when SetChampionshipProgress
	/// saves it.
	/// </summary>
	private static ChampionshipProgress CreateChampionshipProgress(int championshipId)
	{
		EventInfo[] events;
		Events(championshipId, out events);
		
		ChampionshipProgress champComp = new ChampionshipProgress(events.Length);
		champComp.championship = championshipId;
		champComp.events = new int[events.Length];
		
		return champComp;
	}
	
	/// <summary>
	/// Append-only: each call stores a new row, so one evt string can gather many rows. The created
	/// value is Time.time, the seconds since this run started, not a wall-clock time.
	/// </summary>
	public static void SetSystemEvent(int id, string evt)
	{		
		SystemEvent evnt = new SystemEvent();
		evnt.id = id;
		evnt.evt = evt;
		evnt.created = Time.time;
		
		Database.StoreObject(evnt);
	}
	
	/// <summary>
	/// Returns every row with a matching evt. ToArray yields an empty array rather than null, so
	/// the bool is true even when nothing matches; check the array length instead.
	/// </summary>
	public static bool GetSystemEvent(string evt, out SystemEvent[] events)
	{
		lock(_syncRoot) {
			events = SIAQODB.Query<SystemEvent>().Where(t => t.evt ==  evt).ToArray();
		}
		
		return events != null;
	}
	
	/// <summary>
	/// Keeps one best score per key. With lowest set, a smaller value replaces the stored one;
	/// without it, a larger value does. For example, with 42 stored and lowest set, 37 deletes 42,
	/// stores 37 and returns true, while 50 returns false. An equal value also returns false. The
	/// lookup, delete and store all happen inside the lock.
	/// </summary>
	public static bool AddReportScore(ReportScore score, bool lowest)
	{
		ReportScore result = null;
		
		lock(_syncRoot) {
			result = SIAQODB.Query<ReportScore>().Where(s => s.key == score.key).FirstOrDefault();
			
			if(result != null) {
				
				if(((score.value < result.value) && lowest) || ((score.value > result.value) && !lowest)) {
					SIAQODB.Delete(result);
					result = null;
				}
			}
			
			if(result == null) {
				Database.StoreObject(score);
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Stores only the first achievement for each key, and returns true only when this call stored
	/// it.
	/// </summary>
	public static bool AddReportAchievement(ReportAchievement achievment)
	{		
		ReportAchievement result = null;
		lock(_syncRoot) {
			result = SIAQODB.Query<ReportAchievement>().Where(r => r.key == achievment.key).FirstOrDefault();
			
			if(result == null) {
				Database.StoreObject(achievment);
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// The bool is true even for an empty table, since ToArray does not return null.
	/// </summary>
	public static bool GetReportScores(out ReportScore[] scores)
	{
		lock(_syncRoot) {
			scores = SIAQODB.Query<ReportScore>().ToArray();
		}
		
		return scores != null;
	}
	
	/// <summary>
	/// As with GetReportScores, an empty table still yields true with an empty array.
	/// </summary>
	public static bool GetReportAchievements(out ReportAchievement[] achievements)
	{
		lock(_syncRoot) {
			achievements = SIAQODB.Query<ReportAchievement>().ToArray();
		}
		
		return achievements != null;
	}
	
	/// <summary>
	/// Each overload builds a new SystemProperty whose OID is the enum value and stores it. Fields
	/// an overload does not take are written with their defaults, not carried over from an earlier
	/// row. Only this full overload also sets created.
	/// </summary>
	public static void SetSystemProperty(SystemPropertyEnum property, string valString, int valInt, float valFloat, bool valBool)
	{
		SystemProperty prop = new SystemProperty();
		prop.OID = (int)property;
		prop.valString = valString;
		prop.valInt = valInt;
		prop.valBool = valBool;
		prop.valFloat = valFloat;	
		prop.created = Time.time;
		
		StoreObject(prop);
	}
	
	public static void SetSystemProperty(SystemPropertyEnum property, string valString)
	{
		SystemProperty prop = new SystemProperty();
		prop.OID = (int)property;
		prop.valString = valString;
		StoreObject(prop);
	}
	
	public static void SetSystemProperty(SystemPropertyEnum property, long valLong)
	{
		SystemProperty prop = new SystemProperty();
		prop.OID = (int)property;
		prop.valLong = valLong;
		StoreObject(prop);
	}
	
	public static void SetSystemProperty(SystemPropertyEnum property, int valInt)
	{
		SystemProperty prop = new SystemProperty();
		prop.OID = (int)property;
		prop.valInt = valInt;
		StoreObject(prop);
	}
	
	public static void SetSystemProperty(SystemPropertyEnum property, float valFloat)
	{
		SystemProperty prop = new SystemProperty();
		prop.OID = (int)property;
		prop.valFloat = valFloat;
		StoreObject(prop);
	}
	
	public static void SetSystemProperty(SystemPropertyEnum property, bool valBool)
	{
		SystemProperty prop = new SystemProperty();
		prop.OID = (int)property;
		prop.valBool = valBool;
		StoreObject(prop);
	}
	
	/// <summary>
	/// Returns the first row whose OID equals the enum value, or false when there is none.
	/// </summary>
	public static bool GetSystemProperty(SystemPropertyEnum property, out SystemProperty result)
	{
		lock(_syncRoot) {
			result = SIAQODB.Query<SystemProperty>().Where(s => s.OID == (int)property).FirstOrDefault();
		}
		
		return result != null;
	}
	
	/// <summary>
	/// True once SetSystemEvent has stored any row with this string.
	/// </summary>
	public static bool ExistSystemEvent(string evt)
	{
		lock(_syncRoot) {
			SystemEvent result = SIAQODB.Query<SystemEvent>().Where(s => s.evt == evt).FirstOrDefault();
			return result != null;
		}
	}
	
	/// <summary>
	/// Builds the purchase list in three steps. First come the unlocked trucks, in catalogue order.
	/// Then come the remaining trucks, sorted by cost, with in-app trucks pushed behind the others.
	/// In-app trucks are listed only when the store returns product info, and their inappPrice is
	/// filled or cleared on the shared TruckInfo object. Each OID appears at most once.
	/// </summary>
	public static bool TrucksMobile(out TruckInfo[] trucks)
	{
		TruckInfo[] allTrucks;
		Trucks(out allTrucks);
		
		// The in-app offset decides the order: a regular truck costing 90000 has key 90000 and
		// sorts before an in-app truck costing 5000, whose key is 100005000.
		allTrucks = allTrucks.OrderBy(o => o.cost + (o.isInApp ? 100000000 : 0)).ToArray();
		
		TruckInfo[] unlockedTrucks = new TruckInfo[0];
		FindUnlockedTrucks(out unlockedTrucks);
		
		List<TruckInfo> result = new List<TruckInfo>();
		result.AddRange(unlockedTrucks);

		foreach(TruckInfo truck in allTrucks)
		{
			if(truck.isInApp)
			{
				GenericStoreProduct prod;
				// The truck's purchaseKey doubles as the store product ID; when lookup fails the
				// price is cleared and the truck is left out below.
				if(Store.GetProductInfo((Store.PRODUCT_ID)truck.purchaseKey, out prod))
				{
					truck.inappPrice = prod.formattedPrice;
				}
				else
				{
					truck.inappPrice = string.Empty;
				}
				
				//hide not available InApps
				if(truck.inappPrice != string.Empty)
				{
					if(result.Where(t => t.OID == truck.OID).Count() == 0)
					{
						result.Add(truck);
					}
				}
			}
			else if(result.Where(t => t.OID == truck.OID).Count() == 0)
			{
				result.Add(truck);
			}
		}
		
		trucks = FilterPlatformTrucks(result);
		
		return trucks != null;
	}
	
	/// <summary>
	/// Returns the whole catalogue with regular trucks first, sorted by cost, and in-app trucks
	/// after them, also sorted by cost. The bool is always true because ToArray is never null.
	/// </summary>
	public static bool Trucks(out TruckInfo[] trucks)
	{
		List<TruckInfo> defaultTrucks = DatabaseAssets.AllTrucks.Where(t => t.isInApp == false).ToList();
				
		List<TruckInfo> trucksTmp = new List<TruckInfo>();
				
		trucksTmp.AddRange(defaultTrucks.OrderBy(t => t.cost));
		
		defaultTrucks = DatabaseAssets.AllTrucks.Where(t => t.isInApp == true).ToList();
		trucksTmp.AddRange(defaultTrucks.OrderBy(t => t.cost));
		
		trucks = FilterPlatformTrucks(trucksTmp.ToList());
		
		return trucks != null;
	}
	
	/// <summary>
	/// True when the OID is listed in DatabaseAssets.disallowedTrucksWindows.
	/// </summary>
	public static bool IsMobileTruck(int truck)
	{
		int[] trucks = DatabaseAssets.disallowedTrucksWindows.ToArray();
	
		return trucks.Contains(truck);
	}
	
	/// <summary>
	/// Removes, from the list passed in, every truck whose OID is in filter, then copies what is
	/// left to an array.
	/// </summary>
	private static TruckInfo[] FilterPlatformTrucks(List<TruckInfo> trucks)
	{
		int[] filter = new int[] {
		};
			
		trucks.RemoveAll(t => filter.Contains(t.OID));
		
		return trucks.ToArray();
	}
	
	/// <summary>
	/// Output follows the catalogue order of Trucks(out), not the order of truck_oid, so {9, 2}
	/// returns truck 2 first if it comes first in the catalogue. An OID repeated in truck_oid adds
	/// that truck once for each repeat.
	/// </summary>
	public static bool Trucks(int[] truck_oid, out TruckInfo[] trucks)
	{
		List<TruckInfo> result = new List<TruckInfo>();
		TruckInfo[] allTrucks;
		Trucks(out allTrucks);
		
		foreach(TruckInfo truck in allTrucks)
		{
			foreach(int oid in truck_oid)
			{
				if(oid == truck.OID)
				{
					result.Add(truck);
				}
			}
		}
		
		trucks = FilterPlatformTrucks(result);
		
		return trucks != null;
	}
	
	/// <summary>
	/// Same matching as the int[] overload, using each entrant's truck, but without
	/// FilterPlatformTrucks. The FindChampionshipEntrants overloads rely on this catalogue ordering
	/// when they copy values by OID.
	/// </summary>
	public static bool Trucks(ChampionshipEntrant[] entrants, out TruckInfo[] trucks)
	{		
		int[] truck_oid = new int[entrants.Length];
		
		for(int i = 0; i < entrants.Length; i++)
			truck_oid[i] = entrants[i].truck;
		
		List<TruckInfo> result = new List<TruckInfo>();
		TruckInfo[] allTrucks;
		Trucks(out allTrucks);
		
		foreach(TruckInfo truck in allTrucks)
		{
			foreach(int oid in truck_oid)
			{
				if(oid == truck.OID)
				{
					result.Add(truck);
				}
			}
		}
		
		trucks = result.ToArray();
		
		return trucks != null;
	}
	
	/// <summary>
	/// Keeps catalogue order. A level OID repeated in level_oid still yields that level once,
	/// because each catalogue level is tested with Contains.
	/// </summary>
	public static bool Levels(int[] level_oid, out LevelInfo[] levels)
	{
		List<LevelInfo> result = new List<LevelInfo>();
		LevelInfo[] allLevels;
		Levels(out allLevels);
		
		foreach(LevelInfo level in allLevels)
		{
			if(level_oid.Contains(level.OID)) {
				result.Add(level);
			}
		}
		
		levels = result.ToArray();
		
		return levels != null;
	}
	
	/// <summary>
	/// Draws numberOfTrucks distinct random trucks, skipping the player's truck and the dontPick
	/// OIDs, and appends playerTruck last when addPlayer is set. Random.Range with ints excludes
	/// its upper bound, so pick stays within the list. playerTruck must not be null, and the bool
	/// is false only when the result is empty.
	/// </summary>
	public static bool Trucks(int numberOfTrucks, bool addPlayer, TruckInfo playerTruck, out TruckInfo[] trucks)
	{
		TruckInfo[] allTrucks;
		Trucks(out allTrucks);
		List<TruckInfo> truckList = allTrucks.ToList();
		
		List<TruckInfo> result = new List<TruckInfo>();
		List<int> pickedOids = new List<int>();
		int[] dontPick = new int[] { 43, 44, 45, 46, 49, 50, 54 };
		
		// numberOfTrucks must not exceed the number of drawable trucks, which excludes the
		// player's truck and dontPick. Otherwise the inner loop never finds a new pick.
		while(result.Count < numberOfTrucks)
		{
			int pick = 0;
			do
			{
				pick = UnityEngine.Random.Range(0, allTrucks.Count());
			}
			while(pickedOids.Contains(truckList[pick].OID) || truckList[pick].OID == playerTruck.OID || dontPick.Contains(truckList[pick].OID));
			
			result.Add(truckList[pick]);
			pickedOids.Add(truckList[pick].OID);
		}
		
		if(addPlayer) {
			result.Add(playerTruck);
		}
		
		trucks = result.ToArray();
		
		return trucks.Length > 0;
	}
	
	/// <summary>
	/// Searches the unfiltered catalogue and returns the first truck with an exactly equal
	/// displayName.
	/// </summary>
	public static bool Truck(string displayName, out TruckInfo truck)
	{
		truck = DatabaseAssets.AllTrucks.Where(t => t.displayName == displayName).FirstOrDefault();
		return truck != null;
	}
	
	/// <summary>
	/// Events of one championship in OID order; the bool is always true, even when there are no
	/// events.
	/// </summary>
	public static bool Events(int championship_oid, out EventInfo[] results)
	{
		results = DatabaseAssets.AllEvents.Where(e => e.championship == championship_oid).OrderBy(e => e.OID).ToArray();
		return results != null;
	}
	
	/// <summary>
	/// event_index counts from 0 in OID order. An index past the end throws
	/// IndexOutOfRangeException instead of returning false.
	/// </summary>
	public static bool Events(int championship_oid, int event_index, out EventInfo result)
	{
		result = DatabaseAssets.AllEvents.Where(e => e.championship == championship_oid).OrderBy(e => e.OID).ToArray()[event_index];
		return result != null;
	}
	
	public static bool Truck(int oid, out TruckInfo truck)
	{
		truck = DatabaseAssets.AllTrucks.Where(t => t.OID == oid).FirstOrDefault();
		return truck != null;
	}
	
	/// <summary>
	/// Finds the first catalogue truck whose purchaseKey equals the product identifier.
	/// </summary>
	public static bool TruckIdent(int productIdentifier, out TruckInfo truck)
	{
		truck = DatabaseAssets.AllTrucks.Cast<TruckInfo>().Where(t => t.purchaseKey == productIdentifier).FirstOrDefault();
		return truck != null;
	}
	
	/// <summary>
	/// Reads unlocks ordered by unlockTime, but Trucks(int[]) returns them in catalogue order, so
	/// the unlock ordering does not reach the output. Distinct collapses repeated entries when the
	/// same truck was unlocked more than once.
	/// </summary>
	public static bool FindUnlockedTrucks(out TruckInfo[] trucks)
	{
        TruckUnlocked[] unlocked = SIAQODB.Query<TruckUnlocked>().OrderBy(u => u.unlockTime).ToArray();

        if (unlocked != null)
        {
            Trucks(unlocked.ToTrucks(), out trucks);

            if (trucks != null)
            {
                trucks = trucks.Distinct().ToArray();
            }
        }
        else
        {
            trucks = null;
        }
		
		return trucks != null;
	}
	
	/// <summary>
	/// Besides the lookup, this reports the LEVELS achievement when the unlocked levels cover the
	/// catalogue. Levels(int[]) yields each catalogue level once, so repeated unlock rows do not
	/// inflate the count.
	/// </summary>
	public static bool FindUnlockedLevels(out LevelInfo[] levels)
	{
		LevelUnlocked[] unlocked = SIAQODB.Query<LevelUnlocked>().ToArray();
		
		if(unlocked != null)
		{
			Levels(unlocked.ToLevels(), out levels);
			
			if(levels.Length == DatabaseAssets.AllLevels.Count)
			{
				GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("LEVELS"));
			}
		}
		else
		{
			levels = null;
		}
		
		return levels != null;
	}
	
	/// <summary>
	/// Copies the catalogue into a new array, so reordering the result does not affect
	/// DatabaseAssets.
	/// </summary>
	public static bool Upgrades(out UpgradeInfo[] upgrades)
	{
		upgrades = DatabaseAssets.AllUpgrades.Select(u => u).ToArray();
		return upgrades != null;
	}
	
	/// <summary>
	/// Catalogue upgrades whose OID appears in upgrade_oid, in catalogue order, each at most once.
	/// </summary>
	public static bool Upgrades(int[] upgrade_oid, out UpgradeInfo[] upgrades)
	{
		List<UpgradeInfo> result = new List<UpgradeInfo>();
		UpgradeInfo[] allUpgrades;
		Upgrades(out allUpgrades);
		
		foreach(UpgradeInfo upgrade in allUpgrades)
		{
			if(upgrade_oid.Contains(upgrade.OID)) {
				result.Add(upgrade);
			}
		}
		
		upgrades = result.ToArray();
		
		return upgrades != null;
	}
	
	/// <summary>
	/// Same as the OID filter above, also requiring the upgrade's type to match.
	/// </summary>
	public static bool Upgrades(int[] upgrade_oid, UpgradeType type, out UpgradeInfo[] upgrades)
	{
		List<UpgradeInfo> result = new List<UpgradeInfo>();
		UpgradeInfo[] allUpgrades;
		Upgrades(out allUpgrades);
		
		foreach(UpgradeInfo upgrade in allUpgrades)
		{
			if(upgrade_oid.Contains(upgrade.OID) && upgrade.type == (int)type) {
				result.Add(upgrade);
			}
		}
		
		upgrades = result.ToArray();
		
		return upgrades != null;
	}
	
	/// <summary>
	/// Every upgrade at the given index, sorted by type, so position n usually holds type n when
	/// each type has one entry at that index.
	/// </summary>
	public static bool Upgrades(int index, out UpgradeInfo[] upgrades)
	{
		upgrades = DatabaseAssets.AllUpgrades.Where(u => u.index == index).OrderBy(u => u.type).ToArray();
		return upgrades != null;
	}
	
	/// <summary>
	/// All catalogue upgrades of one type, in catalogue order.
	/// </summary>
	public static bool Upgrades(UpgradeType type, out UpgradeInfo[] upgrades)
	{
		int type_int = (int)type;
		upgrades = DatabaseAssets.AllUpgrades.Where(u => u.type == type_int).ToArray();
		return upgrades != null;
	}
	
	/// <summary>
	/// Adds the truck's base horsepower to the horsepower of each distinct upgrade attached to it
	/// in the store. For example, base 500 with attached parts of 40 and 60 gives 600. An OID
	/// missing from the catalogue leaves tInfo null, and reading horsepower then throws.
	/// </summary>
	public static int FindTruckHorsePower(int truck)
	{
		TruckInfo tInfo;
		Truck(truck, out tInfo);
		int tHp = tInfo.horsepower;
		
        UpgradeAttached[] uAttached = SIAQODB.Query<UpgradeAttached>().Where(u => u.truck == truck).ToArray();
        UpgradeInfo[] upgrades;
        Upgrades(uAttached.ToUpgrades(), out upgrades);
		
		foreach(UpgradeInfo uAtt in upgrades)
		{
			tHp += uAtt.horsepower;
		}
		
		return tHp;
    }

    /// <summary>
    /// Same sum as the int overload, starting from the given TruckInfo. The bool is always true,
    /// since the query result is never null.
    /// </summary>
    public static bool FindTruckHorsePower(TruckInfo truck, out int horsepower)
    {
        int truck_oid = truck.OID;
        horsepower = truck.horsepower;
        UpgradeAttached[] uAttached = SIAQODB.Query<UpgradeAttached>().Where(u => u.truck == truck_oid).ToArray();
        UpgradeInfo[] upgrades;
        Upgrades(uAttached.ToUpgrades(), out upgrades);

        foreach (UpgradeInfo uAtt in upgrades)
        {
            horsepower += uAtt.horsepower;
        }

        return uAttached != null;
    }

    /// <summary>
    /// Sums the horsepower of the five catalogue upgrades with the highest index. Ties keep
    /// catalogue order, because OrderByDescending is stable.
    /// </summary>
    public static bool FindInAppHorsePower(out int horsepower)
    {
        horsepower = 0;
        UpgradeInfo[] upgrades = DatabaseAssets.AllUpgrades.OrderByDescending(u => u.index).Take(5).ToArray();

        foreach (UpgradeInfo uInfo in upgrades)
        {
            horsepower += uInfo.horsepower;
        }

        return upgrades != null;
    }

    /// <summary>
    /// Sums the first five catalogue upgrades at the given index. No stored data is read, so this
    /// is the same for every truck.
    /// </summary>
    public static bool FindPartHorsePower(int index, out int horsepower)
    {
        horsepower = 0;
        UpgradeInfo[] upgrades = DatabaseAssets.AllUpgrades.Where(u => u.index == index).Take(5).ToArray();

        foreach(UpgradeInfo uInfo in upgrades)
        {
            horsepower += uInfo.horsepower;
        }

        return upgrades != null;
    }

    /// <summary>
    /// The truck's base horsepower plus the first five catalogue upgrades at the index, as if that
    /// whole tier were fitted.
    /// </summary>
    public static bool FindTruckHorsePower(TruckInfo truck, int index, out int horsepower)
    {
        horsepower = truck.horsepower;
        UpgradeInfo[] uInfo = DatabaseAssets.AllUpgrades.Where(u => u.index == index).Take(5).ToArray();

        foreach (UpgradeInfo u in uInfo)
        {
            horsepower += u.horsepower;
        }

        return uInfo != null;
    }
	
	public static bool Upgrade(int upgrade_oid, out UpgradeInfo upgrade)
	{
		upgrade = DatabaseAssets.AllUpgrades.Where(u => u.OID == upgrade_oid).FirstOrDefault();
		return upgrade != null;
	}
	
	/// <summary>
	/// First catalogue upgrade with this type and index; the int overload below does the same
	/// without the enum cast.
	/// </summary>
	public static bool Upgrade(UpgradeType type, int index, out UpgradeInfo upgrade)
	{
		int type_int = (int)type;
		upgrade = DatabaseAssets.AllUpgrades.Where(u => u.type == type_int && u.index == index).FirstOrDefault();
		return upgrade != null;
	}
	
	public static bool Upgrade(int type, int index, out UpgradeInfo upgrade)
	{
		upgrade = DatabaseAssets.AllUpgrades.Where(u => u.type == type && u.index == index).FirstOrDefault();
		return upgrade != null;
	}

    /// <summary>
    /// Reads UpgradeUnlocked rows, not attached ones. It returns the catalogue entry for the
    /// unlocked row with the largest index for this truck and type.
    /// </summary>
    public static bool FindHighestAttachedUpgrade(int upgrade_type, int truck_oid, out UpgradeInfo highestUpgrade)
    {
        UpgradeUnlocked unlocked = SIAQODB.Query<UpgradeUnlocked>().Where(u => u.truck == truck_oid && u.type == upgrade_type).OrderByDescending(u => u.index).FirstOrDefault();

        if (unlocked != null)
        {
            Upgrade(unlocked.upgrade, out highestUpgrade);
        }
        else
        {
            highestUpgrade = null;
        }

        return highestUpgrade != null;
    }
	
	/// <summary>
	/// Upgrades of one type unlocked for this truck, in catalogue order, each once; an empty result
	/// still returns true.
	/// </summary>
	public static bool FindUnlockedUpgrades(UpgradeType type, TruckInfo truck, out UpgradeInfo[] upgrades)
	{
		int truck_oid = truck.OID;
		
		UpgradeInfo[] unlocked = DatabaseAssets.AllUpgrades.Where(u => u.unlocked == true).ToArray();
        UpgradeUnlocked[] access = SIAQODB.Query<UpgradeUnlocked>().Where(u => u.truck == truck_oid).ToArray();
        if (access != null)
		{
			Upgrades(access.ToUpgrades(),type,out upgrades);
		}
		else { upgrades = null; }
		
		return upgrades != null;
	}
	
	/// <summary>
	/// Catalogue entries of every upgrade attached to the truck, each distinct upgrade once.
	/// </summary>
	public static bool FindAttachedUpgrades(TruckInfo truck, out UpgradeInfo[] upgrades)
	{
		int truck_oid = truck.OID;
		upgrades = null;
		
        UpgradeAttached[] access = SIAQODB.Query<UpgradeAttached>().Where(u => u.truck == truck_oid).ToArray();
        if (access != null)
        {
            Upgrades(access.ToUpgrades(), out upgrades);
        }
        else { upgrades = null; }

        return upgrades != null;
    }

    /// <summary>
    /// Raw upgrade OIDs, one per attached row, without catalogue lookup, so repeated rows give
    /// repeated OIDs.
    /// </summary>
    public static bool FindAttachedUpgrades(TruckInfo truck, out int[] upgrades)
    {
        int truck_oid = truck.OID;
        
        upgrades = SIAQODB.Query<UpgradeAttached>().Where(u => u.truck == truck_oid).Select(i => i.upgrade).ToArray();

        return upgrades != null;
    }
	
	/// <summary>
	/// Uses the first attached row of this type for the truck. SetAttachedUpgrade keeps at most one
	/// row per type.
	/// </summary>
	public static bool FindAttachedUpgrade(UpgradeType type, TruckInfo truck, out UpgradeInfo upgrade)
	{
		int truck_oid = truck.OID;
		int type_value = (int)type;
		UpgradeAttached result = null;
		
        result = SIAQODB.Query<UpgradeAttached>().Where(u => u.truck == truck_oid && u.type == type_value).FirstOrDefault();
        if (result != null)
        {
            Upgrade(result.upgrade, out upgrade);
        }
        else { upgrade = null; }
        return upgrade != null;
    }
	
	/// <summary>
	/// Deletes every attached row for this truck and type before storing the new one, so afterwards
	/// at most one is attached per type. It then totals the horsepower and reports OWN1000 only
	/// above 1000, so a total of exactly 1000 does not count.
	/// </summary>
	public static bool SetAttachedUpgrade(int truck, int upgrade, int upgrade_type, int index)
	{
        UpgradeAttached[] attached = SIAQODB.Query<UpgradeAttached>().Where(u => u.truck == truck && u.type == upgrade_type).ToArray();

        if (attached != null)
        {
            foreach (UpgradeAttached upg in attached)
            {
                SIAQODB.Delete(upg);
            }
        }

        //set new upgrade
        UpgradeAttached newUpgrade = new UpgradeAttached(truck, upgrade, upgrade_type, index);
        newUpgrade.iapIdent = -1;
        StoreObject(newUpgrade);
		
		int reqHp = FindTruckHorsePower(truck);
		
		if(reqHp > 1000) {
			GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("OWN1000"));
		}
		
		return true;
	}
	
	/// <summary>
	/// Picks the Result row with the highest results value. It returns the catalogue truck's own
	/// unlocked flag, not whether a TruckUnlocked row exists for it.
	/// </summary>
	public static bool FindLastTruckUsed(out TruckInfo result)
	{
		Result res = SIAQODB.Query<Result>().OrderByDescending(r => r.results).FirstOrDefault();
		
		if(res == null) {
			result = null;
			return false;
		}
		
		Truck(res.truck, out result);
		
		if(result != null) {
			return result.unlocked;
		}
		
		return false;		
	}
	
	/// <summary>
	/// First leaderboard row stored under this key.
	/// </summary>
	public static bool FindLeaderboardResult(string key, out LeaderboardResult result)
	{
		lock(_syncRoot) {
			result = SIAQODB.Query<LeaderboardResult>().Where(l => l.key == key).FirstOrDefault();
		}
		
		return result != null;
	}
	
	/// <summary>
	/// The row with the lowest OID is treated as the oldest.
	/// </summary>
	public static bool FindOldestLeaderboardResult(out LeaderboardResult result)
	{
		lock(_syncRoot) {
			result = SIAQODB.Query<LeaderboardResult>().OrderBy(l => l.OID).FirstOrDefault();
		}
		
		return result != null;
	}
	
	/// <summary>
	/// Sets difficulty by grid position. Position 0 gets 0. Positions 1–2 get 0.2, 3–5 get 0.5, 6–8
	/// get 0.7 and 9–11 get 1.0. prevDifficulty is the tier below. Positions from 12 on are left
	/// unchanged. The TruckInfo objects are changed in place.
	/// </summary>
	public static void SetDifficulties(ref TruckInfo[] competitors)
	{
        for (int i = 0; i < competitors.Length; i++)
        {
            if (i == 0)
            {
                competitors[i].difficulty = 0.0f;
                competitors[i].prevDifficulty = 0.0f;
            }

            else if (i < 3)
            {
                competitors[i].difficulty = 0.2f;
                competitors[i].prevDifficulty = 0.0f;
            }

            else if (i < 6)
            {
                competitors[i].difficulty = 0.5f;
                competitors[i].prevDifficulty = 0.2f;
            }

            else if (i < 9)
            {
                competitors[i].difficulty = 0.7f;
                competitors[i].prevDifficulty = 0.5f;
            }

            else if (i < 12)
            {
                competitors[i].difficulty = 1.0f;
                competitors[i].prevDifficulty = 0.7f;
            }
        }
	}
	
	/// <summary>
	/// Same position tiers as SetDifficulties, with smaller drag values: 0.05, 0.07, 0.1, 0.13 and
	/// 0.15. Each prevDifficulty is again the tier below.
	/// </summary>
	public static void SetDifficultiesDrag(ref TruckInfo[] competitors)
	{
        for (int i = 0; i < competitors.Length; i++)
        {
            if (i == 0)
            {
                competitors[i].difficulty = 0.05f;
                competitors[i].prevDifficulty = 0.0f;
            }

            else if (i < 3)
            {
                competitors[i].difficulty = 0.07f;
                competitors[i].prevDifficulty = 0.05f;
            }

            else if (i < 6)
            {
                competitors[i].difficulty = 0.1f;
                competitors[i].prevDifficulty = 0.07f;
            }

            else if (i < 9)
            {
                competitors[i].difficulty = 0.13f;
                competitors[i].prevDifficulty = 0.1f;
            }

            else if (i < 12)
            {
                competitors[i].difficulty = 0.15f;
                competitors[i].prevDifficulty = 0.13f;
            }
        }
	}
	
	/// <summary>
	/// Entrants for one results row, highest points first. The out value is null only when the
	/// table is empty. A non-empty table with no match gives an empty array and true.
	/// </summary>
	public static bool FindChampionshipEntrants(int results_oid, out ChampionshipEntrant[] results)
	{
		lock(_syncRoot) {
			if(SIAQODB.Count<ChampionshipEntrant>() > 0) {
				results = SIAQODB.Query<ChampionshipEntrant>().Where(c => c.results == results_oid).OrderByDescending(c => c.points).ToArray();
			}
			else {
				results = null;
			}
		}
		
		return results != null;
	}
	
	/// <summary>
	/// Each returned TruckInfo takes difficulty and prevDifficulty from the entrant with the same
	/// truck. First cannot fail, because every returned truck came from these entrants.
	/// </summary>
	public static bool FindChampionshipEntrants(int results_oid, out TruckInfo[] results)
	{
		lock(_syncRoot) {
			ChampionshipEntrant[] entrants = SIAQODB.Query<ChampionshipEntrant>().Where(c => c.results == results_oid).OrderByDescending(c => c.points).ToArray();
			
			if(entrants != null) {
				entrants = entrants.OrderByDescending(c => c.points).ToArray();
				Trucks(entrants, out results);
				// Trucks come back in catalogue order, so each one takes its own entrant's values.
				for(int i = 0; i < results.Length; i++)
				{
					int truck = results[i].OID;
					ChampionshipEntrant entrant = entrants.First(c => c.truck == truck);
					results[i].difficulty = entrant.difficulty;
					results[i].prevDifficulty = entrant.prevDifficulty;
				}
			}
			else {
				results = null;
			}
		}
		
		return results != null;
	}
	
	/// <summary>
	/// Like the overload above, but leaves out the player's truck. The out value is null when no
	/// other entrant is found.
	/// </summary>
	public static bool FindChampionshipEntrants(int results_oid, out TruckInfo[] results, TruckInfo profileTruck)
	{
		List<ChampionshipEntrant> otherEntrants = new List<ChampionshipEntrant>();
		
		lock(_syncRoot) {
			ChampionshipEntrant[] entrants = SIAQODB.Query<ChampionshipEntrant>().Where(c => c.results == results_oid).OrderByDescending(c => c.points).ToArray();
			
			if(entrants != null)
			{				
				entrants = entrants.OrderByDescending(c => c.points).ToArray();
			    
				foreach(ChampionshipEntrant c in entrants)
				{
					if(c.truck != profileTruck.OID)
					{
						otherEntrants.Add(c);
					}
				}
			}
			
			if(otherEntrants.Count != 0) {
				Trucks(otherEntrants.ToArray(), out results);
				for(int i = 0; i < results.Length; i++)
				{
					int truck = results[i].OID;
					ChampionshipEntrant entrant = otherEntrants.First(c => c.truck == truck);
					results[i].difficulty = entrant.difficulty;
					results[i].prevDifficulty = entrant.prevDifficulty;
				}
				
			}
			else {
				results = null;
			}
		}
		
		return results != null;
	}
	
	/// <summary>
	/// With includeUpgrades, truck 1 is returned unless both a truck unlock and an upgrade unlock
	/// exist. Without it, truck 1 is returned when no TruckUnlocked row exists.
	/// </summary>
	public static bool FindLastTruckPurchased(bool includeUpgrades, out TruckInfo result)
	{
		int purchased = 1;
		
		if(includeUpgrades) {
			
            TruckUnlocked truckPurchased = SIAQODB.Query<TruckUnlocked>().OrderByDescending(t => t.unlockTime).FirstOrDefault();
			UpgradeUnlocked upgradePurchased = null;
            upgradePurchased = SIAQODB.Query<UpgradeUnlocked>().OrderByDescending(u => u.unlockTime).FirstOrDefault();
			
			if(truckPurchased != null && upgradePurchased != null) {
				if(truckPurchased.unlockTime > upgradePurchased.unlockTime) {
					purchased = truckPurchased.truck; 
				}
				else {
					purchased = upgradePurchased.truck;
				}
			}
		}
		else
		{
			TruckUnlocked purchase = SIAQODB.Query<TruckUnlocked>().OrderByDescending(t => t.unlockTime).FirstOrDefault();
			if(purchase != null)
				purchased = purchase.truck;
		}
				
		Truck(purchased, out result);
		
		return result != null;
	}
	
	/// <summary>
	/// Keeps the best result per event and only ever raises it. For example, stored 1 and new 3
	/// gives 3, while a later 2 leaves 3. The record is stored on every call, including a newly
	/// created one.
	/// </summary>
	private static void SetChampionshipProgress(int championship_oid, int event_index, int result)
	{
		ChampionshipProgress cProgress = null;
		GetChampionshipProgress(championship_oid, out cProgress);
		
		if(result > cProgress.events[event_index])
		{
			cProgress.events[event_index] = result;
		}
		
		StoreObject(cProgress);
	}
	
	/// <summary>
	/// When no record exists, an unsaved zeroed one is returned, so the bool is always true.
	/// </summary>
	public static bool GetChampionshipProgress(int championship, out ChampionshipProgress result)
	{
        result = SIAQODB.Query<ChampionshipProgress>().Where(c => c.championship == championship).FirstOrDefault();
		
		if(result == null)
		{
			result = CreateChampionshipProgress(championship);
		}
		
		return result != null;
	}
	
	/// <summary>
	/// positions lists truck OIDs in finishing order. The player earns 3, 2 or 1 progress for a
	/// top-three finish on nextEvent, and nextEvent is incremented only after that. positions needs
	/// at least three entries unless the player is found earlier. The entrants table must not be
	/// empty: a null entrants array makes the loop below throw.
	/// </summary>
	public static bool AddChampionshipResults(ref ChampionshipResults results, int[] positions)
	{
		if(positions[0] == profile.truck)
		{
			SetChampionshipProgress(results.championship, results.nextEvent, 3);
		}
		else if(positions[1] == profile.truck)
		{
			SetChampionshipProgress(results.championship, results.nextEvent, 2);
		}
		else if(positions[2] == profile.truck)
		{
			SetChampionshipProgress(results.championship, results.nextEvent, 1);
		}
		
		results.nextEvent++;
		
		ChampionshipEntrant[] entrants;
		ChampionshipInfo championshipInfo;
		
		Championship(results.championship, out championshipInfo);
		FindChampionshipEntrants(results.OID, out entrants);
		
		int i = 0;
		
		foreach(int truck in positions)
		{
			foreach(ChampionshipEntrant entrant in entrants)
			{
				if(entrant.truck == truck)
				{
					// i advances only when a position matches an entrant, so points go out in
					// finishing order to matched trucks only. With points {10, 8, 6} and positions
					// {5, 2, 9}, truck 5 gets 10, 2 gets 8 and 9 gets 6. If no entrant matches 2,
					// truck 9 gets 8. The number of matches must not exceed championshipInfo.points.Length.
					entrant.points += championshipInfo.points[i];
					i++;
					StoreObject(entrant);
				}
			}
		}

		// Stores the results with the incremented nextEvent, after every entrant's points are
		// stored.
		StoreObject(results);
		
		return true;
	}

	/// <summary>
	/// Accepts the new result unless a stored run on this level has strictly more points. It then
	/// deletes every earlier run for the level and stores the new one. For example, with 900
	/// stored, a new 900 replaces it and returns true, while 850 returns false.
	/// </summary>
	public static bool SetFreestyleScore(FreestyleResult newResult)
	{		
		int level_oid = newResult.level;
		int level_points = newResult.points;
        FreestyleResult better = SIAQODB.Query<FreestyleResult>().Where(f => f.level == level_oid && f.points > level_points).FirstOrDefault();

		if(better == null)
		{
			FreestyleResult[] previous = SIAQODB.Query<FreestyleResult>().Where(f => f.level == level_oid).ToArray();
			
			if(previous != null)
			{
				foreach(FreestyleResult fs in previous)
				{
					SIAQODB.Delete(fs);
				}
			}
			
			StoreObject(newResult);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Scans the level's runs for the lowest splitTotal; on a tie the first row read is kept.
	/// </summary>
	public static bool GetDragScore(int level_oid, out DragResult result)
	{
		lock(_syncRoot) {
			DragResult[] previous = SIAQODB.Query<DragResult>().Where(d => d.level == level_oid).ToArray();
			result = null;
			
			if(previous != null)
			{
				foreach(DragResult r in previous)
				{
					if(result == null)
						result = r;
					else if(r.splitTotal < result.splitTotal)
						result = r;
				}
			}
		}
		
		return result != null;
	}

    /// <summary>
    /// Scans every stored result and keeps, for this level, each row scoring more than the best so
    /// far, starting from a new FreestyleResult. If the best still has 0 points, the result becomes
    /// null and false is returned.
    /// </summary>
    public static bool GetFreestyleScore(int level_oid, out FreestyleResult result)
    {
        FreestyleResult[] previous = SIAQODB.Query<FreestyleResult>().ToArray();
        result = new FreestyleResult();

        foreach (FreestyleResult r in previous)
        {
            if (r.points > result.points && r.level == level_oid)
            {
                result = r;
            }
        }

        if (result.points == 0) { result = null; }

        return result != null;
    }
	
	/// <summary>
	/// Ordered slowest first, by descending splitTotal.
	/// </summary>
	public static bool GetAllDragScores(out List<DragResult> result)
	{
		result = SIAQODB.Query<DragResult>().OrderByDescending(f => f.splitTotal).ToList();
		return result != null;
	}
	
	/// <summary>
	/// Ordered by points, highest first.
	/// </summary>
	public static bool GetAllFreeStyleScores(out List<FreestyleResult> result)
	{
		result = SIAQODB.Query<FreestyleResult>().OrderByDescending(f => f.points).ToList();
		return result != null;
	}
	
	/// <summary>
	/// The new run is stored even when it is slower. The earlier best is deleted only when the new
	/// run beats it, so slower runs build up until RepairDuplicates keeps the fastest per level.
	/// </summary>
	public static bool SetDragScore(DragResult newResult)
	{
		DragResult previous = null;
		newResult.OID = 0;
        previous = SIAQODB.Query<DragResult>().Where(d => d.level == newResult.level).OrderBy(d => d.splitTotal).FirstOrDefault();
		
		if(previous != null)
		{
			if(previous.splitTotal > newResult.splitTotal)
			{
				SIAQODB.Delete(previous);
			}
		}
		
		StoreObject(newResult);
		
		return true;
	}
	
	/// <summary>
	/// A championship counts as unfinished while its finished time is DateTime.MaxValue.
	/// </summary>
	public static bool FindUnfinishedChampionship(int championship_oid, out ChampionshipResults result)
	{
		lock(_syncRoot) {
			result = SIAQODB.Query<ChampionshipResults>().Where(r => r.finished == DateTime.MaxValue && r.championship == championship_oid).FirstOrDefault();
		}
		
		return result != null;
	}
	
	/// <summary>
	/// First catalogue championship with this OID.
	/// </summary>
	public static bool Championship(int championship_oid, out ChampionshipInfo result)
	{
		result = DatabaseAssets.AllChampionships.Where(r => r.OID == championship_oid).FirstOrDefault();
		return result != null;
	}
	
	/// <summary>
	/// Swallows any exception while closing. CloseExternal below lets it propagate. Neither clears
	/// the handle.
	/// </summary>
	public static void Close()
	{
		if(siaqodb != null) {
			try {
				siaqodb.Close();
			}
			catch {}
		}
	}
	
	public static void CloseExternal()
	{
		if(siaqodb != null)
            siaqodb.Close();
	}

	/// <summary>
	/// Forwards with iapIdent 0.
	/// </summary>
	public static bool SetUnlockedUpgradeSkipHorsePower(int truck, UpgradeInfo upgrade)
	{
		return SetUnlockedUpgradeSkipHorsePower(truck, upgrade, 0);
	}

    /// <summary>
    /// Stores the unlock without the OWN1000 horsepower check that the SetUnlockedUpgrade overloads
    /// run.
    /// </summary>
    public static bool SetUnlockedUpgradeSkipHorsePower(int truck, UpgradeInfo upgrade, int iapIdent)
    {
        int upgrade_oid = upgrade.OID;
        UpgradeUnlocked unlocked = new UpgradeUnlocked(truck, upgrade_oid, upgrade.type, upgrade.index);

        StoreObject(unlocked);

        return true;
    }

    public static bool SetUnlockedUpgrade(int truck, UpgradeInfo upgrade)
    {
        return SetUnlockedUpgrade(truck, upgrade, 0);
    }

    /// <summary>
    /// Stores the unlock with its iapIdent, then checks OWN1000. FindTruckHorsePower counts
    /// attached upgrades only, so an unlock alone changes that total only if the upgrade is also
    /// attached.
    /// </summary>
    public static bool SetUnlockedUpgrade(int truck, UpgradeInfo upgrade, int iapIdent)
    {
        int upgrade_oid = upgrade.OID;
        UpgradeUnlocked unlocked = new UpgradeUnlocked(truck, upgrade_oid, upgrade.type, upgrade.index);
        unlocked.iapIdent = iapIdent;

        StoreObject(unlocked);
		
		int reqHp = FindTruckHorsePower(truck);
		
		if(reqHp > 1000) {
			GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("OWN1000"));
		}
		
		return true;
	}


    /// <summary>
    /// Forwards with iapIdent 0; the five-argument overload stores the row and runs the same
    /// OWN1000 check.
    /// </summary>
    public static bool SetUnlockedUpgrade(int truck, int upgrade_oid, int upgrade_type, int upgrade_index)
    {
        return SetUnlockedUpgrade(truck, upgrade_oid, upgrade_type, upgrade_index, 0);
    }

    public static bool SetUnlockedUpgrade(int truck, int upgrade_oid, int upgrade_type, int upgrade_index, int iapIdent)
    {
        UpgradeUnlocked unlocked = new UpgradeUnlocked(truck, upgrade_oid, upgrade_type, upgrade_index);
        unlocked.iapIdent = iapIdent;
        StoreObject(unlocked);

        if (FindTruckHorsePower(truck) > 1000)
        {
            GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("OWN1000"));
        }

        return true;
    }
	
	public static bool SetUnlockedTruck(int truck) { return SetUnlockedTruck(truck, -1); }

    /// <summary>
    /// Stores one row per truck inside a bulk insert, flushing after each. Every row shares
    /// iapIdent, so RemoveIAPIdents can undo the batch together. unlockTime is the ToBinary value
    /// of a UTC time, so later unlocks compare larger. OWN5 is reported once five or more distinct
    /// trucks are unlocked.
    /// </summary>
    public static bool SetUnlockedTrucks(int[] trucks, int iapIdent)
    {
		SIAQODB.StartBulkInsert(new Type[] {typeof(TruckUnlocked)});
		
        for (int a = 0; a < trucks.Length; a++)
        {
            TruckUnlocked u = new TruckUnlocked();
            u.truck = trucks[a];
            u.unlockTime = DateTime.UtcNow.ToBinary();
            u.iapIdent = iapIdent;

            StoreObject(u);
			SIAQODB.Flush();
        }
		
		SIAQODB.EndBulkInsert(new Type[] {typeof(TruckUnlocked)});

        TruckInfo[] unlocked;
        if (FindUnlockedTrucks(out unlocked))
        {
			Debug.Log("Own5: " + unlocked.Length);
            if (unlocked.Length >= 5)
            {
                GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("OWN5"));
            }
        }

        return true;
    }

    /// <summary>
    /// Single-truck version of SetUnlockedTrucks, with the same OWN5 check but no bulk insert or
    /// flush.
    /// </summary>
    public static bool SetUnlockedTruck(int truck, int iapIdent)
    {
        TruckUnlocked t = new TruckUnlocked();
        t.truck = truck;
        t.unlockTime = DateTime.UtcNow.ToBinary();
        t.iapIdent = iapIdent;

        StoreObject(t);

        TruckInfo[] unlocked;
        if (FindUnlockedTrucks(out unlocked))
        {
            if (unlocked.Length >= 5)
            {
                GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("OWN5"));
            }
        }

        return true;
    }
	
	public static bool SetUnlockedTruckSkipHorsePower(int truck) { return SetUnlockedTruckSkipHorsePower(truck, -1); }

    /// <summary>
    /// Stores the unlock without the OWN5 check.
    /// </summary>
    public static bool SetUnlockedTruckSkipHorsePower(int truck, int iapIdent)
    {
        TruckUnlocked t = new TruckUnlocked();
        t.truck = truck;
        t.unlockTime = DateTime.UtcNow.ToBinary();
        t.iapIdent = iapIdent;

        StoreObject(t);

        return true;
    }

    /// <summary>
    /// True when the truck has an unlocked upgrade at index 4, of any type.
    /// </summary>
    public static bool HasFullPower(int truck)
    {
        UpgradeUnlocked unlocked = SIAQODB.Query<UpgradeUnlocked>().Where(u => u.index == 4 && u.truck == truck).FirstOrDefault();
        return unlocked != null;
    }
	
	public static bool SetUnlockedLevelSkipAchievement(int level) { return SetUnlockedLevelSkipAchievement(level, -1); }

    /// <summary>
    /// Stores a new unlock row without checking for an existing one and without the LEVELS
    /// achievement check.
    /// </summary>
    public static bool SetUnlockedLevelSkipAchievement(int level, int iapIdent)
    {
        LevelUnlocked l = new LevelUnlocked();
        l.level = level;
        l.iapIdent = iapIdent;

        StoreObject(l);

        return true;
    }

    /// <summary>
    /// Undoes one purchase. It deletes the trucks, levels and upgrade unlocks carrying the ident
    /// first, so the removed upgrade cannot be chosen again. For each attached row with the ident,
    /// it then attaches the highest remaining unlocked upgrade of that type; SetAttachedUpgrade
    /// deletes the old row. If no unlock remains, that attached row stays. The IAP is then marked
    /// unavailable.
    /// </summary>
    public static bool RemoveIAPIdents(int iapIdent)
    {
        TruckUnlocked[] iapTrucks = SIAQODB.Query<TruckUnlocked>().Where(t => t.iapIdent == iapIdent).ToArray();

        foreach (TruckUnlocked iap in iapTrucks)
        {
            SIAQODB.Delete(iap);
        }

        LevelUnlocked[] iapLevels = SIAQODB.Query<LevelUnlocked>().Where(t => t.iapIdent == iapIdent).ToArray();

        foreach (LevelUnlocked iap in iapLevels)
        {
            SIAQODB.Delete(iap);
        }

        UpgradeUnlocked[] iapUnlocked = SIAQODB.Query<UpgradeUnlocked>().Where(t => t.iapIdent == iapIdent).ToArray();

        foreach (UpgradeUnlocked iap in iapUnlocked)
        {
            SIAQODB.Delete(iap);
        }

        UpgradeAttached[] iapAttached = SIAQODB.Query<UpgradeAttached>().Where(t => t.iapIdent == iapIdent).ToArray();

        foreach(UpgradeAttached attached in iapAttached)
        {
            UpgradeUnlocked upgrade = SIAQODB.Query<UpgradeUnlocked>().Where(u => u.truck == attached.truck && u.type == attached.type).OrderByDescending(u => u.index).FirstOrDefault();

            if (upgrade != null)
            {
                UpgradeInfo upInfo;
                Upgrade(upgrade.upgrade, out upInfo);

                SetAttachedUpgrade(attached.truck, upInfo.OID, upInfo.type, upInfo.index);
            }
        }

        SetIAPAvailable(iapIdent, false);

        return true;
    }

    public static bool SetUnlockedLevel(int level) { return SetUnlockedLevel(level, -1); }

    /// <summary>
    /// Stores a new row even when the level is already unlocked. The return value is true only when
    /// no row for this level existed before this call.
    /// </summary>
    public static bool SetUnlockedLevel(int level, int iapIdent)
    {
        LevelUnlocked found = (from l in SIAQODB.Query<LevelUnlocked>()
                               where l.level == level
                               select l).FirstOrDefault();

        LevelUnlocked n = new LevelUnlocked(level);
        n.iapIdent = iapIdent;
        StoreObject(n);

        // The levels unlocked, each counted once, are compared with the catalogue.
        if (SIAQODB.Query<LevelUnlocked>().Select(l => l.level).Distinct().Count() == DatabaseAssets.AllLevels.Count)
        {
            GameModeMachine.Instance.NativePlatform.UnlockAchievement(Scoring.GetKey("LEVELS"));
        }

        return found == null;
    }
	
	/// <summary>
	/// First catalogue level with this OID.
	/// </summary>
	public static bool Level(int oid, out LevelInfo level)
	{
		level = DatabaseAssets.AllLevels.Where(li => li.OID == oid).FirstOrDefault();		
		return level != null;
	}
	
	/// <summary>
	/// Returns the cached array held in savedLevels, so callers share one array instance.
	/// </summary>
	public static bool Levels(out LevelInfo[] levels)
	{
        if (savedLevels == null)
        {
            savedLevels = DatabaseAssets.AllLevels.Select(li => li).ToArray();
        }

        levels = savedLevels;

		return levels != null;
	}
	
	/// <summary>
	/// Takes the first stored run for the level. It reports the best only while SetFreestyleScore
	/// or RepairDuplicates keep a single run per level.
	/// </summary>
	public static bool FindBestFreestyleResult(int level_oid, out FreestyleResult result)
	{
        result = SIAQODB.Query<FreestyleResult>().Where(f => f.level == level_oid).FirstOrDefault();
		return result != null;
	}

    /// <summary>
    /// Up to selectTop fastest runs of the round, by splitTotal ascending.
    /// </summary>
    public static bool FindBestDragResults(DragRound round, int selectTop, out DragResult[] results)
	{
        results = (from d in SIAQODB.Query<DragResult>()
                   where d.round == round.OID
                   orderby d.splitTotal
                   select d).Take(selectTop).ToArray();

		return results != null;
	}

    /// <summary>
    /// Among leader runs whose round equals the results OID, picks the one with the longest
    /// leadTime.
    /// </summary>
    public static bool FindLongestDragLead(DragResults results, out DragResult result)
	{
        result = (from d in SIAQODB.Query<DragResult>()
                  where d.round == results.OID && d.leader == true
                  orderby d.leadTime descending
                  select d).FirstOrDefault();

		return result != null;
	}

    /// <summary>
    /// Highest-scoring run within the results set.
    /// </summary>
    public static bool FindBestDragScore(DragResults results, out DragResult result)
	{
        result = (from d in SIAQODB.Query<DragResult>()
                  where d.results == results.OID
                  orderby d.score descending
                  select d).FirstOrDefault();

		return result != null;
	}

    /// <summary>
    /// Lowest splitTotal within the results set.
    /// </summary>
    public static bool FindFastestDrag(DragResults results, out DragResult result)
	{
        result = (from d in SIAQODB.Query<DragResult>()
                  where d.results == results.OID
                  orderby d.splitTotal
                  select d).FirstOrDefault();

		return result != null;
	}

    /// <summary>
    /// Fastest run of the FINAL round type within the results set.
    /// </summary>
    public static bool FindDragWinner(DragResults results, out DragResult result)
	{
        result = (from d in SIAQODB.Query<DragResult>()
                  where d.roundType == (int)GameEntities.FixtureRoundType.FINAL && d.results == results.OID
                  orderby d.splitTotal
                  select d).FirstOrDefault();

		return result != null;
	}

    /// <summary>
    /// Every run of the round, fastest first, with no limit.
    /// </summary>
    public static bool FindBestDragResults(DragRound round, out DragResult[] results)
	{
        results = (from d in SIAQODB.Query<DragResult>()
                   where d.round == round.OID
                   orderby d.splitTotal
                   select d).ToArray();

		return results != null;
	}

    /// <summary>
    /// Runs of this results set, highest points first.
    /// </summary>
    public static bool FindFreestyleResults(FreestyleResults freestyleResults, out FreestyleResult[] results)
	{
        int freestyle_oid = freestyleResults.OID;
        results = (from f in SIAQODB.Query<FreestyleResult>()
                   where f.results == freestyle_oid
                   orderby f.points descending
                   select f).ToArray();

		return results != null;
	}

    /// <summary>
    /// This truck's best run within the results set.
    /// </summary>
    public static bool FindFreestyleResult(int freestyleResults, int truck, out FreestyleResult result)
	{
        result = (from f in SIAQODB.Query<FreestyleResult>()
                  where f.results == freestyleResults && f.truck == truck
                  orderby f.points descending
                  select f).FirstOrDefault();

		return result != null;
	}

    /// <summary>
    /// First run matching round, truck and round type; the overload below drops the round-type
    /// test.
    /// </summary>
    public static bool FindDragResult(int round, FixtureRoundType round_type, int truck, out DragResult result)
	{
        result = SIAQODB.Query<DragResult>().Where(d => d.round == round && d.truck == truck && d.roundType == (int)round_type).FirstOrDefault();
				
		return result != null;
	}

    public static bool FindDragResult(int round, int truck, out DragResult result)
	{
        result = SIAQODB.Query<DragResult>().Where(d => d.round == round && d.truck == truck).FirstOrDefault();
				
		return result != null;
	}
	
	/// <summary>
	/// Starting values are cash 150000, truck 1 and level 1. One blank SystemProperty is stored per
	/// key, then sound 1, music 0.5, steering 0.5 and vibration on are stored for those same keys.
	/// The profile is stored again, the language is set, and the store is flushed. The flush uses
	/// the siaqodb field directly, so the handle must already be open.
	/// </summary>
	public static void NewProfile()
	{
		profile = new Profile();
		profile.name = "MyProfile";
		profile._cash = 150000;
		profile.truck = 1;
		profile.level = 1;
		StoreObject(profile);
		
		for(int i = 1; i < (int)SystemPropertyEnum.Count; i++)
		{
			SystemProperty sp = new SystemProperty();
			sp.OID = i;
			StoreObject(sp);
		}
		
		SystemProperty spSound = new SystemProperty();
		spSound.OID = (int)SystemPropertyEnum.SoundVolume;
		spSound.valFloat = 1f;
		StoreObject(spSound);
		
		SystemProperty spMusic = new SystemProperty();
		spMusic.OID = (int)SystemPropertyEnum.MusicVolume;
		spMusic.valFloat = 0.5f;
		StoreObject(spMusic);
		
		SystemProperty spSteer = new SystemProperty();
		spSteer.OID = (int)SystemPropertyEnum.SteeringSensitivty;
		spSteer.valFloat = 0.5f;
		StoreObject(spSteer);		
		
		SystemProperty spVibrate = new SystemProperty();
		spVibrate.OID = (int)SystemPropertyEnum.VibrationEnabled;
		spVibrate.valBool = true;
		StoreObject(spVibrate);
		
		StoreObject(profile);
		SetSystemProperty(SystemPropertyEnum.Language, Language.DefaultLanguage());
		
		siaqodb.Flush();
		Debug.Log("Creating new profile");
	}
	
	/// <summary>
	/// Pairs rows in OID order, as rows 0 and 1, then 2 and 3, and so on, keeping the faster of
	/// each pair; ties go to the second. For example, splits 10.2, 9.8, 11.0 and 11.5 give 9.8 and
	/// 11.0. An odd count gives null and false.
	/// </summary>
	public static bool FindBestDragResults1vs2(int round, out DragResult[] results)
	{
        DragResult[] res = SIAQODB.Query<DragResult>().Where(d => d.round == round).OrderBy(d => d.OID).ToArray();

        if ((res.Count() % 2) == 0)
        {
            List<DragResult> rows = res.ToList();
            List<DragResult> result = new List<DragResult>();

            for (int i = 0; i < res.Count(); i += 2)
            {
                if (rows[i].splitTotal < rows[i + 1].splitTotal)
                {
                    result.Add(rows[i]);
                }
                else
                {
                    result.Add(rows[i + 1]);
                }
            }
            results = result.ToArray();
        }
        else
        {
            results = null;
        }

        return results != null;
    }

    /// <summary>
    /// Fastest stored run on the level, by splitTotal ascending.
    /// </summary>
    public static bool FindBestDragResult(int level, out DragResult result)
    {
        result = (from d in SIAQODB.Query<DragResult>()
                  where d.level == level
                  orderby d.splitTotal
                  select d).FirstOrDefault();

        return result != null;
    }

    /// <summary>
    /// Sums the stored best score of every catalogue level; levels with no run add nothing, and the
    /// bool is always true.
    /// </summary>
    public static bool GetTotalFreestylePoints(out float points)
    {
        LevelInfo[] levels;
        FreestyleResult result = null;
        Levels(out levels);

        points = 0;
        foreach (LevelInfo l in levels)
        {
            if (FindBestFreestyleResult(l.OID, out result))
            {
                points += result.points;
            }
        }

        return true;
    }

    /// <summary>
    /// Sums each catalogue level's fastest split and multiplies by 1000. For example, 10.25 and 9.5
    /// give 19750. Levels with no run add nothing.
    /// </summary>
    public static bool GetTotalDragTime(out float time)
    {
        LevelInfo[] levels;
        DragResult result = null;
        Levels(out levels);

        time = 0;
        foreach (LevelInfo l in levels)
        {
            if (FindBestDragResult(l.OID, out result))
            {
                time += result.splitTotal;
            }
        }

        time *= 1000f;

        return true;
    }
}
