// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): an interstitial ad loads at once, and showing
// it only writes to the log. No ad is ever bought through, so the in-app purchase processor is only kept.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public interface IInAppPurchaseResult
	{
		string ProductId { get; }
		void FinishPurchase();
	}

	public interface IDefaultInAppPurchaseProcessor
	{
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;
		IDefaultInAppPurchaseProcessor purchaseProcessor;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void SetInAppPurchaseProcessor(IDefaultInAppPurchaseProcessor processor)
		{
			purchaseProcessor = processor;
		}

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			Debug.Log("Interstitial ad loaded: " + adUnitId);
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		// An ad is shown once; it must be loaded again to be shown again.
		public void Show()
		{
			if (!loaded)
				return;
			loaded = false;
			Debug.Log("Interstitial ad shown: " + adUnitId);
		}

		public void Destroy()
		{
			loaded = false;
			Debug.Log("Interstitial ad destroyed: " + adUnitId);
		}
	}
}
