/*
 * Runs the game's start-up and then switches between game modes, one active at a time. Start is a
 * coroutine that sets up services, the database, language, the store, quality settings and shared
 * UI menus. It ends by requesting the main menu mode. Setting Mode only queues a pending mode and
 * shows a loading state. Update counts down loadFrames, closes the current mode on one frame and
 * opens the pending one on a later frame. When the new mode raises its loaded callback, Update
 * waits skipFrames more frames before calling Loaded. A static pause switch sets the time scale
 * and notifies Pausable objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameModeMachine : MonoBehaviour
{
    private int loadTime;
    float startLoad;
    static Intel2In1 intel2In1 = null;
    GameModeBase mode = null;
    GameModeBase nextGameMode = null;

    /// <summary>
    /// Set by ModeLoaded from the active mode's loaded callback; Update clears it when it calls
    /// mode.Loaded.
    /// </summary>
    bool gameModeChanged = false;
    int skipFrames = 0;
    /// <summary>
    /// Frames that must pass before Update starts a pending switch. Example: the Mode setter sets
    /// 3, and three Updates take it to 0. The fourth Update closes the old mode and the fifth opens
    /// the new one.
    /// </summary>
    int loadFrames = 0;
    /// <summary>
    /// Read through the static Loading property; set by the Mode setter and cleared once the
    /// pending mode has been opened.
    /// </summary>
    bool loading = false;

    public GameModeBase NextGameMode
    {
        get
        {
            return nextGameMode;
        }
    }

    GameObject testingObject1;
    GameObject testingObject2;
    Mesh testingMesh;
    Material testingMaterial;
    int play = 0;

    static bool isPaused = false;

    public static bool IsPaused
    {
        get 
        {
            return isPaused; 
        }
    }

    public static void Pause(bool paused)
    {
        Pause(paused, true);
    }

    /// <summary>
    /// Unpausing always sets the time scale to 1 rather than restoring an earlier value; both
    /// branches call every Pausable that FindObjectsOfType returns at that moment.
    /// </summary>
    public static void Pause(bool paused, bool pauseAnimations)
    {
        isPaused = paused;

        if (paused == true)
        {
            Time.timeScale = 0.0f;

            Pausable[] pausables = (Pausable[])FindObjectsOfType(typeof(Pausable));
            foreach (Pausable pausable in pausables)
            {
                pausable.OnPause();
            }
        }
        else
        {
            Time.timeScale = 1.0f;

            Pausable[] pausables = (Pausable[])FindObjectsOfType(typeof(Pausable));
            foreach (Pausable pausable in pausables)
            {
                pausable.OnUnpause();
            }
        }
    }

    public GameModeBase Mode
    {
        get
        {
            return mode;
        }
        set
        {
			// Requesting a mode clears any pause first, so the new mode starts with the time scale
			// at 1.
			Time.timeScale = 1.0f;
			UIPause.IsPaused = false;

            if (mode != null)
            {
                // Records the type being left; typeof(GameModeBase) stands for "no earlier mode",
                // as on the first request from Start.
                previousModeType = mode.GetType();
            }
            else
            {
                previousModeType = typeof(GameModeBase);
            }

            loading = true;
            startLoad = Time.realtimeSinceStartup;
			// The value is only queued here and is opened later by Update; a second request before
			// then replaces it.
			nextGameMode = value;

            if(UICameraOrtho.Instance!=null && UICameraOrtho.Instance.camera!=null)
            {    
                UICameraOrtho.Instance.camera.clearFlags = CameraClearFlags.SolidColor;
			    UICameraOrtho.Instance.camera.backgroundColor = Color.black;					
			}

            // The loading info is shown only when leaving an existing mode, not on the first
            // request.
            if(mode!=null)
			    Generator.UI.Info("LOADING...", GetTip(nextGameMode.GetType()));

            if (UIManager.instance != null)
                UIManager.instance.SetMouseTouchPtrListener(null);

			loadFrames = 3;
        }
    }

    string GetTip(System.Type type)
    {
        return string.Empty;
    }

    public static bool Loading
    {
        get
        {
            // instance is filled only by the Instance getter, so this reports true until Instance
            // has been read and found a GameModeMachine.
            if (instance != null)
                return instance.loading;
            else
                return true;
        }
    }

    NativePlatform nativePlatform = null;

    public NativePlatform NativePlatform
    {
        get 
        {
            return nativePlatform;
        }
    }

    System.Type previousModeType = null;

    /// <summary>
    /// Hooked to the new mode's gameModeLoaded in Update; skipFrame is how many more Updates pass
    /// before mode.Loaded runs.
    /// </summary>
    void ModeLoaded(int skipFrame)
    {
        this.skipFrames = skipFrame;
        this.gameModeChanged = true;
    }

    /// <summary>
    /// Fed with 1 / deltaTime on each Update while started.
    /// </summary>
    RollingAverage fps = new RollingAverage(1000);
    static GameModeMachine instance = null;

    public static GameModeMachine Instance
    {
        get 
        {
            // A failed lookup returns null and is retried on the next read.
            if(instance==null)
                instance = FindObjectOfType(typeof(GameModeMachine)) as GameModeMachine;

            return instance;
        }
    }

    void OnEnable()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    IEnumerator Start()
    {
        Analytics.Init();
        PlayerActions.Init();

        DatabaseAssets.Apply();
        nativePlatform = new NativePlatform();
        nativePlatform.Login();

        // The database must be open before the language and vibration properties and the profile
        // truck are read below.
        yield return StartCoroutine(Database.OpenAsync());

        Generator.UI.CreateImmediate("ui_confirm", "Menu", "ui_confirm", null, new Vector3(0, 0, -0.95f), Quaternion.identity).GetComponent<Menu>().Visibility = false;
        Generator.UI.CreateImmediate("ui_confirm_info", "Menu", "ui_confirm_info", null, new Vector3(0, 0, -0.9f), Quaternion.identity).GetComponent<Menu>().Visibility = false;

        Adverts.Enabled = true;
       
        Quality.Init();

        Generator.UI.CreateImmediate("ui_loading", "ui_loading", "ui_loading", null, Vector3.zero, Quaternion.identity).GetComponent<MenuLoading>().Visibility = true;

        yield return StartCoroutine(Language.Initialise());
     

        GameEntities.SystemProperty language;
        if (Database.GetSystemProperty(Database.SystemPropertyEnum.Language, out language))
            Language.SelectLanguage(language.valString);

        yield return new WaitForSeconds(0.1f);

        Store.InitaliseStore(Store.StoreType.ANDROID);
        Intel2In1.Start();

        // Falls back to LandscapeLeft unless the device reports LandscapeRight.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else
            if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                Screen.orientation = ScreenOrientation.LandscapeRight;
            }
            else
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }

        Generator.UI.CreateImmediate("ui_cash", "Menu", "ui_cash", null, new Vector3(0, 0, -0.95f), Quaternion.identity).GetComponent<Menu>().Visibility = false;

        yield return StartCoroutine(MenuLoading.Instance.Load());

        Application.targetFrameRate = 120;

        if (SoundManager.instance != null)
            SoundManager.instance.Initialise();

        Generator.UI.CreateImmediate("ui_pause", "Menu", "ui_pause", null, Vector3.zero, Quaternion.identity).GetComponent<Menu>().Visibility = false;

        DefaultSettings();
        // Update returns at once until this is set, so nothing runs per frame during the steps
        // above.
        started = true;

        yield return null;

        // The performance test and the quality defaults it sets are skipped only outside the
        // editor and only when the stored preference equals this exact marker.
        if (PlayerPrefs.GetFloat("PERFORMANCE_CHECKED") != 263.12f || Application.isEditor)
        {
            yield return StartCoroutine(PerformanceChecker.TestPerformance());
            Quality.SetDefaults(PerformanceChecker.AverageFPS);
        }
        Debug.Log(PerformanceChecker.MedianFPS + " : " + PerformanceChecker.AverageFPS);

        UICameraOrtho.Instance.camera.clearFlags = CameraClearFlags.Depth;

        // The first mode request; with no current mode, Update opens it directly once loadFrames
        // reaches 0.
        Mode = new GameModeMainMenu(Database.Profile.truck);

        yield return null;

        // The ad is preloaded only when the database reports neither item 55 nor item 52 as
        // available.
        if(!Database.GetIAPAvailable(55) && !Database.GetIAPAvailable(52))
            Adverts.PreloadInterstitial();
    }


    public void OnApplicationQuit()
    {
        Database.Save();
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Database.Save();
        }
        else
        {
            if (Mode != null)
            {
                if (Mode is GameModeDrag ||
                    Mode is GameModeFreestyle ||
                    Mode is GameModePractice)
                {
                    // On resume in a driving mode, the pause menu is raised only if time was still
                    // running.
                    if (Time.timeScale != 0.0f)
                    {
                        UIPause.IsPaused = true;
                    }
                }
            }
        }
    }

    void DefaultSettings()
    {
        GameEntities.SystemProperty systemProperty;
        if (Database.GetSystemProperty(Database.SystemPropertyEnum.VibrationEnabled, out systemProperty))
        {
            Vibration.vibration = systemProperty.valBool;
        }
        else
        {
            // Vibration is off when no stored setting exists.
            Vibration.vibration = false;
        }
    }

    bool started = false;
    bool error = false;
    float difference;

    void Update()
    {
        if (!started) return;

        Store.Update();

		// deltaTime is 0 while the time scale is 0, and this guard keeps that frame out of the
		// average.
		if (Time.deltaTime > 0)
			fps.AddValue (1.0f / Time.deltaTime);

        if (Debug.isDebugBuild || Application.isEditor) //for builds
        {
			if (Input.GetKeyUp (KeyCode.Z)) {
				UICameraOrtho.Instance.camera.enabled = !UICameraOrtho.Instance.camera.enabled;
			}
        }

        // Unlike Start, there is no fallback here, so any other reading keeps the current
        // orientation.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else
        if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }

        if (mode != null)
        {
            Generator.Global.ManualUpdate();
           
            mode.ManualUpdate(this);
        }

        if (nextGameMode != null && loadFrames==0)
        {
            if (mode != null)
            {
                // Removing the handlers before Close stops a late loaded event from the old mode
                // from setting gameModeChanged.
                mode.gameModeLoaded = null;
                mode.gameModeProgress = null;
                
                mode.Close(this);
                Database.Save();

                Delayed.RemoveAll();

                // Leaving mode null sends a later Update into the open branch, so a switch between
                // two modes spans at least two frames.
                mode = null;

                DamageInfoCache.Clear();
                Memory.Free();
            }
            else
            {
               
                if (UICameraOrtho.Instance != null && UICameraOrtho.Instance.camera != null)
                    UICameraOrtho.Instance.camera.clearFlags = CameraClearFlags.Depth;
              

                mode = nextGameMode;
                nextGameMode = null;
                // Subscribed before Session and Open, so a loaded event raised during Open still
                // reaches ModeLoaded.
                mode.gameModeLoaded += ModeLoaded;
                mode.Session();
                mode.Open(this);
              
                loading = false;
                // Milliseconds since the request. Example: a request at 10.0 s that opens at 10.75
                // s gives 750.
                loadTime = Mathf.RoundToInt((Time.realtimeSinceStartup - startLoad) * 1000.0f);
				AudioListener.pause = false;

                if(!Database.GetIAPAvailable(55) && !Database.GetIAPAvailable(52))
                {
                    if (mode is GameModeFreestyle || mode is GameModePractice || mode is GameModeDrag)
                    {     
                       
                        Adverts.PreloadInterstitial();
                    }
                }

                // The garage interstitial needs an open database, neither item available, and more
                // than GameVars.AdvertDelay since the last interstitial. Audio is restored at once
                // if the advert fails to show.
                if (Database.Opened && mode.GetType() == typeof(GameModeGarage) && !Database.GetIAPAvailable(55) && !Database.GetIAPAvailable(52) && Adverts.TimeSinceInterstitial > GameVars.AdvertDelay)
                {
                    AudioListener.pause = true;
                    if (!Adverts.ShowInterstitial(AdvertPlatform.InterstitialType.Standard))
                        AudioListener.pause = false;
                }

				Generator.UI.ClearAllFromType ("ui_loading");

                Shader.WarmupAllShaders(); //Good for dynamic shaders
            }
        }
        else if (loadFrames > 0)
        {
            loadFrames--;
        }

        if (gameModeChanged)
        {
            // Example: ModeLoaded(2) lets two Updates decrement skipFrames, and the third closes
            // the info panel and calls Loaded.
            if (skipFrames == 0)
            {
                Generator.UI.CloseInfo();
                gameModeChanged = false;
                mode.Loaded(this);
            }
            else
            {
                skipFrames--;
            }
        }
    }

    void FixedUpdate()
    {
        // Physics steps are forwarded only while a mode is active, not while a switch has left
        // mode null.
        if (mode != null)
            mode.ManualFixedUpdate(this);
    }
}
