// Stand-in for the Prime31 Google Play billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). Billing is supported and the inventory lists the asked products with a price, but nothing is
// paid: a purchase fails as cancelled, unpaid. Only a test's own call to GoogleIAB.PayNextPurchaseForTest() makes
// the next purchase go through. Results come back on a later frame, as the plug-in's do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class GoogleIAB
	{
		static bool logging;
		static bool payNext;
		static int orders;
		// Paid purchases the game has not consumed yet (only ever filled by a test-paid purchase).
		static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

		static void Log(string message)
		{
			if (logging)
				Debug.Log("GoogleIAB: " + message);
		}

		public static void enableLogging(bool shouldEnable)
		{
			logging = shouldEnable;
		}

		public static void init(string publicKey)
		{
			Log("init");
			GoogleIABManager.Raise(() => GoogleIABManager.billingSupportedEvent?.Invoke());
		}

		public static void queryInventory(string[] skus)
		{
			Log("queryInventory " + skus.Length + " skus");
			List<GooglePurchase> purchases = owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
				infos.Add(new GoogleSkuInfo { productId = sku, price = "$0.99", title = sku, description = sku });
			GoogleIABManager.Raise(() => GoogleIABManager.queryInventorySucceededEvent?.Invoke(purchases, infos));
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			Log("purchaseProduct " + sku);
			if (!payNext)
			{
				// Response 1 is "user canceled": nothing was paid.
				GoogleIABManager.Raise(() => GoogleIABManager.purchaseFailedEvent?.Invoke("User canceled: purchase not paid (billing stand-in)", 1));
				return;
			}
			payNext = false;
			GooglePurchase purchase = new GooglePurchase { productId = sku, orderId = "TEST." + (++orders), signature = "", purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
			owned.Add(purchase);
			GoogleIABManager.Raise(() => GoogleIABManager.purchaseSucceededEvent?.Invoke(purchase));
		}

		public static void consumeProduct(string sku)
		{
			Log("consumeProduct " + sku);
			owned.RemoveAll(p => p.productId == sku);
		}

		/// TEST ONLY: the next purchaseProduct succeeds as paid. Nothing in the game or the start calls this.
		public static void PayNextPurchaseForTest()
		{
			payNext = true;
		}
	}

	/// Raises the billing events; a hidden object delivers them on the next frame.
	public class GoogleIABManager : MonoBehaviour
	{
		public static Action billingSupportedEvent;
		public static Action<string> billingNotSupportedEvent;
		public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static Action<string> queryInventoryFailedEvent;
		public static Action<GooglePurchase> purchaseSucceededEvent;
		public static Action<string, int> purchaseFailedEvent;

		static GoogleIABManager instance;
		readonly Queue<Action> pending = new Queue<Action>();

		internal static void Raise(Action raise)
		{
			if (instance == null)
				instance = new GameObject("GoogleIABManager").AddComponent<GoogleIABManager>();
			instance.pending.Enqueue(raise);
		}

		void Update()
		{
			for (int n = pending.Count; n > 0; n--)
				pending.Dequeue()();
		}
	}

	public class GooglePurchase
	{
		public enum GooglePurchaseState
		{
			Purchased
		}

		public string productId;
		public string orderId;
		public string signature;
		public GooglePurchaseState purchaseState;

		public override string ToString()
		{
			return "<GooglePurchase> productId: " + productId + ", orderId: " + orderId + ", purchaseState: " + purchaseState;
		}
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
		public string title;
		public string description;
	}
}

namespace P31RestKit.Data.Core
{
	// Named in a using by the game; a namespace needs a type to exist.
	internal static class NamespaceMarker
	{
	}
}

namespace P31Store
{
	internal static class NamespaceMarker
	{
	}
}
