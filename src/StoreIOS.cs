/*
 * Fills the Store contract for iOS. Initialise runs the same setup sequence as the other stores,
 * with reverse-domain product ids. SetShopCallbacks, the purchase, product-list and app-store
 * restore overrides all have empty bodies, and restoring from the device only logs a message. The
 * protected handlers deal with restore and purchase outcomes. They close the info panel and then
 * record the restore result in Database, forward a failure to PurchaseFailed, or report a
 * cancellation to the waiting purchase callback.
 */
using UnityEngine;

public class StoreIOS : Store
{

        public StoreIOS()
        {

        }

     
        /// <summary>
        /// Writes true to the InAppRestored system property, then calls Refresh on the current
        /// GameModeMachine mode.
        /// </summary>
        protected void RestoredPurchasesSucceeded()
        {
            Generator.UI.CloseInfo();
            Database.SetSystemProperty(Database.SystemPropertyEnum.InAppRestored, true);
            GameModeMachine.Instance.Mode.Refresh();
        }


        /// <summary>
        /// Writes false to InAppRestored; unlike the success path, the game mode is not refreshed.
        /// </summary>
        protected void RestoredPurchasesFailed(string error)
        {
            Generator.UI.CloseInfo();

            Database.SetSystemProperty(Database.SystemPropertyEnum.InAppRestored, false);
        }


        protected override void PurchaseProductThroughSpecificStore(GenericStoreProduct product)
        {

        }

        public override void GetProductListFromServer()
        {

        }

        protected override void RestorePurchasesFromAppStore()
        {

        }

        public override void RestorePurchasesFromDevice()
        {
           // Only logs; no transactions are read or restored here.
           DebugHelper.StoreLog("No saved transactions");
                }

        /// <summary>
        /// Same three steps, in the same order, as the other Store subclasses. No billing service
        /// is started here.
        /// </summary>
        public override void Initialise()
        {
            DebugHelper.StoreLog("Initialize(): StoreIOS");

            SetProductIdentifiers();
            GenerateDefaultProducts();
            SetShopCallbacks();

        }

        protected override void SetProductIdentifiers()
        {

            // Upper case with a reverse-domain prefix, in the same order as the Android list entry
            // for entry. Cash packs end in A, B and C instead of 1, 2 and 3, and only the first
            // upgrade id is zero-padded.
            productIdentifiers =
                new string[] {
                "com.zalrizo.monstertruckdestruction.UPGRADE_01",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_2",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_3",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_4",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_5",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_6",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_7",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_8",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_9",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_10",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_11",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_12",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_13",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_14",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_15",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_16",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_17",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_18",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_19",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_20",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_21",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_22",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_23",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_24",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_25",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_26",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_27",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_28",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_29",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_35",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_36",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_37",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_38",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_39",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_40",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_41",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_42",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_43",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_44",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_45",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_46",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_47",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_48",
                    "com.zalrizo.monstertruckdestruction.TRUCK_26",
                    "com.zalrizo.monstertruckdestruction.TRUCK_27",
                    "com.zalrizo.monstertruckdestruction.TRUCK_28",
                    "com.zalrizo.monstertruckdestruction.TRUCK_29",
                    "com.zalrizo.monstertruckdestruction.TRUCK_30",
                    "com.zalrizo.monstertruckdestruction.TRUCK_49",
                    "com.zalrizo.monstertruckdestruction.TRUCK_50",
                    "com.zalrizo.monstertruckdestruction.UNLOCK_LEVELS",
                    "com.zalrizo.monstertruckdestruction.UNLOCK_TRUCKS",
                    "com.zalrizo.monstertruckdestruction.UNLOCK_EVERYTHING",
                    "com.zalrizo.monstertruckdestruction.MULTIPLIER_2",
                    "com.zalrizo.monstertruckdestruction.MULTIPLIER_3",
                    "com.zalrizo.monstertruckdestruction.REMOVE_ADS",
                    "com.zalrizo.monstertruckdestruction.CASH_A",
                    "com.zalrizo.monstertruckdestruction.CASH_B",
                    "com.zalrizo.monstertruckdestruction.CASH_C",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_51",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_52",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_53",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_54",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_55",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_56",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_57",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_58",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_59",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_60",
                    "com.zalrizo.monstertruckdestruction.UPGRADE_61",
                    "com.zalrizo.monstertruckdestruction.TRUCK_59"
                };
        }

        protected override void SetShopCallbacks()
        {
          
        }

        /// <summary>
        /// Passes the message unchanged to the base PurchaseFailed.
        /// </summary>
        protected void PurchaseFailedIOS(string message)
        {
            PurchaseFailed(message);
        }

        /// <summary>
        /// Kept apart from the failure path. Delayed work under the StorePurchase key is removed
        /// first, so nothing queued under it runs after the cancellation. The info panel then
        /// closes. A registered purchaseCallback receives Cancelled with a null transaction;
        /// without one, a confirmation dialog tells the player instead.
        /// </summary>
        protected void PurchaseCancelledIOS(string message)
        {
            Delayed.RemoveAll("StorePurchase");

            Generator.UI.CloseInfo();
            if (purchaseCallback != null)
            {
                purchaseCallback(StoreResultEnum.Cancelled, null);
            }
            else
            {
                Generator.UI.Confirm(null, "Purchase Cancelled", "Your purchase has been cancelled", "OK");
            }
        }
    }
