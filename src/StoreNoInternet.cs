/*
 * Store used without network access. Initialise runs the usual setup, and the purchase, restore
 * and callback overrides have empty bodies. The product list is generated locally from the id
 * array and reported at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreNoInternet : Store
{

    public StoreNoInternet()
    {

    }

    public override void Initialise()
    {
        SetProductIdentifiers();
        GenerateDefaultProducts();
        SetShopCallbacks();
    }

    protected override void SetProductIdentifiers()
    {
        // Unprefixed upper-case ids. This list ends at UPGRADE_51, so UPGRADE_52 to UPGRADE_61 and
        // TRUCK_59, which the other stores list, get no product here.
        productIdentifiers =
                new string[] {
                "UPGRADE_01",
                    "UPGRADE_2",
                    "UPGRADE_3",
                    "UPGRADE_4",
                    "UPGRADE_5",
                    "UPGRADE_6",
                    "UPGRADE_7",
                    "UPGRADE_8",
                    "UPGRADE_9",
                    "UPGRADE_10",
                    "UPGRADE_11",
                    "UPGRADE_12",
                    "UPGRADE_13",
                    "UPGRADE_14",
                    "UPGRADE_15",
                    "UPGRADE_16",
                    "UPGRADE_17",
                    "UPGRADE_18",
                    "UPGRADE_19",
                    "UPGRADE_20",
                    "UPGRADE_21",
                    "UPGRADE_22",
                    "UPGRADE_23",
                    "UPGRADE_24",
                    "UPGRADE_25",
                    "UPGRADE_26",
                    "UPGRADE_27",
                    "UPGRADE_28",
                    "UPGRADE_29",
                    "UPGRADE_35",
                    "UPGRADE_36",
                    "UPGRADE_37",
                    "UPGRADE_38",
                    "UPGRADE_39",
                    "UPGRADE_40",
                    "UPGRADE_41",
                    "UPGRADE_42",
                    "UPGRADE_43",
                    "UPGRADE_44",
                    "UPGRADE_45",
                    "UPGRADE_46",
                    "UPGRADE_47",
                    "UPGRADE_48",
                    "TRUCK_26",
                    "TRUCK_27",
                    "TRUCK_28",
                    "TRUCK_29",
                    "TRUCK_30",
                    "TRUCK_49",
                    "TRUCK_50",
                    "UNLOCK_LEVELS",
                    "UNLOCK_TRUCKS",
                    "UNLOCK_EVERYTHING",
                    "MULTIPLIER_2",
                    "MULTIPLIER_3",
                    "REMOVE_ADS",
                    "CASH_1",
                    "CASH_2",
                    "CASH_3",
                    "UPGRADE_51"
                };
    }

    protected override void SetShopCallbacks()
    {

    }
    protected override void PurchaseProductThroughSpecificStore(GenericStoreProduct product)
    {

    }

    /// <summary>
    /// Builds one product per id with fixed prices and reports the list through ProductListReceived
    /// before returning. For example, UPGRADE_3 gets title UPGRADE_3, description UPGRADE_3
    /// DESCRIPTION, formattedPrice $0.99 and price 0.99.
    /// </summary>
    public override void GetProductListFromServer()
    {
        // A new list on every call, so repeated calls do not accumulate entries.
        List<GenericStoreProduct> temp = new List<GenericStoreProduct>();

        foreach (string id in productIdentifiers)
        {
            GenericStoreProduct p = new GenericStoreProduct();
            p.productIdentifier = id;
            p.formattedPrice = "$0.99";
            p.price = "0.99";
            p.title = id;
            p.description = id + " DESCRIPTION";
            temp.Add(p);
        }

        ProductListReceived(temp);
    }

    protected override void RestorePurchasesFromAppStore()
    {

    }

    public override void RestorePurchasesFromDevice()
    {
     
    }
}
