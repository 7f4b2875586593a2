/*
 * Builds the game's fixed catalogue in memory: Apply fills the five static lists, and within each
 * list the OIDs start at 1 and count up. Trucks come from the Truck helper, which tells in-app
 * trucks from cash ones by the name of their store product. Levels and championships get their
 * prize tables from Earnings, which scales one first prize by the place percentages. Events link
 * championships to levels by OID, so the event and level numbering must stay in step. The lists
 * are null until Apply runs, and each later call replaces them with new lists.
 */
using System.Collections.Generic;
using GameEntities;
using P = Store.PRODUCT_ID;

/// <summary>
/// The catalogue shipped with the game: trucks, upgrades, levels, championships and their events.
/// Apply builds it; Database reads it from here and never stores it.
/// </summary>
public static class DatabaseAssets
{
	/// <summary>
	/// Each list is added to in OID order with no gaps, so the entry with OID n sits at index n -
	/// 1.
	/// </summary>
	public static List<TruckInfo> AllTrucks;
	public static List<UpgradeInfo> AllUpgrades;
	public static List<LevelInfo> AllLevels;
	public static List<EventInfo> AllEvents;
	public static List<ChampionshipInfo> AllChampionships;

	/// <summary>
	/// Trucks not offered on Windows (Database.IsMobileTruck).
	/// </summary>
	public static int[] disallowedTrucksWindows = { 26, 27, 28, 29, 30 };

	/// <summary>
	/// Chassis for some of the in-app trucks only; every other truck gets the Truck helper's
	/// default chassis.
	/// </summary>
	const string Classic = "truck_classic";
	/// <summary>
	/// Levels must equal Championships times EventsPerChampionship (4 × 6 = 24), because each event
	/// takes its own OID as its level; with fewer levels, later events would name levels that are
	/// not in AllLevels.
	/// </summary>
	const int Levels = 24, Championships = 4, EventsPerChampionship = 6;

	/// <summary>
	/// Share of the first prize paid for each of the 12 places, in percent.
	/// </summary>
	static readonly int[] PlacePercent = { 100, 75, 60, 50, 40, 30, 25, 20, 15, 10, 5, 0 };
	/// <summary>
	/// Points for each of the 12 places, lined up with PlacePercent; every championship is handed
	/// this same array.
	/// </summary>
	static readonly int[] ChampionshipPoints = { 15, 12, 10, 8, 7, 6, 5, 4, 3, 2, 1, 0 };
	/// <summary>
	/// Horsepower an upgrade adds, by its index (0 is the stock part).
	/// </summary>
	static readonly int[] UpgradeHorsepower = { 0, 25, 50, 75, 100 };

	public static void Apply()
	{
		// Each TRUCK_ and UPGRADE_ product sells exactly one truck (its purchaseKey). TRUCK_
		// products are in-app trucks; an UPGRADE_ product sells a cash truck fully upgraded.
		AllTrucks = new List<TruckInfo> {
			Truck(1, "BIGFOOT FIRESTONE 2010", 25000, 308, P.UPGRADE_1),
			Truck(2, "RISLONE DEFENDER", 50000, 316, P.UPGRADE_2),
			Truck(3, "USA-1 2012", 75000, 324, P.UPGRADE_3),
			Truck(4, "BEARFOOT", 100000, 332, P.UPGRADE_4),
			Truck(5, "BIGFOOT #16", 125000, 340, P.UPGRADE_5),
			Truck(6, "SNAKEBITE 2004", 150000, 348, P.UPGRADE_6),
			Truck(7, "BIGFOOT SUMMIT", 175000, 356, P.UPGRADE_7),
			Truck(8, "ROCKSTAR", 200000, 364, P.UPGRADE_8),
			Truck(9, "BIGFOOT FIRESTONE 2007", 225000, 372, P.UPGRADE_9),
			Truck(10, "OUTBACK THUNDA", 250000, 380, P.UPGRADE_10),
			Truck(11, "WESTERN RENEGADE", 275000, 388, P.UPGRADE_11),
			Truck(12, "BIGFOOT ODYSSEY", 300000, 396, P.UPGRADE_12),
			Truck(13, "CAROLINA CRUSHER", 325000, 404, P.UPGRADE_13),
			Truck(14, "BIGFOOT MFWD", 350000, 412, P.UPGRADE_14),
			Truck(15, "MONSTER MAYHEM", 375000, 420, P.UPGRADE_15),
			Truck(16, "RAMPAGE", 400000, 428, P.UPGRADE_16),
			Truck(17, "BIGFOOT CFP", 425000, 436, P.UPGRADE_17),
			Truck(18, "CAPTAIN USA", 450000, 444, P.UPGRADE_18),
			Truck(19, "MONSTER PATROL", 475000, 452, P.UPGRADE_19),
			Truck(20, "BLACK WIDOW", 500000, 460, P.UPGRADE_20),
			Truck(21, "BIGFOOT #18", 525000, 468, P.UPGRADE_21),
			Truck(22, "SNAKEBITE 2009", 550000, 476, P.UPGRADE_22),
			Truck(23, "CALIFORNIA KID", 575000, 484, P.UPGRADE_23),
			Truck(24, "BOOGEY VAN", 600000, 492, P.UPGRADE_24),
			Truck(25, "WILDTHANG", 625000, 500, P.UPGRADE_25),
			Truck(26, "BIGFOOT #1", 0, 508, P.TRUCK_26, Classic),
			Truck(27, "USA-1 1970", 0, 516, P.TRUCK_27, Classic),
			Truck(28, "CAROLINA CRUSHER 1980", 0, 524, P.TRUCK_28, Classic),
			Truck(29, "USA-1 1980", 0, 532, P.TRUCK_29, Classic),
			Truck(30, "BEARFOOT 1980", 0, 540, P.TRUCK_30, Classic),
			Truck(31, "SPEED ENERGY", 775000, 548, P.UPGRADE_26),
			Truck(32, "VICOR", 800000, 556, P.UPGRADE_27),
			Truck(33, "BAD HABIT", 825000, 564, P.UPGRADE_28),
			Truck(34, "BIGFOOT #8", 850000, 572, P.UPGRADE_29),
			Truck(35, "BIGFOOT X TOUR", 875000, 580, P.UPGRADE_35),
			Truck(36, "RAPTORS RAMPAGE", 900000, 588, P.UPGRADE_36),
			Truck(37, "KRAZY TRAIN", 925000, 596, P.UPGRADE_37),
			Truck(38, "LUCAS OIL 2014", 950000, 604, P.UPGRADE_38),
			Truck(39, "BIGFOOT 25 YEARS", 975000, 612, P.UPGRADE_39),
			Truck(40, "WICKED", 1000000, 620, P.UPGRADE_40),
			Truck(41, "TORNADO", 1025000, 628, P.UPGRADE_41),
			Truck(42, "CONVICT", 1050000, 636, P.UPGRADE_42),
			Truck(43, "LIL' BULLY", 1075000, 644, P.UPGRADE_43),
			Truck(44, "MONSTER BEAR", 1100000, 652, P.UPGRADE_44),
			Truck(45, "SIR CRUSH-A-LOT", 1125000, 660, P.UPGRADE_45),
			Truck(46, "DEMOLITION DIVA", 1150000, 668, P.UPGRADE_46),
			Truck(47, "AFTERSHOCK", 1175000, 676, P.UPGRADE_47),
			Truck(48, "BLACK KNIGHT", 1200000, 684, P.UPGRADE_48),
			Truck(49, "VIRGINIA BEAST CLASSIC", 0, 692, P.TRUCK_49, Classic),
			Truck(50, "VIRGINIA BEAST", 0, 700, P.TRUCK_50),
			Truck(51, "USA-1 2015", 1275000, 708, P.UPGRADE_51),
			Truck(52, "RISLONE 2015", 1300000, 716, P.UPGRADE_52),
			Truck(53, "RISLONE 2014", 1325000, 724, P.UPGRADE_53),
			Truck(54, "BIGFOOT 5", 1350000, 732, P.UPGRADE_54),
			Truck(55, "SNAKEBITE 1996", 1375000, 740, P.UPGRADE_55),
			Truck(56, "WILDFOOT", 1400000, 748, P.UPGRADE_56),
			Truck(57, "BIGFOOT 15", 1425000, 756, P.UPGRADE_57),
			Truck(58, "TANTRUM", 1450000, 764, P.UPGRADE_58),
			Truck(59, "GRIM", 0, 772, P.TRUCK_59),
			Truck(60, "CRANIAC", 1500000, 780, P.UPGRADE_60),
			Truck(61, "XMAXX", 1525000, 788, P.UPGRADE_61),
			Truck(62, "SKULLY", 1550000, 796, P.UPGRADE_59)
		};

		// Listed by index, then type, so the index-0 upgrades come first in type order.
		AllUpgrades = new List<UpgradeInfo>();
		for (int index = 0; index < 5; index++)
		{
			for (int type = 0; type < 5; type++)
			{
				// For example, index 2 and type 3 give OID 2 × 5 + 3 + 1 = 14 and 50 horsepower;
				// only the five index-0 parts start unlocked.
				AllUpgrades.Add(new UpgradeInfo { OID = index * 5 + type + 1, type = type, index = index, horsepower = UpgradeHorsepower[index], unlocked = index == 0 });
			}
		}

		// Level n is the prefab level_0n and belongs to championship (n - 1) / 6 + 1.
		AllLevels = new List<LevelInfo>();
		for (int n = 1; n <= Levels; n++)
		{
			// Grows by 2500 a level: level 1 pays 10000 and level 24 pays 10000 + 2500 × 23 =
			// 67500.
			int firstPrize = 10000 + 2500 * (n - 1);
			// Traced for n = 7: championship 6 / 6 + 1 = 2, prefab "level_07" (D2 pads to two
			// digits), minSplit 2.35, 2.15 and 1.95, and each of the three awards 25000 / 10 =
			// 2500.
			AllLevels.Add(new LevelInfo {
				OID = n, championship = (n - 1) / EventsPerChampionship + 1, prefab = "level_" + n.ToString("D2"), levelName = "Level " + n,
				allowedTime = 60, minSplit = new float[] { 2.0f + 0.05f * n, 1.8f + 0.05f * n, 1.6f + 0.05f * n },
				minDragScore = 500, maxDragScore = 2500 + 100 * n, maxFreestyleScore = 50000 + 10000 * n,
				positionEarnings = Earnings(firstPrize), damageOffset = 0.5f, sponsorshipMultiplier = 0.05f,
				fastestDragAward = firstPrize / 10, longestLeadAward = firstPrize / 10, crowdFavouriteAward = firstPrize / 10 });
		}

		// Each championship races its own six levels, drag and freestyle in turn.
		AllChampionships = new List<ChampionshipInfo>();
		AllEvents = new List<EventInfo>();
		for (int c = 1; c <= Championships; c++)
		{
			// The first prize is 100000 × c, so championship 3 pays 300000 for first place and
			// 225000 for second.
			AllChampionships.Add(new ChampionshipInfo { OID = c, points = ChampionshipPoints, positionEarnings = Earnings(100000 * c) });
			for (int e = 0; e < EventsPerChampionship; e++)
			{
				// Traced for c = 2 and e = 3: OID 10 and level 10; since e is odd, the event is
				// Freestyle.
				int oid = (c - 1) * EventsPerChampionship + e + 1;
				AllEvents.Add(new EventInfo { OID = oid, championship = c, level = oid, type = e % 2 == 0 ? EventInfoType.Drag : EventInfoType.Freestyle });
			}
		}
	}

	static TruckInfo Truck(int oid, string name, int cost, int horsepower, P product, string chassis = "truck_modern")
	{
		// purchaseKey is the product's enum value, and isInApp hangs only on the TRUCK_ prefix of
		// its name, not on cost.
		return new TruckInfo { OID = oid, displayName = name, cost = cost, horsepower = horsepower, purchaseKey = (int)product, isInApp = product.ToString().StartsWith("TRUCK_"), chassis = chassis };
	}

	static int[] Earnings(int firstPrize)
	{
		int[] earnings = new int[PlacePercent.Length];
		for (int i = 0; i < earnings.Length; i++)
		{
			// Multiplies before dividing, so integer division truncates only once: 12500 × 75 /
			// 100 = 9375. The last place, at 0 percent, gets nothing.
			earnings[i] = firstPrize * PlacePercent[i] / 100;
		}
		return earnings;
	}
}
