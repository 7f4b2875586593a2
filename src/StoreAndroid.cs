/*
 * Connects the shared Store flow to Google Play billing through GoogleIAB and GoogleIABManager.
 * Requests go out as GoogleIAB calls, and results come back through handlers attached to the
 * manager's static events. Those handlers convert Google purchases and SKUs into
 * GenericStoreTransaction and GenericStoreProduct. They then pass them to base Store methods such
 * as ProcessTransaction, ProductListReceived, PurchaseSucceeded and PurchaseFailed. The id of the
 * product being bought is kept between the purchase call and its result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class StoreAndroid : Store
{
    /// <summary>
    /// Set on every purchase request and read by purchaseFailedEvent, whose arguments carry no
    /// product id. Only the most recent request is remembered, so overlapping purchases share this
    /// value.
    /// </summary>
    string currentProductIdentifier;

#region Product queue - android only

    /// <summary>
    /// billingSupportedEvent appends every product id here each time it fires, without checking for
    /// duplicates.
    /// </summary>
    protected List<string> ProductQueue = new List<string>();

    /// <summary>
    /// Accumulates products across every successful inventory query for the life of this object.
    /// The whole list, not just the latest SKUs, goes to ProductListReceived.
    /// </summary>
    List<GenericStoreProduct> GenericProducts = new List<GenericStoreProduct>();

#endregion

	public StoreAndroid()
	{
        
	}
	
	/// <summary>
	/// Identifiers are set first. Handlers are attached before GoogleIAB.init so that events raised
	/// once billing starts, such as billing support, already reach this object.
	/// </summary>
	public override void Initialise()
	{
        SetProductIdentifiers();
        GenerateDefaultProducts();
        SetShopCallbacks();


        string LocalPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        GoogleIAB.init(LocalPublicKey);
    }
	
	protected override void SetProductIdentifiers()
	{
        // Same order as the iOS and editor lists. Inventory queries and ConsumeAllDevice read this
        // array, so an id missing here is never queried or consumed.
        productIdentifiers = 
            new string[] {
                "upgrade_01",
                "upgrade_02",
                "upgrade_03",
                "upgrade_04",
                "upgrade_05",
                "upgrade_06",
                "upgrade_07",
                "upgrade_08",
                "upgrade_09",
                "upgrade_10",
                "upgrade_11",
                "upgrade_12",
                "upgrade_13",
                "upgrade_14",
                "upgrade_15",
                "upgrade_16",
                "upgrade_17",
                "upgrade_18",
                "upgrade_19",
                "upgrade_20",
                "upgrade_21",
                "upgrade_22",
                "upgrade_23",
                "upgrade_24",
                "upgrade_25",
                "upgrade_26",
                "upgrade_27",
                "upgrade_28",
                "upgrade_29",
                "upgrade_35",
                "upgrade_36",
                "upgrade_37",
                "upgrade_38",
                "upgrade_39",
                "upgrade_40",
                "upgrade_41",
                "upgrade_42",
                "upgrade_43",
                "upgrade_44",
                "upgrade_45",
                "upgrade_46",
                "upgrade_47",
                "upgrade_48",
                "truck_26",
                "truck_27",
                "truck_28",
                "truck_29",
                "truck_30",
                "truck_49",
                "truck_50",
                "unlock_levels",
                "unlock_trucks",
                "unlock_everything",
                "multiplier_2",
                "multiplier_3",
                "remove_ads",
                "cash_1",
                "cash_2",
                "cash_3",
                "upgrade_51",
                "upgrade_52",
                "upgrade_53",
                "upgrade_54",
                "upgrade_55",
                "upgrade_56",
                "upgrade_57",
                "upgrade_58",
                "upgrade_59",
                "upgrade_60",
                "upgrade_61",
                "truck_59"
            };
	}

    /// <summary>
    /// Sends one consume request per id in productIdentifiers, owned or not. Nothing here waits for
    /// or checks the outcome.
    /// </summary>
    protected override void ConsumeAllDevice()
    {
        foreach (string id in productIdentifiers)
        {
            GoogleIAB.consumeProduct(id);
        }
    }

    /// <summary>
    /// Uses += on static events, so each call adds another handler and a second call would deliver
    /// every event twice.
    /// </summary>
    protected override void SetShopCallbacks()
	{
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;

        GoogleIAB.enableLogging(Debug.isDebugBuild);
    }

    protected override void PurchaseProductThroughSpecificStore(GenericStoreProduct product)
    {
        if(product == null)
        {
            throw new Exception("Product is null, cannot purchase a null product");
        }
        currentProductIdentifier = product.productIdentifier;
        GoogleIAB.purchaseProduct(product.productIdentifier);
    }

    #region Listening to Callbacks

    void billingSupportedEvent()
    {
        foreach (string id in productIdentifiers)
        {
            ProductQueue.Add(id);
        }
    }

    void billingNotSupportedEvent(string error)
    {
    }

    /// <summary>
    /// Handles the results of every queryInventory call, including both restore paths. Purchased
    /// items become transactions for ProcessTransaction. Each SKU is converted and added unless
    /// Contains finds an equal product, and then the accumulated list is reported.
    /// </summary>
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        foreach (GooglePurchase googlePurchase in purchases)
        {
            int index = GetProductIndex(googlePurchase.productId);
            // Purchases in any other state are skipped and produce no transaction.
            if (googlePurchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
            {
                GenericStoreTransaction transaction = GooglePurchaseToGenericTransation(googlePurchase);
                ProcessTransaction(transaction); // Check for valid purchases
            }
        }

        foreach (GoogleSkuInfo googleSkuInfo in skus)
        {
            int index = GetProductIndex(googleSkuInfo.productId);
            GenericStoreProduct product = GoogleSKUToGenericProduct(googleSkuInfo);
            
            if(!GenericProducts.Contains(product))
            {
                GenericProducts.Add( product );
            }
        }

        ProductListReceived(GenericProducts);
    }

    void queryInventoryFailedEvent(string error)
    {
        ProductListFailed(error);
    }

    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        DebugHelper.StoreLog("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }

    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        DebugHelper.StoreLog("purchaseSucceededEvent: " + purchase);

        PurchaseSucceeded( GooglePurchaseToGenericTransation(purchase) );
    }
    void purchaseFailedEvent(string error, int code)
    {
        Debug.Log("Purchased failed: " + error + " : " + code);
        // Codes 7 and 0 are reported as success, with a transaction built from
        // currentProductIdentifier alone, so it has no receipt and no order id. Every other code
        // goes to PurchaseFailed with the error text.
        if (code == 7 || code == 0 ) // PURCHASE_ERROR_ALREADY_OWNED
            PurchaseSucceeded( new GenericStoreTransaction(currentProductIdentifier) );
        else
        {
            DebugHelper.StoreLog("purchaseFailedEvent: " + error);
            PurchaseFailed(error);
        }
    }

    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        DebugHelper.StoreLog("consumePurchaseSucceededEvent: " + purchase);
    }

    void consumePurchaseFailedEvent(string error)
    {
        DebugHelper.StoreLog("consumePurchaseFailedEvent: " + error);
    }
    #endregion

	/// <summary>
	/// Asynchronous: the outcome arrives in queryInventorySucceededEvent or
	/// queryInventoryFailedEvent.
	/// </summary>
	public override void GetProductListFromServer()
	{
		DebugHelper.StoreLog ("GetProductListFromServer ");
		GoogleIAB.queryInventory( productIdentifiers );
	}

	/// <summary>
	/// The purchase signature is stored in base64EncodedTransactionReceipt, orderId becomes
	/// transactionIdentifier, and quantity is always 1.
	/// </summary>
	public static GenericStoreTransaction GooglePurchaseToGenericTransation(GooglePurchase purchase)
	{
		return new GenericStoreTransaction(){
			productIdentifier = purchase.productId,
			base64EncodedTransactionReceipt = purchase.signature,
			transactionIdentifier = purchase.orderId,
			quantity = 1
		};
	}

	/// <summary>
	/// The SKU's price string goes to formattedPrice, and price is left unset.
	/// </summary>
	public static GenericStoreProduct GoogleSKUToGenericProduct(GoogleSkuInfo sku)
	{
		return new GenericStoreProduct(){
			productIdentifier = sku.productId,
			formattedPrice = sku.price,
			description = sku.description,
			title = sku.title
		};
	}

	public override void Consume(GenericStoreTransaction transaction)
	{
		GoogleIAB.consumeProduct(transaction.productIdentifier);
	}

    /// <summary>
    /// Restoring reuses the inventory query, so owned items are processed again through
    /// queryInventorySucceededEvent.
    /// </summary>
    protected override void RestorePurchasesFromAppStore()
    {
        GoogleIAB.queryInventory(productIdentifiers);
    }

    public override void RestorePurchasesFromDevice()
    {
     
            GoogleIAB.queryInventory(productIdentifiers);

    }
}
