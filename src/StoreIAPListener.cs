/*
 * Finishes each completed in-app purchase, queues its result on Store.ToProcess, and accepts every
 * SKU as valid.
 */
using GoogleMobileAds.Api;


public class StoreIAPListener : IDefaultInAppPurchaseProcessor
{
    public StoreIAPListener()
    {

    }

    public void ProcessCompletedInAppPurchase(IInAppPurchaseResult result)
    {
        result.FinishPurchase();
        Store.ToProcess.Enqueue(result);
    }

    public bool IsValidPurchase(string sku)
    {
        return true;
    }

    public string AndroidPublicKey
    {
        get
        {
            return "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        }
    }
}
