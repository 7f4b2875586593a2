/*
 * Runs the championship screen between events and at the end of a championship. The constructor
 * either resumes saved results, when their entrants (exactly 12) and the championship's events
 * load from Database, or creates and stores a new results record with entrants built from
 * Database.Trucks. Open builds the UI from that shared state. While events remain, it shows
 * standings and the next event and waits for Race or Back. Otherwise it shows the final position
 * and trophies and pays out the player's winnings. Starting a race hands the same results object
 * to a drag or freestyle mode.
 */
using System;
using UnityEngine;
using GameEntities;

public class GameModeChampionship : GameModeBase
{
    /// <summary>
    /// Shared with the event modes. Its nextEvent field selects which entry of events runs next.
    /// </summary>
    ChampionshipResults results;
    EventInfo[] events;
    ChampionshipEntrant[] entrants;
    UIChampionshipProgress progress;
    /// <summary>
    /// Counts entrants in array order in Open, so the player's position is their 1-based index in
    /// entrants.
    /// </summary>
    int pos = 0;
    int playerPos;

    public GameModeChampionship(ChampionshipInfo championship, ChampionshipResults savedResults = null)
    {
        events = new EventInfo[0];
        entrants = new ChampionshipEntrant[0];
        ChampionshipInfo.Current = championship;

        // Resuming needs every condition to hold. Any failed lookup or an entrant count other than
        // 12 falls through to a fresh championship.
        if (savedResults != null
            && Database.FindChampionshipEntrants(savedResults.OID, out entrants)
            && Database.Events(championship.OID, out events)
            && entrants.Length == 12)
        {
            results = savedResults;
            return;
        }

        TruckInfo[] trucks;
        TruckInfo playerTruck;
        Database.Truck(Database.Profile.truck, out playerTruck);
        Database.Trucks(11, true, playerTruck, out trucks);

        // The results record is stored before any entrant is created, since each entrant refers to
        // results.OID.
        results = new ChampionshipResults(championship.OID);
        Database.StoreObject(results);

        // Difficulties are adjusted here, before they are copied into the entrants below.
        Database.SetDifficulties(ref trucks);

        foreach (TruckInfo truck in trucks)
        {
            ChampionshipEntrant entrant = new ChampionshipEntrant(results.OID, truck.OID);
            entrant.points = 0;
            entrant.difficulty = truck.difficulty;
            entrant.prevDifficulty = truck.prevDifficulty;
            // The entrant whose truck matches the profile's truck is flagged as the player. Open
            // uses this flag to highlight that row.
            if (truck.OID == Database.Profile.truck)
            {
                entrant.isPlayer = true;
            }
            Database.StoreObject(entrant);
        }

        // Reloads entrants and events from the database, so both arrays hold the stored records
        // used by Open.
        Database.FindChampionshipEntrants(results.OID, out entrants);
        Database.Events(championship.OID, out events);
        Database.StoreObject(results);
    }

    public override void ManualUpdate (GameModeMachine m)
	{
        if (PlayerActions.Cancel.WasPressed)
        {
            GameModeMachine.Instance.Mode = new GameModeMainMenu(Database.Profile.truck);
        }
        // The bound check keeps Select from indexing past events once every event has been run.
        if (PlayerActions.Select.WasPressed && results.nextEvent < events.Length)
        {
            OnKeyDown(KeyCode.Return);
        }
    }

    public override void ManualFixedUpdate (GameModeMachine m)
	{

    }

    public override void Close (GameModeMachine m)
	{
        progress.winnings.Finish();
        UINews.Cancel();
        Generator.Trucks.ClearAll();
        Generator.Objects.ClearAllFromType("GameModeChampionship");
        Generator.UI.ClearAllFromType("GameModeChampionship");
	}

    public void RaceDelegate(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            progress.race.RemoveInputDelegate(new EZInputDelegate(this.RaceDelegate));
            SoundManager.Play("TAP");
            if (events[results.nextEvent].type == EventInfoType.Drag)
            {
                GameModeMachine.Instance.Mode = new GameModeDrag(events[results.nextEvent].level, results, false);
            }
            else
            {
                GameModeMachine.Instance.Mode = new GameModeFreestyle(events[results.nextEvent].level, results, false);
            }
        }
    }
    /// <summary>
    /// Performs the same switch as RaceDelegate when Return is passed. ManualUpdate calls it for
    /// the Select action.
    /// </summary>
    protected void OnKeyDown(KeyCode keyDownCode)
    {
        if (keyDownCode == KeyCode.Return)
        {
            progress.race.RemoveInputDelegate(new EZInputDelegate(this.RaceDelegate));
            SoundManager.Play("TAP");
            if (events[results.nextEvent].type == EventInfoType.Drag)
            {
                GameModeMachine.Instance.Mode = new GameModeDrag(events[results.nextEvent].level, results, false);
            }
            else
            {
                GameModeMachine.Instance.Mode = new GameModeFreestyle(events[results.nextEvent].level, results, false);
            }
        }
    }
    public override void Session()
    {
        // A static counter, so the count is shared by every game mode.
        GameModeBase.sessionVisit++;
    }

    public override void Open (GameModeMachine m)
	{
		ChampionshipProgress championshipProgress;

		Database.GetChampionshipProgress(ChampionshipInfo.Current.OID, out championshipProgress);

		progress = Generator.UI.CreateImmediate("ui_championship", "GameModeChampionship", "ui_championship", null, UICameraOrtho.Instance.transform.position, Quaternion.identity).GetComponent<UIChampionshipProgress>(); 

        // Championship numbers start at 1 and the material array at 0, so championship 1 uses
        // material 0.
        this.progress.championshipDisplay.material = this.progress.championshipMaterial[this.results.championship - 1];

        if (results.nextEvent < events.Length)
        {
            this.progress.endChampionship.Visibility = false;

            // Fixed at 12 rows, matching the entrant count the constructor requires when resuming.
            for (int i = 0; i < 12; i++)
            {
                TruckInfo truck;
                Database.Truck(entrants[i].truck, out truck);

                if(entrants[i].isPlayer)
                {
                    this.progress.names[i].renderer.material = this.progress.highlightTextMaterial;                    
                }

                this.progress.names[i].Text = truck.displayName;
                this.progress.points[i].Text = entrants[i].points.ToString();
            }
            

            results.truck = Database.Profile.truck;
            LevelInfo currentLevel;
            Database.Level(this.events[this.results.nextEvent].level, out currentLevel);

            // With nextEvent 0 and 5 events, this shows "1/5".
            this.progress.eventProgress.Text = (results.nextEvent + 1).ToString() + "/" + events.Length.ToString();
            Language.Update(this.progress.eventName, currentLevel.levelName);
            Language.Update(this.progress.eventType, events[results.nextEvent].type.ToString().ToUpper());
            // The "c0" format shows the first-place earnings as currency with no decimals.
            this.progress.event1stPlace.Text = currentLevel.positionEarnings[0].ToString("c0");
            this.progress.eventDisplay.material.mainTexture = (Texture2D)Resources.Load("Assets/Levels/" + Generator.UI.ScreenshotPath() + "/screenshot_" + currentLevel.prefab);

            this.progress.race.SetInputDelegate(new EZInputDelegate(this.RaceDelegate));
            this.progress.back.SetInputDelegate(new EZInputDelegate(this.BackDelegate));
        }
        else
        {
            this.progress.ladder.Visibility = false;

            foreach (SimpleSprite sprite in this.progress.championshipLogo)
            {
                sprite.Hide(true);
            }
            this.progress.championshipLogo[this.results.championship - 1].Hide(false);

            // For example, if the player's truck is the third entrant, pos becomes 3. The label
            // reads "3rd POSITION", and earnings index 2 is paid.
            foreach (ChampionshipEntrant entrant in this.entrants)
            {
                this.pos++;
                if (entrant.truck == Database.Profile.truck)
                {
                    this.progress.position.Text = this.pos.ToOrdinal() + " POSITION";
                    playerPos = pos;
                }
            }
            int trophySlot = 0;
            // All trophy slots are hidden first. Then one slot is filled and shown per completed
            // event, in order.
            foreach (UITrophy trophy in this.progress.trophies)
            {
                trophy.gameObject.SetActive(false);
            }
            foreach (int evt in championshipProgress.events)
            {
                this.progress.trophies[trophySlot].Set(evt);
                this.progress.trophies[trophySlot].gameObject.SetActive(true);
                trophySlot++;
            }

            // Cash is added and saved at once. The winnings widget below only animates the same
            // amount and multiplier.
            Database.Profile.AddCash(ChampionshipInfo.Current.positionEarnings[playerPos - 1] * Database.MultiplierCash());
            Database.Save();
            progress.winnings.cashFinished = this.CashFinished;
            this.progress.winnings.SetCash(ChampionshipInfo.Current.positionEarnings[playerPos - 1], Database.MultiplierCash());

            // This timestamp is persisted by the StoreObject call after the branch.
            this.results.finished = DateTime.Now;

            // The listener is on the whole pointer input, so any tap returns to the main menu with
            // this championship.
            UIManager.instance.AddMouseTouchPtrListener(new UIManager.PointerInfoDelegate(this.MainMenuDelegate));
        }

        Database.StoreObject(results);

        Database.Profile.championship = championshipProgress.championship;
        Database.Save();
        // Notifies the loaded callback only after results and profile have been saved.
        gameModeLoaded(0);
    }

    void CashFinished()
    {
    }

    public void MainMenuDelegate(POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundManager.Play("TAP");
            GameModeMachine.Instance.Mode = new GameModeMainMenu((LevelInfo)null, ChampionshipInfo.Current);
        }
    }

    public void BackDelegate(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundManager.Play("TAP");
            GameModeMachine.Instance.Mode = new GameModeMainMenu((LevelInfo)null, ChampionshipInfo.Current);
        }
    }

    public override void ManualGUI (GameModeMachine m)
	{
    }
}
