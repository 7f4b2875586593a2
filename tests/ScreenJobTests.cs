/*
 * Drives the game's menu screens end to end through GameHarness: each test boots a fresh data
 * folder, taps controls by name, and waits on the game-mode machine before asserting on UI text,
 * database rows and the running mode. The helpers below share one pattern: act, then poll until
 * the mode has settled, because a tap often only queues a mode switch that loads over later
 * frames. Field reads private members by reflection where the screens expose no accessor. The news
 * test points GAME_VARS_URL at a local stub and restores it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameEntities;
using UnityEngine;
using Xunit;

/// <summary>
/// The screens the main menu opens: championship (11), garage (12), options (15), news (16),
/// leaderboards and achievements (17).
/// </summary>
public class ScreenJobTests
{
	/// <summary>A boot on a new data folder, with truck 1 bought.</summary>
	static void Boot()
	{
		// The buy asks for confirmation, so the yes tap has to follow in the same boot for truck 1
		// to end up bought.
		GameHarness.Boot();
		GameHarness.Tap("buyButton");
		GameHarness.Tap("confirm_yes");
	}

	static GameModeBase Mode { get { return GameHarness.Machine.Mode; } }

	/// <summary>
	/// Both conditions are needed: just after a tap the old mode can still be current while a
	/// switch is queued, so checking the mode type alone could pass too early.
	/// </summary>
	static bool Ready { get { return GameHarness.Machine.NextGameMode == null && !GameModeMachine.Loading; } }

	static void WaitFor<T>() where T : GameModeBase
	{
		// The limit 20 is handed to Until as it stands.
		GameHarness.Until(() => Mode is T && Ready, 20);
	}

	static bool Shown(string name)
	{
		// A control counts as shown only if it is active through all its parents, enabled and not
		// hidden. When several controls share a name, any one that qualifies is enough.
		return UnityEngine.Object.FindObjectsOfType<ControlBase>().Any(c => c.name == name && c.gameObject.activeInHierarchy && c.controlIsEnabled && !c.IsHidden());
	}

	static T Field<T>(object owner, string name)
	{
		// Looks up an instance field, public or not, on the runtime type. A wrong name makes
		// GetField return null and GetValue throw, and a wrong T fails the cast. Private fields
		// declared on a base class are not found this way.
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
	}

	/// <summary>Ends the running event from the pause menu, then taps on through the results to the garage.</summary>
	static void EndRunToGarage()
	{
		// At most 200 rounds of half a second, so about 100 seconds of game time. The loop stops
		// as soon as the garage is current and settled.
		for (int i = 0; i < 200 && !(Mode is GameModeGarage && Ready); i++)
		{
			// Taps only between mode switches. It prefers end_run when the pause menu is up,
			// otherwise opens pause. With neither shown it taps no named control, the same call
			// these tests use to move on through result screens.
			if (Ready)
				UIManager.Tap(Shown("end_run") ? "end_run" : Shown("ButtonPause") ? "ButtonPause" : null);
			GameHarness.Seconds(0.5f);
		}
		// A last wait, so the caller gets a settled garage even if the loop ran out of rounds.
		WaitFor<GameModeGarage>();
	}

	/// <summary>
	/// Each read searches the scene again, so it sees the screen as it is after a reload. It is
	/// null while no standings screen is loaded.
	/// </summary>
	static UIChampionshipProgress Standings { get { return (UIChampionshipProgress)UnityEngine.Object.FindObjectOfType(typeof(UIChampionshipProgress)); } }

	/// <summary>
	/// Does not wait for the mode. Callers either wait for it or first answer a confirm that the
	/// select can raise.
	/// </summary>
	static void OpenChampionship(string card)
	{
		GameHarness.Tap("main_championship");
		GameHarness.Tap(card);
		GameHarness.Tap("btnChampionshipSelect");
	}

	static SystemProperty Setting(Database.SystemPropertyEnum property)
	{
		SystemProperty value;
		// A missing property fails the test here, instead of returning an unset value.
		Assert.True(Database.GetSystemProperty(property, out value));
		return value;
	}

	/// <summary>The checkout's folder, wherever the tests were built.</summary>
	static string Repository([System.Runtime.CompilerServices.CallerFilePath] string file = "")
	{
		// file is the caller's source path. Going up two folders turns
		// <checkout>/tests/ScreenJobTests.cs into <checkout>/tests and then <checkout>.
		return Path.GetDirectoryName(Path.GetDirectoryName(file));
	}

	[Fact]
	public void Championship_PickedSeasonRunsItsEventsScoresThemAndPaysThePlaceAtTheEnd()
	{
		Boot();
		TruckInfo truck = Generator.Trucks.PlayerTruck.TruckInfo;
		GameHarness.Tap("main_championship");
		UIChampionship cards = MainMenu.Instance.championship;
		Assert.True(cards.Visibility);
		GameHarness.Tap("championship_3");
		// Card names count from 1 and the selection from 0, so championship_3 selects index 2, and
		// RightArrow moves it to 3.
		Assert.Equal(2, cards.selected.Value);
		GameHarness.Key(KeyCode.RightArrow);
		Assert.Equal(3, cards.selected.Value);
		GameHarness.Tap("championship_1");
		GameHarness.Tap("btnChampionshipSelect");
		WaitFor<GameModeChampionship>();
		Assert.Equal(1, ChampionshipInfo.Current.OID);
		// Twelve entrants, each with a different name.
		Assert.Equal(12, Standings.names.Select(n => n.Text).Distinct().Count());
		Assert.Contains(truck.displayName, Standings.names.Select(n => n.Text));
		Assert.All(Standings.points, p => Assert.Equal("0", p.Text));
		LevelInfo first;
		Database.Level(1, out first);
		// The "c0" format gives the currency form with no decimals.
		Assert.Equal(first.positionEarnings[0].ToString("c0"), Standings.event1stPlace.Text);

		int cash = 0;
		// Six events alternate: even e is a drag event, odd e a freestyle one, and event e is
		// level e+1.
		for (int e = 0; e < 6; e++)
		{
			Assert.Equal((e + 1) + "/6", Standings.eventProgress.Text);
			Assert.Equal(e % 2 == 0 ? "DRAG" : "FREESTYLE", Standings.eventType.Text);
			ChampionshipResults results;
			Assert.True(Database.FindUnfinishedChampionship(1, out results));
			// The database is edited before race is tapped, so the last event's scoring and the
			// final standings start from these rows.
			if (e == 5)
			{
				// The player is given the lead and a win in the third event before the last one.
				ChampionshipEntrant[] entrants;
				Database.FindChampionshipEntrants(results.OID, out entrants);
				ChampionshipEntrant player = entrants.Single(x => x.isPlayer);
				player.points = 500;
				Database.StoreObject(player);
				ChampionshipProgress progress;
				Database.GetChampionshipProgress(1, out progress);
				progress.events[2] = 3;
				Database.StoreObject(progress);
			}
			GameHarness.Tap("race");
			// Also waits for the player's truck to exist, since the event mode can be current
			// before its truck is spawned.
			GameHarness.Until(() => !(Mode is GameModeChampionship) && Ready && Generator.Trucks.PlayerTruck != null, 20);
			Assert.IsType(e % 2 == 0 ? typeof(GameModeDrag) : typeof(GameModeFreestyle), Mode);
			Assert.Equal(e + 1, LevelInfo.CurrentOID);
			CarController eventTruck = Generator.Trucks.PlayerTruck;
			EndRunToGarage();
			Assert.Same(eventTruck, Generator.Trucks.PlayerTruck);
			// Taken after each event's garage but before returning to the standings. After the
			// loop it is the balance just before the season-end payout.
			cash = Database.Profile.cash;
			GameHarness.Tap("garage_back");
			WaitFor<GameModeChampionship>();
			if (e == 0)
			{
				// The first event's points are shown highest first; the player, out in qualifying, has none.
				int[] points = Standings.points.Select(p => int.Parse(p.Text)).ToArray();
				// The points shown add up to the championship's whole points table, with nothing
				// lost or added on the screen.
				Assert.Equal(ChampionshipInfo.Current.points.Sum(), points.Sum());
				Assert.Equal(points.OrderByDescending(p => p), points);
				// Sorted highest first with no points, the player is last, at index 11 of the 12
				// names.
				Assert.Equal(truck.displayName, Standings.names[11].Text);
			}
		}

		Assert.Equal("1st POSITION", Standings.position.Text);
		int prize = ChampionshipInfo.Current.positionEarnings[0];
		// With a multiplier of 1 the prize is paid unscaled. For example, a prize of 50000 on a
		// balance of 10000 must leave 60000.
		Assert.Equal(1, Database.MultiplierCash());
		Assert.Equal(cash + prize, Database.Profile.cash);
		// The winnings label is checked only after a wait of 1.5 seconds, and must then show the
		// full prize in the "$#,##0" format.
		GameHarness.Seconds(1.5f);
		Assert.Equal(prize.ToString("$#,##0"), Standings.winnings.GetComponent<SpriteText>().Text);
		Assert.Equal(6, Standings.trophies.Count(t => t.gameObject.activeSelf));
		// Only the event whose result was set before the last race shows gold. Its neighbour at
		// index 1 does not.
		Assert.True(Standings.trophies[2].gold.activeSelf);
		Assert.False(Standings.trophies[1].gold.activeSelf);
		ChampionshipResults none;
		Assert.False(Database.FindUnfinishedChampionship(1, out none));
		// With no event left, Return starts nothing.
		Assert.DoesNotContain("Exception", GameHarness.Log(() => GameHarness.Key(KeyCode.Return)));
		Assert.IsType<GameModeChampionship>(Mode);
		GameHarness.Tap(null);
		WaitFor<GameModeMainMenu>();
	}

	[Fact]
	public void Championship_ResumesTheUnfinishedSeason_AndAsksWhenTheTruckChanged()
	{
		Boot();
		OpenChampionship("championship_2");
		WaitFor<GameModeChampionship>();
		Assert.Equal(2, ChampionshipInfo.Current.OID);
		// Return starts the next event from the standings, in the same way as tapping race.
		GameHarness.Key(KeyCode.Return);
		EndRunToGarage();
		GameHarness.Tap("garage_back");
		WaitFor<GameModeChampionship>();
		GameHarness.Tap("back");
		WaitFor<GameModeMainMenu>();
		// The picker opens on the championship last played.
		Assert.Equal(1, MainMenu.Instance.championship.selected.Value);

		// The same truck goes straight back to the season where it was left.
		OpenChampionship("championship_2");
		WaitFor<GameModeChampionship>();
		Assert.Equal("2/6", Standings.eventProgress.Text);
		GameHarness.Tap("back");
		WaitFor<GameModeMainMenu>();

		// Another truck is asked about: continue keeps the old truck and the season.
		GameHarness.Tap("btnNext");
		GameHarness.Tap("buyButton");
		GameHarness.Tap("confirm_yes");
		Assert.Equal(2, Database.Profile.truck);
		OpenChampionship("championship_2");
		// The season was started with truck 1, so opening it with truck 2 raises a confirm instead
		// of loading.
		Assert.True(UIConfirm.Instance.Visibility);
		// Yes keeps the season and puts truck 1 back on the profile.
		GameHarness.Tap("confirm_yes");
		WaitFor<GameModeChampionship>();
		Assert.Equal(1, Database.Profile.truck);
		Assert.Equal("2/6", Standings.eventProgress.Text);
		GameHarness.Tap("back");
		WaitFor<GameModeMainMenu>();

		// Starting over ends the old season and starts a new one with the new truck.
		GameHarness.Tap("btnNext");
		Assert.Equal(2, Database.Profile.truck);
		ChampionshipResults old;
		Database.FindUnfinishedChampionship(2, out old);
		OpenChampionship("championship_2");
		// No closes the old season. The new one starts at 1/6 under a different OID.
		GameHarness.Tap("confirm_no");
		WaitFor<GameModeChampionship>();
		Assert.Equal("1/6", Standings.eventProgress.Text);
		ChampionshipResults now;
		Assert.True(Database.FindUnfinishedChampionship(2, out now));
		Assert.NotEqual(old.OID, now.OID);
		TruckInfo truck2;
		Database.Truck(2, out truck2);
		Assert.Contains(truck2.displayName, Standings.names.Select(n => n.Text));
	}

	[Fact]
	public void Championship_FreestyleWinNamesTheLevelItUnlocks()
	{
		Boot();
		OpenChampionship("championship_1");
		WaitFor<GameModeChampionship>();
		ChampionshipResults results;
		Database.FindUnfinishedChampionship(1, out results);
		// Enters freestyle on level 1 directly, tied to the open season's results, without racing
		// the earlier events.
		GameHarness.Enter(new GameModeFreestyle(1, results, false));
		GameHarness.Tap(null);
		// Full throttle and half right steering are held until the run reaches its screenshot
		// state, within a limit of 70.
		Input.SetAxis("Vertical", 1);
		Input.SetAxis("Horizontal", 0.5f);
		GameHarness.Until(() => GameModeFreestyle.State == GameModeFreestyle.GameModeFreestyleState.Screenshot, 70);
		GameHarness.Tap("back");
		// Back leaves the screenshot, and the score must start adding within a limit of 2.
		GameHarness.Until(() => GameModeFreestyle.State == GameModeFreestyle.GameModeFreestyleState.AddingScore, 2);
		GameHarness.Tap(null);
		Assert.Equal("Level 2 Unlocked!", UIConfirm.Instance.titleText.Text);
	}

	[Fact]
	public void Garage_ShowsTheProfileTruck_AnswersTheOffer_AndLeadsBackToTheMainMenu()
	{
		Boot();
		GameHarness.Tap("main_garage");
		WaitFor<GameModeGarage>();
		Assert.Equal(Database.Profile.truck, Generator.Trucks.PlayerTruck.TruckInfo.OID);
		UIPurchaseEverything offer = (UIPurchaseEverything)UnityEngine.Object.FindObjectOfType(typeof(UIPurchaseEverything));
		Assert.False(offer.Visibility);

		// Escape takes the offer down first; the garage stays.
		GameHarness.Tap("garage_unlock");
		// The offer becomes the front menu, so it takes the next Escape.
		Assert.Same(offer, Menu.Front);
		GameHarness.Key(KeyCode.Escape);
		Assert.False(offer.Visibility);
		Assert.IsType<GameModeGarage>(Mode);

		// Unpaid, the offer closes and stays on sale, with no wait message left up.
		GameHarness.Tap("garage_unlock");
		// No payment was arranged for this purchase, so the store answers unpaid.
		GameHarness.Tap("offer_buy");
		GameHarness.Frames(5);
		Assert.False(offer.Visibility);
		Assert.False(UIConfirmInfo.Instance.Visibility);
		Assert.True(Shown("garage_unlock"));

		// Paid (the store's answer; the grant itself is the store's job), the button goes and the player is told.
		((GameModeGarage)Mode).InAppPurchased(Store.StoreResultEnum.Success, null);
		Assert.False(Shown("garage_unlock"));
		Assert.Equal("Unlock Everything", UIConfirm.Instance.titleText.Text);
		GameHarness.Tap("confirm_ok");

		// With nothing else in front, Escape leaves the garage.
		GameHarness.Key(KeyCode.Escape);
		WaitFor<GameModeMainMenu>();
	}

	[Fact]
	public void Options_SetControlsSoundAndPerformance_RateAndRestore()
	{
		Boot();
		GameHarness.Tap("options");
		Assert.Same(UIOptions.Instance, Menu.Front);

		// Controls: the type picked, vibration and sensitivity are kept.
		GameHarness.Tap("controls");
		UIControls controls = (UIControls)UnityEngine.Object.FindObjectOfType(typeof(UIControls));
		// The control type's label is the "title" child of the changeType button.
		SpriteText type = Field<UIButton3D>(controls, "changeType").transform.Find("title").GetComponent<SpriteText>();
		Assert.Equal("TAP", type.Text);
		GameHarness.Tap("off");
		GameHarness.Tap("type");
		// Picking joystick changes steering only; throttle stays on tap.
		GameHarness.Tap("joystick");
		Assert.Equal("JOYSTICK", type.Text);
		Assert.Equal((int)InputMode.Joystick, Setting(Database.SystemPropertyEnum.SteeringMode).valInt);
		Assert.Equal((int)InputMode.Tap, Setting(Database.SystemPropertyEnum.ThrottleMode).valInt);
		Assert.False(Setting(Database.SystemPropertyEnum.VibrationEnabled).valBool);
		// Setting the slider directly skips the touch handling. The stored value is read after
		// back.
		Field<UISlider>(controls, "sensitivity").Value = 0.8f;
		GameHarness.Tap("back");
		Assert.Equal(0.8f, Setting(Database.SystemPropertyEnum.SteeringSensitivty).valFloat);
		Assert.Same(UIOptions.Instance, Menu.Front);

		// Sound: the sliders set the volumes; skip plays the next track and shows its title.
		GameHarness.Tap("sound");
		UISound sound = UISound.instance;
		Field<UISlider>(sound, "musicSlider").Value = 0.3f;
		Field<UISlider>(sound, "soundSlider").Value = 0.6f;
		Assert.Equal(0.3f, SoundManager.MusicVolume);
		Assert.Equal(0.6f, Setting(Database.SystemPropertyEnum.SoundVolume).valFloat);
		GameHarness.Tap("skip_track");
		Assert.NotEqual(string.Empty, Field<SpriteText>(sound, "track").Text);
		GameHarness.Tap("back");

		// Performance: a changed slider is applied after a yes, and the main menu is rebuilt.
		GameHarness.Tap("performance");
		UIPerformance performance = (UIPerformance)UnityEngine.Object.FindObjectOfType(typeof(UIPerformance));
		Field<UISlider>(performance, "shadowQuality").Value = 0f;
		Field<UISlider>(performance, "decalsQuality").Value = 0f;
		// Gives the screen 0.2 seconds to refresh its labels. Until apply, the running quality is
		// unchanged.
		GameHarness.Seconds(0.2f);
		Assert.Equal("Off", Field<SpriteText>(performance, "shadowText").Text);
		Assert.NotEqual(Quality.ShadowQuality.Off, Quality.Shadow);
		// Kept to prove that apply rebuilds the main menu as a new instance.
		MainMenu before = MainMenu.Instance;
		GameHarness.Tap("apply");
		GameHarness.Tap("confirm_yes");
		WaitFor<GameModeMainMenu>();
		Assert.Equal(Quality.ShadowQuality.Off, Quality.Shadow);
		Assert.Equal(Quality.DecalsQuality.Off, Quality.Decals);
		// Shadows off must also reach the engine, as a shadow distance of 0.
		Assert.Equal(0f, QualitySettings.shadowDistance);
		Assert.NotSame(before, MainMenu.Instance);

		// Rate opens the rating page; restore asks the store for what was bought.
		GameHarness.Tap("options");
		// The link opens the Android rating page, seen as a log line.
		Assert.Contains("Application.OpenURL: " + GameVars.RateURLAndroid, GameHarness.Log(() => GameHarness.Tap("rate")));
		GameHarness.Tap("options");
		// Five frames let the store answer the restore before the log is checked.
		Assert.Contains("Product List Received", GameHarness.Log(() => { GameHarness.Tap("restore"); GameHarness.Frames(5); }));
		Assert.False(UIOptions.Instance.Visibility);
	}

	[Fact]
	public void News_ShowsTheServersNews_OpensItsLink_AndTellsWhenItCannotBeHad()
	{
		// Saved so the finally block can put the variable back for other tests.
		string address = Environment.GetEnvironmentVariable("GAME_VARS_URL");
		try
		{
			// A file URI to the stub values in the checkout lets the boot read news without a
			// network.
			string served = new Uri(Path.Combine(Repository(), "stubs", "GameServer", "gamevars.txt")).AbsoluteUri;
			Environment.SetEnvironmentVariable("GAME_VARS_URL", served);
			Boot();
			GameHarness.Tap("news");
			UINews news = UINews.Instance;
			Assert.True(news.Visibility);
			Assert.Equal(GameVars.NewsValue("title"), Field<SpriteText>(news, "title").Text);
			Assert.Equal(GameVars.NewsValue("content"), Field<SpriteText>(news, "content").Text);
			Assert.Equal(GameVars.NewsValue("link_title"), Field<SpriteText>(news, "linkname").Text);
			Assert.NotEqual(string.Empty, GameVars.NewsValue("content"));
			// Waits for the picture to load, then expects a texture wider than 2 pixels.
			GameHarness.Until(() => Field<bool>(news, "gotTexture"), 2);
			Assert.True(Field<Renderer>(news, "texture").material.mainTexture.width > 2);

			Assert.Contains("Application.OpenURL: " + GameVars.NewsValue("link"), GameHarness.Log(() => GameHarness.Tap("link")));
			Assert.False(news.Visibility);
			GameHarness.Tap("news");
			GameHarness.Tap("back");
			Assert.False(news.Visibility);

			// A failed read of the server's values (the main menu reads them when it opens) says so.
			Environment.SetEnvironmentVariable("GAME_VARS_URL", "file://" + Path.Combine(Path.GetTempPath(), "no-such-gamevars.txt"));
			// The main menu reads the values when it opens, so it is entered again to read the
			// missing file.
			GameHarness.Enter(new GameModeMainMenu(Database.Profile.truck));
			GameHarness.Frames(5);
			Assert.Equal("Sorry, news is unavailable at the moment.", Field<SpriteText>(news, "content").Text);
			Assert.Equal(string.Empty, Field<SpriteText>(news, "linkname").Text);

			// A page destroyed (as on a scene change) is left alone by later news.
			UnityEngine.Object.Destroy(news.gameObject);
			GameHarness.Frames(1);
			Environment.SetEnvironmentVariable("GAME_VARS_URL", served);
			GameVars.Retrieve();
			GameHarness.Frames(5);
			// The destroyed page still shows the failure text, so the good values read afterwards
			// were not written into it.
			Assert.Equal("Sorry, news is unavailable at the moment.", Field<SpriteText>(news, "content").Text);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_VARS_URL", address);
		}
	}

	[Fact]
	public void LeaderboardsAndAchievements_ShownForTheSignedInPlayer_NotWhenSignedOut()
	{
		Boot();
		NativePlatform platform = GameHarness.Machine.NativePlatform;
		Assert.True(platform.IsLoggedIn);
		// Both taps are captured in one log.
		string shown = GameHarness.Log(() => { GameHarness.Tap("leaderboard"); GameHarness.Tap("achievements"); });
		Assert.Contains("PlayGames: leaderboards screen", shown);
		Assert.Contains("PlayGames: achievements screen", shown);
		// Unhiding reveals an achievement without completing it.
		platform.UnhideAchievement("firstrepair");
		// The achievement is revealed at progress 0.
		Assert.Equal(0, GooglePlayGames.PlayGamesPlatform.Instance.Progress["firstrepair"]);

		// Signed out, nothing is shown or reported.
		var scores = GooglePlayGames.PlayGamesPlatform.Instance.Scores;
		// Kept to show that a score submitted while signed out adds nothing.
		int before = scores.Count;
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		Assert.DoesNotContain("PlayGames:", GameHarness.Log(() =>
		{
			platform.ShowLeaderboards();
			platform.SubmitScore("drag_1", 1);
			platform.UnlockAchievement("own5");
		}));
		Assert.Equal(before, scores.Count);

		// Game Center: friends loaded are user profiles; not yet loaded, the list is null.
		NativePlatformApple apple = new NativePlatformApple();
		PropertyInfo friends = typeof(UnityEngine.SocialPlatforms.LocalUser).GetProperty("friends");
		// Fills the local user's friends by reflection with one profile whose name and id are
		// known.
		friends.SetValue(Social.localUser, new[] { new UnityEngine.SocialPlatforms.UserProfile { userName = "Pal", id = "pal" } });
		Assert.Equal("Pal", apple.GetFriend("pal").firstName);
		Assert.Equal("pal", apple.GetFriends().Single().id);
		friends.SetValue(Social.localUser, null);
		Assert.Null(apple.GetFriends());
		// Puts Play Games back as the active social platform for later tests.
		Social.Active = GooglePlayGames.PlayGamesPlatform.Instance;
	}
}
