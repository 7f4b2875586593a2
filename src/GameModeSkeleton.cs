/*
 * A minimal game mode: Open creates a fixed level, LevelLoaded spawns the profile's truck at the
 * origin, and TruckLoaded registers it as the player truck, gives it tap input and builds its
 * cameras. The update, fixed-update, GUI and Close overrides are empty, so Close clears nothing
 * that was created here.
 */
using UnityEngine;

using GameEntities;
using P31RestKit.Data.Core;

    public class GameModeSkeleton : GameModeBase
    {

        
        private Level loadedLevel;

        public GameModeSkeleton()
        {
            
        }


#region GameMode Functions
        public override void ManualUpdate(GameModeMachine m)
        {

        }

        public override void ManualFixedUpdate(GameModeMachine m)
        {

        }
        public override void Close(GameModeMachine m)
        {

        }

        public override void Open(GameModeMachine m)
        {
            Generator.Levels.Create("level_01", "GameModeMultiFreestyle", Vector3.zero, Quaternion.identity, LevelLoaded);
            
            gameModeLoaded(0);
        }

        public override void ManualGUI(GameModeMachine m)
        {

        }

        /// <summary>
        /// Unlike GameModePractice, the truck is initialised with a null level, although the loaded
        /// level is still passed to CreateCameras.
        /// </summary>
        private void TruckLoaded(CarController truck, int id)
        {
            truck.TruckUpgrades.Initialise(false);
            truck.TruckBody.SetColliderLayers(29 + id);
            truck.SetColliderLayers(14 + id);

            Generator.Trucks.PlayerTruck = truck;
            truck.Initialise(true, null, LevelInfo.Current);

            truck.inputController = new InputiPhone(InputMode.Tap, InputMode.Tap);
            truck.InputController.Initialise(truck);

            Settings.Instance.Game.CreateCameras(truck, loadedLevel);

            truck.ChangePreferredCamera();


        }

        private void LevelLoaded(Level level, int id)
        {
            loadedLevel = level;

            TruckInfo truck;
            Database.Truck(Database.Profile.truck, out truck);
            Generator.Trucks.Create("testTruck", truck, Vector3.zero, Quaternion.identity, TruckLoaded);
        }

#endregion
    }
