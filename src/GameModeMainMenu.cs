/*
 * Runs the main menu game mode. Open builds the menu UI, an orbiting showroom camera around a
 * pivot and the first truck, and wires up the button, swipe and store handlers; Close removes all
 * of them. The static state picks which carousel (trucks, levels or championships) the Next/Prev
 * buttons, keys and swipes move. MenuButton switches screens by changing panel visibility and
 * swapping the Next/Prev delegates. Truck and level lists come from Database, and their unlocked
 * subsets decide whether the buy panel, a grayscale screenshot or a locked prompt appears. Store
 * purchases come back through callbacks that reload the lists and redraw the statistics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEntities;

public class GameModeMainMenu : GameModeBase
{
    /// <summary>
    /// Static, so the current screen is shared by all instances. Open resets it to Truck and
    /// MenuButton changes it. OnKeyDowns, OnSwipe, Refresh and RemoveAdsShow all branch on it.
    /// </summary>
    public static GameModeMainMenuState state;

    /// <summary>
    /// Full truck catalogue from Database.TrucksMobile. selectedTruck indexes this array, not the
    /// unlocked one.
    /// </summary>
    GameEntities.TruckInfo[] truckList;
    /// <summary>
    /// Unlocked subset, used only for Contains tests that decide whether the selected truck can be
    /// driven or must be bought.
    /// </summary>
    GameEntities.TruckInfo[] truckListUnlocked;
    /// <summary>
    /// All levels. selectedLevel indexes this array, and the OIDs of its entries are what the event
    /// modes receive.
    /// </summary>
    GameEntities.LevelInfo[] levelList;
    /// <summary>
    /// Unlocked levels, tested with Contains to choose the shader, the unlock button and whether
    /// events may start.
    /// </summary>
    GameEntities.LevelInfo[] levelListUnlocked;

    /// <summary>
    /// Index cursor into truckList. LoadTrucks rebuilds it with range 0..Length-1, and GotoTruck
    /// moves it through PeekNext/PeekPrevious.
    /// </summary>
    lint selectedTruck;
    /// <summary>
    /// Index cursor into levelList. LoadLevels creates it only when it is null, while LoadIntoLevel
    /// always replaces it.
    /// </summary>
    lint selectedLevel;
    LevelDisplay currentDisplayLevel;

    GameObject pivot;
    /// <summary>
    /// Found in the scene by Open with FindObjectOfType, so it stays null if the scene has none.
    /// </summary>
    public CameraPivotChampionship championshipPivot;
    /// <summary>
    /// Truck camera pose saved when the championship screen opens, just before that camera is
    /// disabled.
    /// </summary>
    public Vector3 cameraRotatePosition;
    public Quaternion cameraRotateRotation;

    CameraRotate cameraRotate;
    /// <summary>
    /// World position the selected truck slides to. TruckLoaded subtracts truckOffset, so the
    /// truck's Base, not its root, ends up at this height.
    /// </summary>
    Vector3 truckTarget = new Vector3(-25.97f, -1.908f, -4.19f);
    Vector3 truckOffset;

    /// <summary>
    /// Every constructor sets this, so it points to the most recently built menu mode even before
    /// Open runs.
    /// </summary>
    public static GameModeMainMenu Instance;
    /// <summary>
    /// Time.time of the last level or championship change. Both carousels share it, so one 0.1 s
    /// debounce covers them.
    /// </summary>
    float lastChange;
   

    /// <summary>
    /// results, championShip and oldTruck are fields because SelectChampionship fills them and the
    /// ResumeChampionship confirm callback reads them later.
    /// </summary>
    GameEntities.ChampionshipResults results;
    GameEntities.ChampionshipInfo championShip;
    GameEntities.TruckInfo oldTruck;
    /// <summary>
    /// Handle to the coroutine started in Open, kept so Close can stop that same loop.
    /// </summary>
    Coroutine removeAdsLoop;

    public GameModeMainMenu(int OID)
    {
        Instance = this;
    }

    /// <summary>
    /// Also sets LevelInfo.Current, which makes Open call LoadIntoLevel and start the level
    /// carousel on that level.
    /// </summary>
    public GameModeMainMenu(int OID, GameEntities.LevelInfo level, GameEntities.ChampionshipInfo championship)
    {
        Instance = this;
        GameEntities.LevelInfo.Current = level;
    }

    /// <summary>
    /// Same effect as the three-argument form: Current is set before Open runs.
    /// </summary>
    public GameModeMainMenu(GameEntities.LevelInfo level, GameEntities.ChampionshipInfo championship)
    {
        Instance = this;
        GameEntities.LevelInfo.Current = level;
    }

    public string newsContent;
    public string newsTarget;
    public string newsTargetName;

    /// <summary>
    /// Static flag shared by all instances. It stays false until the first Open finishes, so the
    /// GRIM prompt is skipped on that first Open and offered on later ones.
    /// </summary>
    static bool firstLoad = false;

    private bool AttemptMultiplayer;

    /// <summary>
    /// Time.time of the last accepted swipe. OnSwipe ignores swipes that come less than a second
    /// after it.
    /// </summary>
    float lastSwipe;
    public bool fullScreen;
    int cash;
    int sign;

    /// <summary>
    /// Keyboard callback for arrow-key releases. Unlike OnKeyDowns, it moves the truck carousel
    /// whatever the current state is.
    /// </summary>
    public void InputDelegate(KeyCode key, InputBase.InputEvent evt)
    {
        if (evt == InputBase.InputEvent.Released && key == KeyCode.RightArrow)
        {
            GotoNextTruck();
        }
        else if (evt == InputBase.InputEvent.Released && key == KeyCode.LeftArrow)
        {
            GotoPreviousTruck();
        }
    }

    /// <summary>
    /// Polled every frame through ManualUpdate. It acts only when the front menu is MainMenu or
    /// there is none, so overlay menus keep their own input. Cancel is logged first for tracing.
    /// </summary>
    public void OnKeyDowns()
    {
        if (PlayerActions.Cancel.WasPressed && Menu.Front != null)
        {
            Debug.Log(Menu.Front.name + " : " + Menu.Front.GetType().FullName);
        }
        
        // The type-name test also accepts a front menu whose class is MainMenu even when it is not
        // MainMenu.Instance.
        if (Menu.Front == MainMenu.Instance || Menu.Front == null || Menu.Front.GetType().FullName.Equals("MainMenu"))
        {
            if (PlayerActions.Cancel.WasPressed)
            {
                Debug.Log(state.ToString());
            }
            // Cancel asks to exit on the truck screen. On the level and championship screens it
            // runs the same back command a tap would. The Info state has no handling here.
            if (state == GameModeMainMenuState.Truck)
            {
				if (PlayerActions.Right.WasPressed) 
				{
					GotoNextTruck();
				}
				else if (PlayerActions.Left.WasPressed) 
				{
					GotoPreviousTruck();
				}
				else if (PlayerActions.Cancel.WasPressed) 
				{
                    AskExit();
				}
            }
            else if (state == GameModeMainMenuState.Level)
            {
                if (PlayerActions.Right.WasPressed)
                {
                    GotoNextLevel();
                }
                else if (PlayerActions.Left.WasPressed)
                {
                    GotoPreviousLevel();
                }
                else if (PlayerActions.Cancel.WasPressed)
                {
                    MenuButton("event_back");
                }
            }
            else if (state == GameModeMainMenuState.Championship)
            {
                if (PlayerActions.Right.WasPressed)
                {
                    GotoNextChampionship();
                }
                else if (PlayerActions.Left.WasPressed)
                {
                    GotoPreviousChampionship();
                }
                else if (PlayerActions.Cancel.WasPressed)
                {
                    MenuButton("championship_back");
                }
            }
        }
    }
    private void CrackedApp()
    {
        Application.OpenURL("https://itunes.apple.com/app/monster-truck-destruction/id568341812?mt=8");
    }

    /// <summary>
    /// Reloads both truck arrays, rebuilds the cursor with range 0..Length-1 and points it at the
    /// profile's truck OID. The loop does not stop at a match, so the last match wins. If nothing
    /// matches, the cursor keeps the value the new lint starts with.
    /// </summary>
    void LoadTrucks()
    {
        Database.TrucksMobile(out truckList);
        Database.FindUnlockedTrucks(out truckListUnlocked);

        selectedTruck = new lint(0, truckList.Length-1);
        for (int i = 0; i < truckList.Length;i++ )
        {
            if (truckList[i].OID == Database.Profile.truck)
            {
                selectedTruck.Value = i;
            }
        }
    }

    /// <summary>
    /// Reloads both level arrays. The cursor is created only when null, so a refresh keeps the
    /// existing object and only resets its value.
    /// </summary>
    void LoadLevels()
    {
        Database.Levels(out levelList);
        Database.FindUnlockedLevels(out levelListUnlocked);

        if (selectedLevel == null) { selectedLevel = new lint(0, levelList.GetUpperBound(0)); }

        // FindLevelIndex falls back to 0, so an unknown profile level selects the first level.
        // Example: profile level OID 12 stored at position 3 gives Value 3.
        selectedLevel.Value = FindLevelIndex(Database.Profile.level);
    } 

    /// <summary>
    /// Counts menu visits in the base class's sessionVisit counter.
    /// </summary>
    public override void Session()
    {
        sessionVisit++;
    }

    /// <summary>
    /// Tap handler for the remove-ads button. The result arrives later, in RemoveAdsResult.
    /// </summary>
    public void RemoveAds(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Store.PurchaseProduct(Store.PRODUCT_ID.REMOVE_ADS, RemoveAdsResult);
        }
    } 

    /// <summary>
    /// Only a verified purchase hides the button. Other results leave it as it is, and the
    /// once-a-second RemoveAdsShow loop re-evaluates it anyway.
    /// </summary>
    public void RemoveAdsResult(Store.StoreResultEnum result, GenericStoreTransaction transaction)
    {
        if (result == Store.StoreResultEnum.Verified)
        {
            MainMenu.Instance.removeAds.Visibility = false;
        }
    }

    /// <summary>
    /// Store callback, subscribed in Open and removed in Close. Truck prices and the remove-ads
    /// price depend on product info, so the visible screen is rebuilt once the list arrives.
    /// </summary>
    public void ProductListReceived()
    {
        Debug.Log("product list received");
        if (state == GameModeMainMenuState.Truck || state == GameModeMainMenuState.Level)  {
            Refresh();
        }
        LoadTruckStatistics();

        RemoveAdsShow();

        GenericStoreProduct removeAds;
        if (Store.GetProductInfo(Store.PRODUCT_ID.REMOVE_ADS, out removeAds))
        {
            MainMenu.Instance.removeAdsInApp.Text = removeAds.formattedPrice;
        }
    }

    /// <summary>
    /// Rebuilds the remove-ads button from scratch. It is hidden first, then shown only on the
    /// truck screen when neither IAP 55 nor IAP 52 is owned and the store returns REMOVE_ADS info.
    /// Called after every menu button, on Refresh, and each second by RemoveAdsCoroutine.
    /// </summary>
    public void RemoveAdsShow()
    {
        if (MainMenu.Instance == null)
        {
            return;
        }
        MainMenu.Instance.removeAds.Visibility = false;
        if (state == GameModeMainMenuState.Truck)
        {
            GenericStoreProduct

            removeAds = new GenericStoreProduct();

            if (!Database.GetIAPAvailable(55) && !Database.GetIAPAvailable(52) && Store.GetProductInfo(Store.PRODUCT_ID.REMOVE_ADS, out removeAds))
            {
                MainMenu.Instance.removeAds.Visibility = true;
                MainMenu.Instance.removeAdsInApp.Text = removeAds.formattedPrice;
            }
        }
    }

    public override void Open(GameModeMachine m)
    {
        // This coroutine is started on every Open and loops until Close stops it, re-evaluating the
        // remove-ads button once a second. This picks up purchases and store data that arrive late.
        removeAdsLoop = GameModeMachine.Instance.StartCoroutine(RemoveAdsCoroutine());
        // The call order below matters. The UI must exist before MainMenu.Instance is used, the
        // camera before trucks are placed relative to it, and LoadTrucks/LoadLevels must run
        // before LoadIntoLevel and GotoTruck index into their arrays.
        Generator.Cameras.ClearAll();

        if (Instance == null)
        {
            Instance = this;
        }
        // Unsubscribed in Close. Without that, the static gesture event would keep calling into a
        // closed mode.
        IT_Gesture.onSwipeEndE += OnSwipe;
        SoundManager.Load(SoundGroup.MainMenu);
        Jukebox.Volume = 100f;
        // The UI is created with the owner type "GameModeMainMenu", the same tag Close passes to
        // ClearAllFromType to destroy it.
        Generator.UI.CreateImmediate("ui_main_menu", "GameModeMainMenu", "ui_main_menu", null, UICameraOrtho.Instance.transform.position, Quaternion.identity);
        MainMenu.Instance.Visibility = true;

        Generator.UI.CreateImmediate("ui_level", "GameModeMainMenu", "ui_level", null, UICameraOrtho.Instance.transform.position + Settings.Instance.UI.TruckSelectionPosition + new Vector3(-11.33f, -1.7f, 1f), Quaternion.identity);

        // Empty GameObject that the truck camera orbits. Trucks spawn relative to its position,
        // and Close clears the cameras owned by it.
        pivot = new GameObject("TARGET");
        pivot.transform.position = new Vector3(-25.97f, -0.3f, -4.19f);

        // Sets up the showroom orbit camera: 10 units from the pivot, a 33° field of view,
        // rotation blocked, zoom off, starting at 178° around and 4° up.
        cameraRotate = (CameraRotate)Generator.Cameras.CreateRotate("ui_truck_camera", pivot, pivot.transform, 10f);
        cameraRotate.idealYAngle = 4;
        cameraRotate.useIdealYAngle = true;
        cameraRotate.defaultFov = 33f;
        cameraRotate.distance = 10f;
        cameraRotate.xSpeed = 45f;
        cameraRotate.ySpeed = 45f;
        cameraRotate.rotateXSpeed = 0.015f;
        cameraRotate.rotateYSpeed = 0f;
        cameraRotate.fovDamping = 100f;
        cameraRotate.blockRotation = true;
        cameraRotate.SetAngle(178, 4);
        cameraRotate.AllowZoom = false;

        MainMenu.Instance.removeAds.Visibility = false;
       
        MainMenu.Instance.btnLeaderboard.gameObject.SetActive(false);
        MainMenu.Instance.btnAchievements.gameObject.SetActive(false);

        championshipPivot = (CameraPivotChampionship)Object.FindObjectOfType(typeof(CameraPivotChampionship));

        MainMenu.Instance.camLight.transform.rotation = Quaternion.Euler(86, 0, 0);

        Generator.Cameras.EnableCamera("ui_truck_camera");

        MainMenu.Instance.camPerspective = cameraRotate;

        MainMenu.Instance.single.Visibility = false;
        MainMenu.Instance.buy.Visibility = false;

        MainMenu.Instance.unlocklevels.AddInputDelegate(PurchaseLevels);
        MainMenu.Instance.btnExit.AddInputDelegate(ExitDelegate);
        MainMenu.Instance.btnGrim.AddInputDelegate(GrimDelegate);

        LoadTrucks();
        LoadLevels();

        // Current was set by one of the level constructors. When it is present, the level cursor
        // starts on that level.
        if (GameEntities.LevelInfo.Current != null)
        {
            LoadIntoLevel();
        }

        state = GameModeMainMenuState.Truck;

        GameVars.Retrieve();

        SetDelegates();

        // force=true spawns the profile's truck even though the cursor may already point at it,
        // since no truck model exists yet.
        GotoTruck(FindTruckIndex(Database.Profile.truck), true);

        Store.OnProductListReceived += ProductListReceived;
        RemoveAdsShow();

        // Scaling to zero hides the multiplayer button while leaving it active.
        MainMenu.Instance.btnMainMultiplayer.transform.localScale = Vector3.zero;
     
        // The GRIM button is hidden when IAP 70 is owned or payments are not allowed.
        // championship_back applies the same test again.
        if (Database.GetIAPAvailable(70) || !Store.AllowPayments)
        {
            MainMenu.Instance.btnGrim.gameObject.SetActive(false);
        }
        
        if (firstLoad)
        {
            GrimAdvert();
        }

        firstLoad = true;

        Notifications.NotificationService.SetTag("Loaded", "GameModeMainMenu.Open");
    }

    /// <summary>
    /// Offers the GRIM deal while GRIM_DEAL in PlayerPrefs is still 0. StarterPack sets it once the
    /// player answers the prompt.
    /// </summary>
    private void GrimAdvert()
    {
        if (PlayerPrefs.GetInt("GRIM_DEAL", 0) == 0)
        {
            var grimImage = Resources.Load<Texture2D>("Assets/Textures/GrimImage");

            GenericStoreProduct truckProd;
            // The GRIM prompt needs store info for TRUCK_59, and none of IAP 70, 51 and 52 owned.
            if (Store.GetProductInfo(Store.PRODUCT_ID.TRUCK_59, out truckProd) && !Database.GetIAPAvailable(70) && !Database.GetIAPAvailable(51) && !Database.GetIAPAvailable(52))
            {
                Generator.UI.Confirm(StarterPack,
            string.Format("Get GRIM for {0}!", truckProd.formattedPrice), grimImage, "[#00FF00]Buy", "[#808080]No");

            }
        }
    }

    /// <summary>
    /// Confirm callback. GRIM_DEAL becomes 1 whether the player accepts or declines, so GrimAdvert
    /// does not prompt again.
    /// </summary>
    private void StarterPack(bool result)
    {
        if (result)
        {
            Store.PurchaseProduct(Store.PRODUCT_ID.TRUCK_59, StarterPackCallback);
        }
        PlayerPrefs.SetInt("GRIM_DEAL", 1);
    }
    /// <summary>
    /// A verified TRUCK_59 purchase reloads the current screen so the truck shows as unlocked.
    /// </summary>
    private void StarterPackCallback(Store.StoreResultEnum result, GenericStoreTransaction transaction)
    {
        if (result == Store.StoreResultEnum.Verified)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Opens the add-cash panel and gives it Refresh as its action, so the balance and buy buttons
    /// can update afterwards.
    /// </summary>
    private void AddCash(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            UIAddCash.Instance.action = Refresh;
            UIAddCash.Instance.Visibility = true;
        }
    }

    /// <summary>
    /// Wires the fixed buttons. Next/Prev start on the truck handlers, and MenuButton swaps them
    /// later. Most buttons share MenuButton, which dispatches on the name of the tapped GameObject.
    /// </summary>
    void SetDelegates()
    {
        MainMenu.Instance.removeAdsButton.SetInputDelegate(RemoveAds);
        MainMenu.Instance.btnAddCash.SetInputDelegate(AddCash);
        MainMenu.Instance.btnNext.AddInputDelegate(NextTruck);
        MainMenu.Instance.btnPrev.AddInputDelegate(PreviousTruck);

        MainMenu.Instance.btnMainGarage.AddInputDelegate(MenuButton);
        MainMenu.Instance.btnMainSingleEvent.AddInputDelegate(MenuButton);
        MainMenu.Instance.btnMainChampionship.AddInputDelegate(MenuButton);

        MainMenu.Instance.btnEventBack.AddInputDelegate(MenuButton);
        MainMenu.Instance.btnEventDrag.AddInputDelegate(MenuButton);
        MainMenu.Instance.btnEventFreestyle.AddInputDelegate(MenuButton);
        MainMenu.Instance.btnEventPractice.AddInputDelegate(MenuButton);

        MainMenu.Instance.btnInfo.AddInputDelegate(MenuButton);
        MainMenu.Instance.btnLeaderboard.AddInputDelegate(MenuButton);
        MainMenu.Instance.btnAchievements.AddInputDelegate(MenuButton);
        MainMenu.Instance.googlePlayLeaderboards.AddInputDelegate(MenuButton);
        MainMenu.Instance.googlePlayAchievements.AddInputDelegate(MenuButton);


        MainMenu.Instance.btnBuyBack.AddInputDelegate(BuyBackDelegate);

        MainMenu.Instance.btnChampionshipBack.AddInputDelegate(MenuButton);
        MainMenu.Instance.btnChampionshipSelect.AddInputDelegate(SelectChampionship);

        MainMenu.Instance.btnNews.AddInputDelegate(MenuButton);
        MainMenu.Instance.btnMainOptions.AddInputDelegate(MenuButton);
        MainMenu.Instance.btnMainMultiplayer.AddInputDelegate(MenuButton);
    }

    /// <summary>
    /// Rebuilds the level cursor, points it at LevelInfo.Current and keeps the single-event panel
    /// hidden. LoadDisplayLevel then redraws the level panel and saves the level to the profile.
    /// </summary>
    public void LoadIntoLevel()
    {
        selectedLevel = new lint(0, levelList.Length - 1);
        for (int i = 0; i < levelList.Length; i++)
        {
            if (levelList[i].OID == GameEntities.LevelInfo.Current.OID)
            {
                selectedLevel.Value = i;
            }
        }
        MainMenu.Instance.single.Visibility = false;

        LoadDisplayLevel();
    }

    public void NextTruck(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            GotoNextTruck();
        }
    }

    public void GotoNextTruck()
    {
        // PeekNext reads the neighbouring index without moving the cursor. GotoTruck moves it only
        // after spawning the new truck.
        GotoTruck(selectedTruck.PeekNext, true);
    }

    public void PreviousTruck(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            GotoPreviousTruck();
        }
    }

    public void GotoPreviousTruck()
    {
        GotoTruck(selectedTruck.PeekPrevious, true);
    }

    /// <summary>
    /// Fills the 16 trophy slots for the selected championship, whose id is the zero-based carousel
    /// index plus one. With saved progress, one slot per recorded event shows that event's value,
    /// capped at 16. Without progress, one slot per database event shows 0. Example: progress
    /// events {3,1,0} light slots 0–2 and hide slots 3–15.
    /// </summary>
    public void SetChampionship()
    {
        GameEntities.ChampionshipProgress progress;
        Database.GetChampionshipProgress(MainMenu.Instance.championship.selected.Value + 1, out progress);
        int i = 0;
        if (progress != null)
        {
            for (int j = 0; j < 16; j++)
            {
                MainMenu.Instance.championship.trophies[j].gameObject.SetActive(false);
            }
            foreach (int eventValue in progress.events)
            {
                if (i < 16)
                {
                    MainMenu.Instance.championship.trophies[i].gameObject.SetActive(true);
                    MainMenu.Instance.championship.trophies[i].Set(eventValue);
                    i++;
                }
            }

        }
        else
        {
            for (int j = 0; j < 16; j++)
            {
                MainMenu.Instance.championship.trophies[j].gameObject.SetActive(false);
            }

            GameEntities.EventInfo[] events;
            Database.Events(MainMenu.Instance.championship.selected.Value + 1, out events);
            for (int j = 0; j < events.Length; j++)
            {
                MainMenu.Instance.championship.trophies[j].gameObject.SetActive(true);
                MainMenu.Instance.championship.trophies[j].Set(0);
            }
        }
    }

    void GotoNextChampionship()
    {
        // Debounced by 0.1 s through lastChange, so a key press and a swipe at the same moment
        // advance only once.
        if (Time.time - lastChange > 0.1f)
        {
            SoundManager.Play("TAP");
            MainMenu.Instance.championship.Next();
            SetChampionship();
            lastChange = Time.time;

        }
    }

    void GotoPreviousChampionship()
    {
        if (Time.time - lastChange > 0.1f)
        {
            SoundManager.Play("TAP");
            MainMenu.Instance.championship.Previous();
            SetChampionship();
            lastChange = Time.time;
        }
    }
    public void NextChampionship(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            GotoNextChampionship();
        }
    }

    public void PreviousChampionship(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            GotoPreviousChampionship();
        }
    }

    public void GotoPreviousLevel()
    {
        if (Time.time - lastChange > 0.1f)
        {
            SoundManager.Play("TAP");
            // The cursor moves first, and LoadDisplayLevel then shows and saves the new level.
            selectedLevel.Previous();
            LoadDisplayLevel();
            lastChange = Time.time;
        }
    }

    public void GotoNextLevel()
    {
        if (Time.time - lastChange > 0.1f)
        {
            SoundManager.Play("TAP");
            selectedLevel.Next();
            LoadDisplayLevel();
            lastChange = Time.time;
        }
        // Runs outside the debounce block, so the level panel is redrawn even when the change was
        // rejected.
        LoadLevelStatistics();
    }
    public void NextLevel(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            GotoNextLevel();
        }
    }

    public void PreviousLevel(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            GotoPreviousLevel();
        }
    }

    /// <summary>
    /// Animation-callback signature. It turns the orbit camera back on.
    /// </summary>
    void EnableCamera(EZAnimation ani)
    {
        cameraRotate.enabled = true;
    }

    /// <summary>
    /// Chooses how to start the selected championship. An unfinished saved result resumes it. If
    /// that result used another truck with an OID above 0, the player chooses between continuing
    /// with that truck and starting over; otherwise it resumes directly. Without saved results the
    /// selected championship starts fresh, and if that id has no championship, the one with id 1 is
    /// used.
    /// </summary>
    void SelectChampionship(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundManager.Play("TAP");

            if (Database.FindUnfinishedChampionship(MainMenu.Instance.championship.selected.Value + 1, out results))
            {
                // Example: carousel index 2 looks up championship 3.
                if (Database.Championship(MainMenu.Instance.championship.selected.Value + 1, out championShip))
                {
                    if (results.truck != Database.Profile.truck)
                    {
                        // oldTruck is loaded before the prompt so ResumeChampionship can switch to
                        // it.
                        Database.Truck(results.truck, out oldTruck);
                        if (results.truck > 0)
                        {
                            Generator.UI.Confirm(ResumeChampionship, 
                                "Resume Championship",
                                "The current championship was entered using a different truck, you can continue using the old truck or start over with your selected truck.", 
                                "CONTINUE",
                                "START OVER");
                        }
                        else
                        {
                            GameModeMachine.Instance.Mode = new GameModeChampionship(championShip, results);
                        }
                    }
                    else
                    {
                        GameModeMachine.Instance.Mode = new GameModeChampionship(championShip, results);
                    }                    
                }
                else
                {
                    GameModeMachine.Instance.Mode = new GameModeChampionship(championShip, null);
                }
            }
            else if (Database.Championship(MainMenu.Instance.championship.selected.Value + 1, out championShip))
            {
                GameModeMachine.Instance.Mode = new GameModeChampionship(championShip, null);
            }   
            else
            {
                Database.Championship(1, out championShip);
                GameModeMachine.Instance.Mode = new GameModeChampionship(championShip, null); 
            }
            
        }
    }

    /// <summary>
    /// Continue switches the profile to the truck the results used and resumes them. Start over
    /// marks the old results finished with the current time, stores them, then starts with no
    /// results.
    /// </summary>
    private void ResumeChampionship(bool answer)
    {
        if (answer)
        {
            Database.Profile.truck = oldTruck.OID;
            GameModeMachine.Instance.Mode = new GameModeChampionship(championShip, results);
        }
        else
        {
            results.finished = System.DateTime.Now;
            Database.StoreObject(results);
            GameModeMachine.Instance.Mode = new GameModeChampionship(championShip, null);
        }
    }

    /// <summary>
    /// Tap entry point shared by many buttons. The tapped GameObject's name is the command, so
    /// renaming a button in the scene changes which case runs.
    /// </summary>
    public void MenuButton(ref POINTER_INFO pointer)
    {
        if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            MenuButton(pointer.targetObj.name);
        }
    }

    void MenuButton(string button)
    {
        // The keyboard path calls this overload directly with "event_back" or "championship_back".
        // Every path ends with RemoveAdsShow, because most cases change the state it checks.
        SoundManager.Play("TAP");
        switch (button)
        {
            case ("options"):
                UIOptions.Create();
                break;

            case ("news"):
                MainMenu.Instance.btnNews.transform.localScale = Vector3.one; //removing small version
                UINews.Create();
                break;

            case ("info"):
                UIInfo.Create();
                // In the Info state, OnKeyDowns and OnSwipe leave every input untouched.
                state = GameModeMainMenuState.Info;
                break;

            case ("main_garage"):
                // Garage, single events and championships all require the selected truck to be
                // unlocked. With a locked truck these buttons do nothing.
                if (AllowTruckSelection())
                {
                    GameModeMachine.Instance.Mode = new GameModeGarage();
                }
                break;

            case ("main_single_event"):
                if (AllowTruckSelection())
                {
                    MainMenu.Instance.main.Visibility = false;
                    MainMenu.Instance.leaderboard.Visibility = false;
                    MainMenu.Instance.options.Visibility = false;
                    MainMenu.Instance.news.Visibility = false;
                    MainMenu.Instance.btnAchievements.gameObject.SetActive(false);
                    MainMenu.Instance.btnInfo.gameObject.SetActive(false);
                    MainMenu.Instance.btnExit.gameObject.SetActive(false);
                    MainMenu.Instance.googlePlay.gameObject.SetActive(false);

                    // Next/Prev are rebound from the truck handlers to the level handlers.
                    // event_back reverses this pair, so the buttons carry one set of handlers at a
                    // time.
                    MainMenu.Instance.btnNext.RemoveInputDelegate(NextTruck);
                    MainMenu.Instance.btnPrev.RemoveInputDelegate(PreviousTruck);

                    MainMenu.Instance.btnNext.AddInputDelegate(NextLevel);
                    MainMenu.Instance.btnPrev.AddInputDelegate(PreviousLevel);

                    MainMenu.Instance.camPerspective.Enabled = false;

                    MainMenu.Instance.single.Visibility = true;

                    LoadDisplayLevel();
                    state = GameModeMainMenuState.Level;
                }
                break;

            // Returns from championships to the truck screen, undoing main_championship. Panels
            // and corner buttons reappear, the four championship buttons are unhooked, Next/Prev
            // are re-enabled and bound to trucks, and the orbit camera is switched back on.
            case ("championship_back"):
                RemoveAdsShow();
                MainMenu.Instance.main.Visibility = true;
                MainMenu.Instance.single.Visibility = false;
                MainMenu.Instance.championship.Visibility = false;

                MainMenu.Instance.btnNext.RemoveInputDelegate(NextChampionship);
                MainMenu.Instance.btnPrev.RemoveInputDelegate(PreviousChampionship);

                MainMenu.Instance.leaderboard.Visibility = true;
                MainMenu.Instance.options.Visibility = true;
                MainMenu.Instance.news.Visibility = true;
                MainMenu.Instance.btnAchievements.gameObject.SetActive(true);
                MainMenu.Instance.btnInfo.gameObject.SetActive(true);
                MainMenu.Instance.btnExit.gameObject.SetActive(true);
                MainMenu.Instance.googlePlay.gameObject.SetActive(true);
                // Same rule as in Open: GRIM is shown only when IAP 70 is not owned and payments
                // are allowed.
                MainMenu.Instance.btnGrim.gameObject.SetActive(!Database.GetIAPAvailable(70) && Store.AllowPayments);

                UIChampionship.Instance.ChampionshipButtons[0].RemoveInputDelegate(UIChampionship.Instance.GetInput);
                UIChampionship.Instance.ChampionshipButtons[1].RemoveInputDelegate(UIChampionship.Instance.GetInput);
                UIChampionship.Instance.ChampionshipButtons[2].RemoveInputDelegate(UIChampionship.Instance.GetInput);
                UIChampionship.Instance.ChampionshipButtons[3].RemoveInputDelegate(UIChampionship.Instance.GetInput);

                MainMenu.Instance.btnNext.gameObject.SetActive(true);
                MainMenu.Instance.btnPrev.gameObject.SetActive(true);

                MainMenu.Instance.btnNext.AddInputDelegate(NextTruck);
                MainMenu.Instance.btnPrev.AddInputDelegate(PreviousTruck);

                MainMenu.Instance.removeAdsButton.gameObject.SetActive(true);

                MainMenu.Instance.camPerspective.enabled = true;

                cameraRotate.enabled = true;
                cameraRotate.camera.enabled = true;

                state = GameModeMainMenuState.Truck;
                break;

            // Switches to the championship carousel. Next/Prev are hidden and unbound, and the
            // four championship buttons are hooked to UIChampionship's handler, which
            // championship_back removes again.
            case ("main_championship"):
                if (AllowTruckSelection())
                {
                    MainMenu.Instance.main.Visibility = false;
                    MainMenu.Instance.championship.Visibility = true;
                    MainMenu.Instance.leaderboard.Visibility = false;
                    MainMenu.Instance.options.Visibility = false;
                    MainMenu.Instance.news.Visibility = false;
                    MainMenu.Instance.btnAchievements.gameObject.SetActive(false);
                    MainMenu.Instance.btnInfo.gameObject.SetActive(false);
                    MainMenu.Instance.btnExit.gameObject.SetActive(false);
                    MainMenu.Instance.googlePlay.gameObject.SetActive(false);

                    MainMenu.Instance.btnNext.RemoveInputDelegate(NextTruck);
                    MainMenu.Instance.btnPrev.RemoveInputDelegate(PreviousTruck);

                    MainMenu.Instance.btnNext.gameObject.SetActive(false);
                    MainMenu.Instance.btnPrev.gameObject.SetActive(false);
                    MainMenu.Instance.removeAdsButton.gameObject.SetActive(false);
                    MainMenu.Instance.btnGrim.gameObject.SetActive(false);


                    UIChampionship.Instance.ChampionshipButtons[0].AddInputDelegate(UIChampionship.Instance.GetInput);
                    UIChampionship.Instance.ChampionshipButtons[1].AddInputDelegate(UIChampionship.Instance.GetInput);
                    UIChampionship.Instance.ChampionshipButtons[2].AddInputDelegate(UIChampionship.Instance.GetInput);
                    UIChampionship.Instance.ChampionshipButtons[3].AddInputDelegate(UIChampionship.Instance.GetInput);

                    // The camera pose is saved into the public fields before the camera is
                    // disabled.
                    cameraRotatePosition = cameraRotate.transform.position;
                    cameraRotateRotation = cameraRotate.transform.rotation;

                    cameraRotate.enabled = false;
                    cameraRotate.camera.enabled = false;

                    LoadDisplayLevel();
                    SetChampionship();
                    state = GameModeMainMenuState.Championship;
                }
                break;

            case ("event_back"):
                // State is set first so that RemoveAdsShow on the next line sees the truck screen
                // and may show the button.
                state = GameModeMainMenuState.Truck;
                RemoveAdsShow();

                MainMenu.Instance.leaderboard.Visibility = true;
                MainMenu.Instance.main.Visibility = true;
                MainMenu.Instance.single.Visibility = false;
                MainMenu.Instance.options.Visibility = true;
                MainMenu.Instance.news.Visibility = true;
                MainMenu.Instance.btnAchievements.gameObject.SetActive(true);
                MainMenu.Instance.btnInfo.gameObject.SetActive(true);
                MainMenu.Instance.btnExit.gameObject.SetActive(true);
                MainMenu.Instance.googlePlay.gameObject.SetActive(true);

                MainMenu.Instance.btnNext.RemoveInputDelegate(NextLevel);
                MainMenu.Instance.btnPrev.RemoveInputDelegate(PreviousLevel);

                MainMenu.Instance.btnNext.AddInputDelegate(NextTruck);
                MainMenu.Instance.btnPrev.AddInputDelegate(PreviousTruck);

                cameraRotate.enabled = true;
                cameraRotate.camera.enabled = true;
                break;

            case ("event_drag"):
                // Event modes receive the selected level's OID. AllowLevelSelection shows a prompt
                // and blocks the start when the level is locked.
                if (AllowLevelSelection())
                {
                    GameModeMachine.Instance.Mode = new GameModeDrag(levelList[selectedLevel.Value].OID, false);
                }
                break;

            case ("event_freestyle"):
                if (AllowLevelSelection())
                {
                    GameModeMachine.Instance.Mode = new GameModeFreestyle(levelList[selectedLevel.Value].OID, false);
                }
                break;

            case ("event_practice"):
                if (AllowLevelSelection())
                {
                    GameModeMachine.Instance.Mode = new GameModePractice(levelList[selectedLevel.Value].OID, false);
                }
                break;

            case ("leaderboard"):
                GameModeMachine.Instance.NativePlatform.ShowLeaderboards();
                break;

            case ("achievements"):
                GameModeMachine.Instance.NativePlatform.ShowAchievements();
                break;

            case ("main_multiplayer"):
                // Opens the multiplayer players panel under the owner type "GameModeMainMenu", so
                // Close's cleanup removes it too.
                Generator.UI.CreateImmediate("ui_multiplayer_players", "GameModeMainMenu", "ui_multiplayer_players", null, Vector3.zero, Quaternion.identity);
                break;

        }

        RemoveAdsShow();
    }

    private void LoadDisplayLevel()
    {
        
        LoadLevelStatistics(); 
    }

    /// <summary>
    /// Loops forever, waiting one second between checks. It ends only when Close calls
    /// StopCoroutine with removeAdsLoop.
    /// </summary>
    IEnumerator RemoveAdsCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            RemoveAdsShow();
        }
    }

    /// <summary>
    /// Draws the selected level: name, screenshot, 1st-place earnings, best freestyle points, best
    /// drag time, then the locked or unlocked controls. It also writes the level OID into the
    /// profile and stores it, so every browse step saves the choice that LoadLevels restores.
    /// </summary>
    public void LoadLevelStatistics()
    {
        if (MainMenu.Instance == null)
        {
            return;
        }
        GameEntities.ChampionshipInfo championship;

        Database.Championship(levelList[selectedLevel.Value].championship, out championship);

        Language.Update(MainMenu.Instance.level_name, levelList[selectedLevel.Value].levelName);
        // The screenshot resource path is "Assets/Levels/", then Generator.UI.ScreenshotPath(),
        // then "/screenshot_" plus the level's prefab name.
        MainMenu.Instance.level_display.material.mainTexture = (Texture2D)Resources.Load("Assets/Levels/" + Generator.UI.ScreenshotPath() + "/screenshot_" + levelList[selectedLevel.Value].prefab);
        MainMenu.Instance.ResizeLevelDisplay();

        // Locked levels draw the same screenshot with a grayscale shader.
        if (levelListUnlocked.Contains(levelList[selectedLevel.Value]))
        {
            MainMenu.Instance.level_display.material.shader = Shader.Find("Simple/Unlit No Fog");
        }
        else
        {
            MainMenu.Instance.level_display.material.shader = Shader.Find("Simple/Unlit Grayscale No Fog");
        }

        // "c0" formats as currency with no decimals in the current culture; for example, 5000
        // becomes "$5,000" under en-US.
        MainMenu.Instance.stat_1st.Text = (levelList[selectedLevel.Value].positionEarnings[0].ToString("c0"));
        GameEntities.FreestyleResult freestyleScore;

        if (Database.GetFreestyleScore(levelList[selectedLevel.Value].OID, out freestyleScore))
        {
            // The "0,0" format groups thousands; for example, 12345 becomes "12,345" under en-US.
            MainMenu.Instance.stat_points.Text = string.Format("{0:0,0}", freestyleScore.points);
        }
        else
        {
            MainMenu.Instance.stat_points.Text = "0"; ;
        }

        GameEntities.DragResult dragScore;

        if (Database.GetDragScore(levelList[selectedLevel.Value].OID, out dragScore))
        {
            MainMenu.Instance.stat_time.Text = TimeHelperS.SSmmmDot(dragScore.Total);
        }
        else
        {
            MainMenu.Instance.stat_time.Text = "Not set"; ;
        }

        // For locked levels, the three event buttons are replaced by the unlock button.
        if (levelListUnlocked.Contains(levelList[selectedLevel.Value]))
        {
            MainMenu.Instance.unlocklevels.gameObject.SetActive(false);
            MainMenu.Instance.btnEventFreestyle.gameObject.SetActive(true);
            MainMenu.Instance.btnEventPractice.gameObject.SetActive(true);
            MainMenu.Instance.btnEventDrag.gameObject.SetActive(true);

        }
        else
        {
            MainMenu.Instance.unlocklevels.gameObject.SetActive(true);

            MainMenu.Instance.btnEventFreestyle.gameObject.SetActive(false);
            MainMenu.Instance.btnEventPractice.gameObject.SetActive(false);
            MainMenu.Instance.btnEventDrag.gameObject.SetActive(false);
        }

        Database.Profile.level = levelList[selectedLevel.Value].OID;
        Database.StoreObject(Database.Profile);
    }

    bool AllowTruckSelection()
    {
        // True when the selected truck appears in the unlocked array. Contains compares with the
        // element type's default equality.
        return truckListUnlocked.Contains(truckList[selectedTruck.Value]);
    }

    /// <summary>
    /// Returns true for unlocked levels. Otherwise it shows a locked-level prompt, with an unlock
    /// purchase offered only when payments are allowed, and returns false without waiting for the
    /// answer.
    /// </summary>
    bool AllowLevelSelection()
    {
        if (levelListUnlocked.Contains(levelList[selectedLevel.Value]))
        {
            return true;
        }
        else
        {
            GameEntities.ChampionshipInfo championship;
            Database.Championship(levelList[selectedLevel.Value].championship, out championship);

            if (Store.AllowPayments)
            {
                Generator.UI.Confirm(UnlockAllLevels, "Level Locked", "Unlock this level by finishing 1st in the previous level during drag or freestyle.", "Unlock Levels", "Cancel");
            }
            else
            {
                Generator.UI.Confirm(null, "Level Locked", "Unlock this level by finishing 1st in the previous level during drag or freestyle.", "OK");
            }
            return false;
        }
    }

    /// <summary>
    /// Confirm callback that buys UNLOCK_TRUCKS when the player accepts.
    /// </summary>
    void UnlockAllTrucks(bool result)
    {
        if (result)
        {
            Store.PurchaseProduct(Store.PRODUCT_ID.UNLOCK_TRUCKS, UnlockPurchase);
        }
    }

    /// <summary>
    /// Shared callback for the truck-unlock and level-unlock products. A verified purchase
    /// refreshes the current screen.
    /// </summary>
    void UnlockPurchase(Store.StoreResultEnum result, GenericStoreTransaction transaction)
    {
		if (result == Store.StoreResultEnum.Verified) 
		{
			Refresh ();
		}
    }

    void UnlockAllLevels(bool result)
    {
        if (result)
        {
            Store.PurchaseProduct(Store.PRODUCT_ID.UNLOCK_LEVELS, UnlockPurchase);
        }
    }

    /// <summary>
    /// Undoes Open. It unsubscribes the store and swipe events, stops the remove-ads loop, and
    /// destroys the cameras, trucks and UI created under the pivot and under the "GameModeMainMenu"
    /// and "display_level" owner types.
    /// </summary>
    public override void Close(GameModeMachine m)
    {
        Store.OnProductListReceived -= ProductListReceived;
        // removeAdsLoop is set at the start of Open, so Close has to follow an Open.
        GameModeMachine.Instance.StopCoroutine(removeAdsLoop);

        UINews.Cancel();
        Generator.Cameras.ClearAllFromOwner(pivot);
        Generator.Trucks.ClearAll();
        Generator.Objects.ClearAllFromType("display_level");
        Generator.Objects.ClearAllFromType("GameModeMainMenu");
        Generator.UI.ClearAllFromType("display_level");
        Generator.UI.ClearAllFromType("GameModeMainMenu");

        IT_Gesture.onSwipeEndE -= OnSwipe;
    }

    /// <summary>
    /// After a verified in-app truck purchase, the lists are reloaded and the profile's truck is
    /// reselected with force off. That redraws the stats and buy-back button without respawning an
    /// unchanged truck. The OID is read before LoadTrucks rebuilds the cursor.
    /// </summary>
    void PurchasedTruck(Store.StoreResultEnum evt, GenericStoreTransaction transaction)
    {
        Generator.UI.CloseInfo();
        if (evt == Store.StoreResultEnum.Verified)
        {
            int OID = Database.Profile.truck;

            LoadTrucks();

            GotoTruck(FindTruckIndex(OID), false);
        }
    }

    /// <summary>
    /// The product id is the displayed truck's purchaseKey cast to PRODUCT_ID. When payments are
    /// not allowed, only a notice appears.
    /// </summary>
    public void InAppPurchaseTruck(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundManager.Play("TAP");
            if (Store.AllowPayments)
            {
                Store.PurchaseProduct((Store.PRODUCT_ID)Generator.Trucks.PlayerTruck.TruckInfo.purchaseKey, PurchasedTruck);
            }
            else
            {
                Generator.UI.Confirm(null, "Parental Control", "Your current parental control settings do not allow you to make in app purchases", "OK"); 
            }
        }
    }

    /// <summary>
    /// Reloads data for the truck screen or the level screen only. Other states just re-evaluate
    /// the remove-ads button.
    /// </summary>
    public override void Refresh()
    {
        if (state == GameModeMainMenuState.Truck)
        {
            LoadTrucks();
            LoadTruckStatistics();
        }
        else if (state == GameModeMainMenuState.Level)
        {
            LoadLevels();
            LoadDisplayLevel();
        }
        RemoveAdsShow();
    }

    /// <summary>
    /// The buy-back button is shown unless the selected truck is already the fallback truck: the
    /// last one used, else the last one purchased, else the truck with OID 0. Example: last used
    /// OID 7 sits at index 2; with the cursor on 2 the button hides, and on 3 it shows.
    /// </summary>
    void RefreshBuyBack()
    {
        GameEntities.TruckInfo last;
        if (Database.FindLastTruckUsed(out last))
        {
            MainMenu.Instance.btnBuyBack.gameObject.SetActive(!(selectedTruck.Value == FindTruckIndex(last.OID)));
        }
        else if (Database.FindLastTruckPurchased(true, out last))
        {
            MainMenu.Instance.btnBuyBack.gameObject.SetActive(!(selectedTruck.Value == FindTruckIndex(last.OID)));
        }
        else
        {
            MainMenu.Instance.btnBuyBack.gameObject.SetActive(!(selectedTruck.Value == FindTruckIndex(0)));
        }
    }

    /// <summary>
    /// Takes the cost from profile cash, saves, unlocks the truck, then reloads the lists.
    /// LoadTrucks puts the cursor back on the profile truck, which TruckLoaded set to this truck
    /// when it was displayed.
    /// </summary>
    public void ConfirmPurchaseTruck(bool confirmed)
    {
        if (confirmed)
        {
            Database.Profile.AddCash(-truckList[selectedTruck.Value].cost);
            Database.Save();

            Database.SetUnlockedTruck(truckList[selectedTruck.Value].OID);

            int OID = truckList[selectedTruck.Value].OID;

            LoadTrucks();

            LoadTruckStatistics();
        }
    }
    
    /// <summary>
    /// Same unlock and reload as ConfirmPurchaseTruck, but no cash is taken.
    /// </summary>
    public void ConfirmRedeemedTruck(bool confirmed)
    {
        if (confirmed)
        {
            Database.SetUnlockedTruck(truckList[selectedTruck.Value].OID);

            int OID = truckList[selectedTruck.Value].OID;

            LoadTrucks();
            LoadTruckStatistics();
        }
    }

    /// <summary>
    /// Accepts a swipe only when its speed is above 500, at least one second after the last
    /// accepted swipe, and with none of the listed overlays open. Swipes with negative x go to the
    /// next item, others to the previous one. Example: swipes at 10.0 s and 10.6 s act only once.
    /// </summary>
    void OnSwipe(SwipeInfo swipe)
    {
        if (Time.time - lastSwipe > 1.0f && swipe.speed > 500)
        {
            if (!Menu.IsActive("ui_info") && !Menu.IsActive("ui_options") && !Menu.IsActive("ui_news") && !Menu.IsActive("ui_confirm") && !Menu.IsActive("ui_sound") && !Menu.IsActive("ui_controls"))
            {
                if (state == GameModeMainMenuState.Truck)
                {
                    if (swipe.direction.x < 0)
                    {
                        GotoNextTruck();
                    }
                    else
                    {
                        GotoPreviousTruck();
                    }
                }
                else if (state == GameModeMainMenuState.Level)
                {
                    if (swipe.direction.x < 0)
                    {
                        GotoNextLevel();
                    }
                    else
                    {
                        GotoPreviousLevel();
                    }
                }
                else if (state == GameModeMainMenuState.Championship)
                {
                    if (swipe.direction.x < 0)
                    {
                        GotoNextChampionship();
                    }
                    else
                    {
                        GotoPreviousChampionship();
                    }
                }

                // lastSwipe is updated only when no overlay is open, so a swipe blocked by an
                // overlay does not start the cooldown.
                lastSwipe = Time.time;
            }
        }
    }

    /// <summary>
    /// Tap on the unlock-levels button. It shows the same prompt AllowLevelSelection gives for
    /// locked levels.
    /// </summary>
    public void PurchaseLevels(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundManager.Play("TAP");
            if (Store.AllowPayments)
            {
                Generator.UI.Confirm(UnlockAllLevels, "Level Locked", "Unlock this level by finishing 1st in the previous level during drag or freestyle.", "Unlock Levels", "Cancel");
            }
            else
            {
                Generator.UI.Confirm(null, "Level Locked", "Unlock this level by finishing 1st in the previous level during drag or freestyle.", "OK");
            }
        }
    }

    /// <summary>
    /// Compares the truck's cost with profile cash. With enough cash, the player confirms a cash
    /// purchase. Otherwise the UNLOCK_TRUCKS product is offered when payments are allowed, or only
    /// a notice is shown.
    /// </summary>
    public void PurchaseTruck(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundManager.Play("TAP");
            if (truckList[selectedTruck.Value].cost <= Database.Profile.cash)
            {
                Generator.UI.Confirm(ConfirmPurchaseTruck, truckList[selectedTruck.Value].displayName, "Are you sure you want this awesome monster truck?\n\nREMEMBER: There are many trucks to choose from!", "Yes", "Cancel");
            }
            else
            {
                if (Store.AllowPayments)
                {
                    Generator.UI.Confirm(UnlockAllTrucks, "Not enough cash", "You need to compete in some events and earn more cash!", "Unlock Trucks", "Cancel");
                }
                else
                {
                    Generator.UI.Confirm(null, "Not enough cash", "You need to compete in some events and earn more cash!", "OK");
                }
            }
        }
    }

    /// <summary>
    /// Linear search for a truck OID that returns 0, the first truck, when none matches. Example:
    /// OID 59 at position 4 returns 4, and an unknown OID returns 0.
    /// </summary>
    public int FindTruckIndex(int OID)
    {
        for (int i = 0; i < truckList.Length;i ++)
        {
            if (truckList[i].OID == OID)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Same search over levelList, also falling back to index 0.
    /// </summary>
    public int FindLevelIndex(int OID)
    {
        for (int i = 0; i < levelList.Length; i++)
        {
            if (levelList[i].OID == OID)
            {
                return i;
            }
        }
        return 0;
    }
    
    /// <summary>
    /// Switches the showroom truck unless the index is unchanged and force is false. The current
    /// truck slides 10 units to the camera's right over 0.25 s, all trucks are cleared, and the new
    /// one is created 10 units to the side; TruckLoaded later slides it to truckTarget. Statistics
    /// and buy-back are redrawn on every call.
    /// </summary>
    public void GotoTruck(int index, bool force = false)
    {
        if (index != selectedTruck.Value || force)
        {
            SoundManager.Play("slide");
            if (Generator.Trucks.PlayerTruck != null)
            {
                AnimatePosition.Do(Generator.Trucks.PlayerTruck.transform.parent.gameObject, EZAnimation.ANIM_MODE.To,
                    Generator.Trucks.PlayerTruck.transform.parent.position + cameraRotate.transform.right * 10.0f,
                    EZAnimation.linear, 0.25f, 0f, null, null);
                Generator.Trucks.ClearAll();
                // Mathf.Sign returns 1 for zero or positive values. So moving from index 3 to 4,
                // or forcing 3 again, spawns at +10 (right), while moving from 3 to 1 spawns at
                // −10 (left).
                Generator.Trucks.Create("truck_list_selection_" + index.ToString(), truckList[index], pivot.transform.position + cameraRotate.transform.right * Mathf.Sign(index - selectedTruck.Value) * 10.0f, pivot.transform.rotation, TruckLoaded, index);
            }
            else
            {
                Generator.Trucks.ClearAll();
                Generator.Trucks.Create("truck_list_selection_" + index.ToString(), truckList[index], pivot.transform.position + cameraRotate.transform.right *  Mathf.Sign(index - selectedTruck.Value) * 10.0f, pivot.transform.rotation, TruckLoaded, index);
            }
            previousValue = selectedTruck.Value;
            // The cursor is updated after Create, because the spawn side compares the new index
            // against the old Value.
            selectedTruck.Value = index;
        }
        Memory.Free();
        LoadTruckStatistics();
        RefreshBuyBack();
    }

    int previousValue = -1;

    /// <summary>
    /// Jumps to the same fallback truck that RefreshBuyBack compares against. Force is off, so
    /// tapping while already on that truck does not respawn it.
    /// </summary>
    public void BuyBackDelegate(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundManager.Play("TAP");
            GameEntities.TruckInfo last;
            if (Database.FindLastTruckUsed(out last))
            {
                GotoTruck(FindTruckIndex(last.OID));
            }
            else if (Database.FindLastTruckPurchased(true, out last))
            {
                GotoTruck(FindTruckIndex(last.OID));
            }
            else
            {
                GotoTruck(0);
            }
        }
    }

    /// <summary>
    /// Fills the truck panel. Unlocked trucks show the main buttons and hide the purchase rope.
    /// Locked trucks show the buy panel, either with an in-app price or with the cash cost.
    /// </summary>
    public void LoadTruckStatistics()
    {
        if (MainMenu.Instance != null)
        {            
            MainMenu.Instance.truck_name.Text = truckList[selectedTruck.Value].displayName;
            if (AllowTruckSelection())
            {
                MainMenu.Instance.buy.Visibility = false;
                MainMenu.Instance.main.Visibility = true;
                Generator.Trucks.PlayerTruck.purchaseRope.gameObject.SetActive(false);
            }
            else
            {
                Generator.Trucks.PlayerTruck.purchaseRope.gameObject.SetActive(true);
                MainMenu.Instance.main.Visibility = false;
                MainMenu.Instance.buy.Visibility = true;
                if (truckList[selectedTruck.Value].isInApp)
                {
                    GenericStoreProduct truckProduct;
                    if (Store.GetProductInfo((Store.PRODUCT_ID)truckList[selectedTruck.Value].purchaseKey, out truckProduct))
                    {
                        // The store price is cached on the TruckInfo, so when product info is
                        // unavailable the last fetched inappPrice is shown.
                        truckList[selectedTruck.Value].inappPrice = truckProduct.formattedPrice;
                    }
                    
                    MainMenu.Instance.buy.Set(UITruckBuyButton.TruckBuyButtonType.InApp,
                        truckList[selectedTruck.Value].inappPrice,
                        InAppPurchaseTruck,
                        InAppUnlockTrucks);
                }
                else
                {
                    MainMenu.Instance.buy.Set(UITruckBuyButton.TruckBuyButtonType.Buy,
                        truckList[selectedTruck.Value].cost.ToString("c0"),
                        PurchaseTruck,
                        InAppUnlockTrucks,
                        null,
                        false,
                        truckList[selectedTruck.Value].cost);
                }
            }
            UpdateHorsePower();
        }
    }

    void InAppUnlockTrucks(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Store.PurchaseProduct(Store.PRODUCT_ID.UNLOCK_TRUCKS, UnlockPurchase);
        }
    }

    /// <summary>
    /// Sets the power bar to the current horsepower divided by the value FindTruckHorsePower gives
    /// with argument 4, and prints the current figure. Example: 300 and 600 give a half-full bar.
    /// </summary>
    void UpdateHorsePower()
    {
        int maxHorsePower;
        int horsePower;

        Database.FindTruckHorsePower(truckList[selectedTruck.Value], out horsePower);
        Database.FindTruckHorsePower(truckList[selectedTruck.Value], 4, out maxHorsePower);

        MainMenu.Instance.horsePower.Value = (float)horsePower / (float)maxHorsePower;
        MainMenu.Instance.power.SetNumber(horsePower);
    }

    /// <summary>
    /// Spawn callback from Generator.Trucks.Create. It makes the loaded truck the player's truck,
    /// stores its OID as the profile truck, and sets the root's height so the Base lines up with
    /// truckTarget before the truck slides in.
    /// </summary>
    public void TruckLoaded(CarController truck, int id)
    {
        Generator.Trucks.PlayerTruck = truck;
        Database.Profile.truck = truck.TruckInfo.OID;
        truck.TruckUpgrades.Initialise(true);
        // truckOffset is the Base's height relative to the truck transform. Example: Base at y 0.5
        // and truck at y 1.2 give −0.7, so the root goes to y −1.908 − (−0.7) = −1.208.
        truckOffset = new Vector3(0f, Generator.Trucks.PlayerTruck.transform.root.Find("Base").position.y - Generator.Trucks.PlayerTruck.transform.position.y, 0f);
        Generator.Trucks.PlayerTruck.transform.root.position = new Vector3(Generator.Trucks.PlayerTruck.transform.root.position.x, truckTarget.y - truckOffset.y, Generator.Trucks.PlayerTruck.transform.root.position.z);

        // Move the truck.
        if (GameModeMachine.Loading == false)
        {
            // Slides over 0.3 s after a 0.1 s delay. The completion callback snaps to the exact
            // target, and does nothing if PlayerTruck is null by then.
            AnimatePosition.Do(Generator.Trucks.PlayerTruck.transform.root.gameObject, EZAnimation.ANIM_MODE.To, truckTarget - truckOffset, EZAnimation.linear, 0.3f, 0.1f, null, (EZAnimation anim) =>
            {
                if (Generator.Trucks.PlayerTruck != null)
                {
                    Generator.Trucks.PlayerTruck.transform.root.position = truckTarget - truckOffset;
                }
            });
        }
        else
        {
            // While the mode machine is loading there is no animation: the parent is placed
            // directly and the music start is deferred.
            truck.transform.parent.localPosition = truckTarget - truckOffset;
            Delayed.Skip(PlayJukebox, 1, "GameModeMainMenu");
        }

        gameModeLoaded(1);
        // Saves only the profile's truck field.
        Database.SIAQODB.StoreObjectPartially(Database.Profile, new string[] { "truck" });
    }

    public void PlayJukebox()
    {
        // Starts the next track only when nothing is playing, so music already running is not
        // interrupted.
        if (Jukebox.Instance.IsPlaying == false)
        {
            Jukebox.Instance.NextTrack();
        }
    }

    /// <summary>
    /// Per-frame hook from GameModeMachine. Only key and controller input is polled here.
    /// </summary>
    public override void ManualUpdate(GameModeMachine m)
    {
        OnKeyDowns();
    }

    void GrimDelegate(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Jumps to the truck with OID 59, or to index 0 if no truck has that OID.
            GotoTruck(FindTruckIndex(59));
        }
    }

    void ExitDelegate(ref POINTER_INFO ptr)
    {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
            AskExit();
		}
    }

    void AskExit()
    {
        // The exit prompt is deferred through Delayed.Skip with 2 under the "GameModeMainMenu"
        // tag, not shown at once.
        Delayed.Skip(() =>
        {
            Generator.UI.Confirm(Exit, "Exit MTD?", "Do you wish to exit MTD?", "Yes", "No");
        },2, "GameModeMainMenu");
    }

    /// <summary>
    /// On yes, if neither IAP 55 nor 52 is owned, a quit interstitial shows, a leaving message
    /// follows through Delayed.Skip, and Application.Quit runs after 1.5 s; with either one owned,
    /// the app quits at once. On no, UIPause.IsPaused is cleared.
    /// </summary>
    public void Exit(bool result)
    {
        if (result)
        {
            if(!Database.GetIAPAvailable(55) && !Database.GetIAPAvailable(52))
            {
                Adverts.ShowInterstitial(AdvertPlatform.InterstitialType.Quit);
                Delayed.Skip(() =>
                {
                    Generator.UI.Confirm(null, "Leaving MTD", "\nYou are leaving Monster Truck Destruction!", string.Empty);
                }, 1, "GameModeMainMenu");
                Delayed.Add(Application.Quit, 1.5F, "GameModeMainMenu");
            }
            else
            {
                Application.Quit();
            }
        }
        else
        {
            UIPause.IsPaused = false;
        }
    }

    public override void ManualFixedUpdate(GameModeMachine m)
    {
    }

    public override void ManualGUI(GameModeMachine m)
    {
    }

    protected void testingGUI()
    {
    }

	/// <summary>
	/// The screens the menu can be in. The static state field holds one of these values.
	/// </summary>
	public enum GameModeMainMenuState
    {
        Truck,
        Level,
        Championship,
        Info,
        Multiplayer,
        None
    }

    public void TimerCallback()
    {
        // Only logs that a timer fired.
        Debug.Log("Timer TRIGGERED");
    }

}
