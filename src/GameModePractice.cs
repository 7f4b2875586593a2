/*
 * Runs a single-player freestyle practice session. The constructor picks the level and trucks,
 * Open loads sound and UI and starts loading the level, and LevelLoaded then TruckLoaded place the
 * player's truck and build its cameras. Unless the pan is skipped, two static cameras pan in turn,
 * VersusCameraOne then VersusCameraTwo through an animation callback, before BeginFreestyle; a tap
 * or the Select action during the pan jumps straight to it. BeginFreestyle swaps in tap input and
 * shows the start lights and trick UI, and StartFreestyle enables input when the lights reach Go.
 * The static state field gates these steps, and Close tears down what the mode created, keeping
 * the player's truck only when the next mode is the garage.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using GameEntities;
using P31RestKit.Data.Core;
using SD.Tools.Algorithmia.Timers;

    public class GameModePractice : GameModeBase
    {
        /// <summary>
        /// Filled in Open from the profile's truck, and used by LevelLoaded only when no player
        /// truck exists yet.
        /// </summary>
        TruckInfo player;

        /// <summary>
        /// Set by LevelLoaded; TruckLoaded, the pan methods and the camera calls read it, so none
        /// of them may run before the level callback.
        /// </summary>
        private Level loadedLevel;

        private UITrick trick;

        /// <summary>
        /// Static so it outlives a single instance; a new mode sees the previous value until the pan,
        /// a restart's skip of the pan or freestyle sets it again.
        /// </summary>
        public static GameModePracticeState state;
        
        /// <summary>
        /// Only StartingCameras and Freestyle are assigned in this class.
        /// </summary>
        public enum GameModePracticeState
        {
            StartingCameras,
            Freestyle,
            AddingScore,
            Finished,
            Screenshot,
            
        }
        
        /// <summary>
        /// Created by BeginFreestyle; its light-changed callback drives StartFreestyle.
        /// </summary>
        private UILightSimple lights;

        private FreestyleResults freestyleResults;

        private TruckInfo[] competitors;

        PlayerActions actions = new PlayerActions();

        /// <summary>
        /// When true, the camera pan is skipped. The constructor stores its cameraPan argument here
        /// unchanged, and Restart passes true.
        /// </summary>
        bool skipCameraPan;

        /// <summary>
        /// Sets the level globals before Open runs, because Open reads LevelInfo.Current.prefab to
        /// create the level.
        /// </summary>
        public GameModePractice(int level, bool cameraPan)
        {

            LevelInfo levelInfo;
            Database.Level(level, out levelInfo);
            LevelInfo.Current = levelInfo;

            TruckInfo trk;
            Database.Truck(Database.Profile.truck, out trk);

            // The competitor array is built from the player's truck, then adjusted in place
            // through ref by SetDifficulties.
            Database.Trucks(11,true, trk, out competitors);

            Database.SetDifficulties(ref competitors);

            skipCameraPan = cameraPan;

            ChampionshipInfo.Current = null;

        }

        public Level LoadedLevel
        {
            get { return loadedLevel; }
        }

        /// <summary>
        /// Callback from Generator.Levels.Create. A player truck that already exists is moved
        /// rather than recreated, and TruckLoaded is called directly with id 0; otherwise the truck
        /// is created and TruckLoaded arrives as its callback. Only the start point's yaw is kept,
        /// so the truck is placed upright.
        /// </summary>
        public void LevelLoaded(Level level, int id)
        {
            loadedLevel = level;
            level.Initialise(EventInfoType.Freestyle,false);
            
            if (!Generator.Trucks.PlayerTruck)
                Generator.Trucks.Create("player", player, loadedLevel.FreestyleStartPosition.position, Quaternion.Euler(0, loadedLevel.FreestyleStartPosition.rotation.eulerAngles.y, 0), TruckLoaded);
            else
            {
                Generator.Trucks.PlayerTruck.MoveTo(loadedLevel.FreestyleStartPosition.position, Quaternion.Euler(0, loadedLevel.FreestyleStartPosition.rotation.eulerAngles.y, 0));
                TruckLoaded(Generator.Trucks.PlayerTruck, 0);
            }
            
        }

        /// <summary>
        /// Restart replaces this mode with a new practice on the same level with the pan skipped.
        /// EndRun moves to the garage and hands it the player's truck, which Close keeps alive for
        /// that case.
        /// </summary>
        public void InputPauseDelegate(PauseMenuAction action)
        {
            if (action == PauseMenuAction.Restart)
            {
                skipCameraPan = true;
                GameModeMachine.Instance.Mode = new GameModePractice(LevelInfo.CurrentOID, skipCameraPan);
            }
            else if (action == PauseMenuAction.EndRun)
            {
                GameModeMachine.Instance.Mode = new GameModeGarage(LevelInfo.Current, Generator.Trucks.PlayerTruck);
            }
        }
        
        /// <summary>
        /// The two pan cameras are created here, before the delayed VersusCameraOne or
        /// BeginFreestyle looks them up by name in CameraList.
        /// </summary>
        private void TruckLoaded(CarController truck, int id)
        {
            // With id 0 these set layer 29 on the body and 14 on the truck; the body's layer is
            // then set again to TruckBody1 below.
            truck.TruckBody.SetColliderLayers(29 + id);
            truck.SetColliderLayers(14 + id);

            Generator.Trucks.PlayerTruck = truck;

            truck.TruckUpgrades.Initialise(false);

            truck.TruckBody.SetColliderLayers(LayerMask.NameToLayer("TruckBody1"));
            truck.Initialise(true,loadedLevel, LevelInfo.Current);
            

            Settings.Instance.Game.CreateCameras(truck, loadedLevel);


            // Pan 1 starts at StartingCamerasStartPoint[0] and Pan 2 at [1]; the pan methods move
            // them to end points [2] and [3].
            Generator.Cameras.CreateStatic("Pan 1", loadedLevel, null, loadedLevel.StartingCamerasStartPoint[0].position, loadedLevel.StartingCamerasStartPoint[0].rotation, 70, false);
            Generator.Cameras.CreateStatic("Pan 2", loadedLevel, null, loadedLevel.StartingCamerasStartPoint[1].position, loadedLevel.StartingCamerasStartPoint[1].rotation, 70, false);

            // Tagged "GameModePractice" so Close can cancel the pending pan with
            // Delayed.RemoveAll. A restart skips the pan; the state left by the run before is
            // reset so that BeginFreestyle runs.
            if (skipCameraPan)
            {
                state = GameModePracticeState.StartingCameras;
                Delayed.Skip(BeginFreestyle, 1, "GameModePractice");
            }
            else
                Delayed.Skip(VersusCameraOne, 1, "GameModePractice");

            DamageTarget.PrepareAll();
        }

        /// <summary>
        /// Parameterless form, so BeginFreestyle can be queued through Delayed.Skip.
        /// </summary>
        void BeginFreestyle()
        {
            BeginFreestyle(null);
        }

        public override void Session()
        {
            sessionVisit++;
        }

        #region GameMode Functions
        /// <summary>
        /// The level loads through a callback, so everything that needs the level or the truck
        /// happens in LevelLoaded and TruckLoaded. The drive button is created hidden and shown by
        /// BeginFreestyle.
        /// </summary>
        public override void Open(GameModeMachine m)
        {
            Jukebox.Instance.NextTrack();
            UIScreenshot.Reset();
            UIPause.AddDelegate(InputPauseDelegate);

            

            SoundManager.Load(SoundGroup.Game);

            Jukebox.Volume = 80;
            
            Database.Truck(Database.Profile.truck, out player);

            Generator.Levels.Create(LevelInfo.Current.prefab, "GameModePractice", Vector3.zero, Quaternion.identity, LevelLoaded, 1);

            Generator.UI.CreateImmediate("ui_button_drive", "ui_button_drive", "ui_button_drive").GetComponent<Menu>().Visibility = false;
            UIButtonDrive.Instance.ButtonPause.SetInputDelegate(PauseDelegate);
            UIButtonDrive.Instance.Mode(GetType());
            UIManager.instance.SetMouseTouchPtrListener(InputDelegate);
            
            gameModeLoaded(5);
        }

        #region Pan Cameras
        
        /// <summary>
        /// First pan step. Setting state lets taps and Select skip the pan. Only the rotation tween
        /// carries the completion callback, which starts VersusCameraTwo; end point and speed both
        /// use index 2.
        /// </summary>
        public void VersusCameraOne()
        {
            state = GameModePracticeState.StartingCameras;

            Generator.Cameras.EnableCamera("Pan 1");

            AnimatePosition.Do(Generator.Cameras.CameraList["Pan 1"].Camera.gameObject, EZAnimation.ANIM_MODE.To, loadedLevel.StartingCamerasEndPoint[2].position, EZAnimation.linear, loadedLevel.StartingCameraSpeed[2], 1, null, null);
            AnimateRotation.Do(Generator.Cameras.CameraList["Pan 1"].Camera.gameObject, EZAnimation.ANIM_MODE.To, loadedLevel.StartingCamerasEndPoint[2].rotation.eulerAngles, EZAnimation.linear, loadedLevel.StartingCameraSpeed[2], 1, null, VersusCameraTwo);
            
        }

        /// <summary>
        /// Second pan step, started when Pan 1's rotation finishes. Pan 2 uses end point and speed
        /// index 3, and its rotation completion calls BeginFreestyle.
        /// </summary>
        public void VersusCameraTwo(EZAnimation animation)
        {
            Generator.Cameras.EnableCamera("Pan 2");

            AnimatePosition.Do(Generator.Cameras.CameraList["Pan 2"].Camera.gameObject, EZAnimation.ANIM_MODE.To, loadedLevel.StartingCamerasEndPoint[3].position, EZAnimation.linear, loadedLevel.StartingCameraSpeed[3], 0, null, null);
            AnimateRotation.Do(Generator.Cameras.CameraList["Pan 2"].Camera.gameObject, EZAnimation.ANIM_MODE.To, loadedLevel.StartingCamerasEndPoint[3].rotation.eulerAngles, EZAnimation.linear, loadedLevel.StartingCameraSpeed[3], 0, null, BeginFreestyle);
            
        }
        
        #endregion
        
        /// <summary>
        /// Pauses on a tap of the pause button, but only while the drive button is shown, so a tap
        /// during the pan does not pause.
        /// </summary>
        public void PauseDelegate(ref POINTER_INFO ptr)
        {
            if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && UIButtonDrive.Instance.Visibility)
            {
                UIPause.IsPaused = true;
            }
        }
        
        /// <summary>
        /// Passes a copy of the by-value pointer to the ref overload.
        /// </summary>
        private void InputDelegate(POINTER_INFO ptr)
        {
            InputDelegate(ref ptr);
        }

        /// <summary>
        /// A tap while the pan is running stops all tweens and starts freestyle at once;
        /// BeginFreestyle's state guard keeps a second start from doing anything.
        /// </summary>
        private void InputDelegate(ref POINTER_INFO ptr)
        {

            
            if (state == GameModePracticeState.StartingCameras)
            {
                if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
                {
                    EZAnimator.instance.StopAll();

                    
                    SoundManager.Play("TAP");
                    BeginFreestyle(null);
                }
            }
        }

        /// <summary>
        /// The first two checks are identical. After the first has called BeginFreestyle, state is
        /// Freestyle, so the second does not fire. The third pauses on Cancel whenever it is not
        /// already paused.
        /// </summary>
        protected void OnKeydown()
        {
            if ((PlayerActions.Select.IsPressed && PlayerActions.Select.HasChanged) && state == GameModePracticeState.StartingCameras)
            {
                EZAnimator.instance.StopAll();
                SoundManager.Play("TAP");
                BeginFreestyle(null);
            }

            if ((PlayerActions.Select.IsPressed && PlayerActions.Select.HasChanged) && state == GameModePracticeState.StartingCameras)
            {
                EZAnimator.instance.StopAll();
                SoundManager.Play("TAP");
                BeginFreestyle(null);
            }

            if ((PlayerActions.Cancel.IsPressed && PlayerActions.Cancel.HasChanged) && !UIPause.IsPaused)
            {
                UIPause.IsPaused = true;

            }

        }

        /// <summary>
        /// Polls the keyboard and controller actions once per frame.
        /// </summary>
        public override void ManualUpdate(GameModeMachine m)
        {
            OnKeydown();
        }

        /// <summary>
        /// Hides the drive button while the screenshot UI is up; the callback given to
        /// UIScreenshot.Create shows it again.
        /// </summary>
        private void Screenshot(ref POINTER_INFO ptr)
        {
            if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
            {
                UIButtonDrive.Instance.Visibility = false;
                UIScreenshot.Create(() =>
                {
                    UIButtonDrive.Instance.Visibility = true;
                }, null);
            }
        }

        /// <summary>
        /// Guarded by state so that a skipped pan and the pan's own completion callback cannot
        /// start the freestyle twice. A pan not yet started is dropped, so it cannot start later.
        /// </summary>
        public void BeginFreestyle(EZAnimation animation)
        {
            if (state != GameModePracticeState.Freestyle)
            {
                Delayed.RemoveAll(VersusCameraOne);
                UIButtonDrive.Instance.SetScreenshot(Screenshot);
                
                state = GameModePracticeState.Freestyle;

                Generator.Cameras.DisableCamera("Pan 1");
                Generator.Cameras.DisableCamera("Pan 2");

                lights = Generator.UI.CreateImmediate("ui_lights", "GameModePractice", "ui_lights").GetComponent<UILightSimple>();
                lights.AddLightChangedDelegate(StartFreestyle);

                // Input starts disabled and is allowed only when the lights reach Go in
                // StartFreestyle.
                Generator.Trucks.PlayerTruck.inputController = new InputiPhone(InputMode.Tap, InputMode.Tap);

                iphone = (InputiPhone)Generator.Trucks.PlayerTruck.inputController;
                iphone.Initialise(Generator.Trucks.PlayerTruck);
                iphone.AllowInput = false;


                // The trick display is shown now, with its timer hidden, but it is bound to the
                // truck's TrickController only at Go.
                trick = Generator.UI.CreateImmediate("score", "GameModePractice", "ui_trick").GetComponent<UITrick>();
                trick.Visibility = true;
                trick.timer.Visibility = false;
                
                
                Generator.Trucks.PlayerTruck.ChangePreferredCamera();

                Generator.Trucks.PlayerTruck.TrickController.Enable();
                Generator.Trucks.PlayerTruck.TrickController.OverTimeAllowed = false;
                lights.Show(0.25f, 1.5f);
                UIButtonDrive.Instance.Visibility = true;
            }
        }

        /// <summary>
        /// Set in BeginFreestyle and read again in StartFreestyle.
        /// </summary>
        private InputiPhone iphone;

        private static OnDone xp;

        /// <summary>
        /// Runs when the garbage collector reclaims the instance, not when Close is called.
        /// </summary>
        ~GameModePractice()
        {
            Debug.Log("GameModePractice Destroyed");
        }

        /// <summary>
        /// Called on each light change, but acts only on Go. The controller is read back from the
        /// truck; the explicit cast throws if the controller is of another type, and the null check
        /// covers only a missing controller.
        /// </summary>
        public void StartFreestyle(UILightSimple.Lights light)
        {
            if (light == UILightSimple.Lights.Go)
            {
                iphone.AllowInput = true;
                lights.Hide(0.5f, 1.5f);

                iphone = (InputiPhone)Generator.Trucks.PlayerTruck.inputController;

                if (iphone != null)
                {
                    iphone.Initialise(Generator.Trucks.PlayerTruck);
                }

                trick.Initialise(Generator.Trucks.PlayerTruck.TrickController);
            }
        }

        /// <summary>
        /// Pan tweens are stopped before the cameras are cleared, and delayed calls tagged for this
        /// mode are dropped, so a pending pan cannot fire into the next mode.
        /// </summary>
        public override void Close(GameModeMachine m)
        {
            DamageTarget.Clear();

            UIPause.RemoveDelegate();

            if (Generator.Trucks.PlayerTruck)
            {
                Generator.Trucks.PlayerTruck.DeInitialise();

            }            

            Skidmarks.Reset();
            UIManager.instance.RemoveMouseTouchPtrListener(InputDelegate);

            // The pan cameras are created only in TruckLoaded, so they may be absent if the mode
            // closes earlier; indexing a missing key would throw.
            if (Generator.Cameras.CameraList.ContainsKey("Pan 1"))
            {
                EZAnimator.instance.Stop(Generator.Cameras.CameraList["Pan 1"].Camera.gameObject);
            }
            if (Generator.Cameras.CameraList.ContainsKey("Pan 2"))
            {
                EZAnimator.instance.Stop(Generator.Cameras.CameraList["Pan 2"].Camera.gameObject);
            }

            EZAnimator.instance.EndAll();

            Delayed.RemoveAll("GameModePractice");

            UIButtonDrive.Instance.Visibility = false;

            // The player's truck survives only when the next mode's string form is
            // "GameModeGarage", which matches EndRun handing the truck to the garage.
            if (GameModeMachine.Instance.NextGameMode != null &&
                GameModeMachine.Instance.NextGameMode.ToString() == "GameModeGarage")
                Generator.Trucks.ClearAllExcept(Generator.Trucks.PlayerTruck);
            else
                Generator.Trucks.ClearAll();

            Generator.Cameras.ClearAll();
            Generator.Timers.ClearAll();
            Generator.Levels.ClearAll();
            Generator.UI.ClearAllFromType("ui_button_drive");

            Generator.Objects.ClearAllFromType("GameModePractice");

            Generator.UI.ClearAllFromType("GameModePractice");
            
            // Removes every remaining delayed call, not just those tagged for this mode.
            Delayed.RemoveAll();

            DamageTargetSettings.DestroyAll();
        }

        #endregion
    }
