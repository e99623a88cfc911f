// Stand-in for Prime31 IAP Combo with the Google IAB plug-in (IAP, IAPProduct, GooglePurchase, GoogleIAB): billing answers unpaid.
// The store has its catalogue (Prime31IAPProducts.csv beside this file: product ID, price, currency code) and answers a
// product request, on a later frame, with the requested IDs that it lists. Every purchase fails and the store holds no earlier
// purchase, unless a test marks a purchase paid or adds one; a test may also leave the store without its list (no connection).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class IAPProduct
{
	public string productId;
	public string price;
	public string currencyCode;
}

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		purchased
	}

	public string productId;
	public string developerPayload = "";
	public GooglePurchaseState purchaseState;
}

public static class GoogleIAB
{
	public static void consumeProduct(string sku)
	{
		// a new list: the game consumes while it goes through the old one
		IAP.androidPurchasedItems = IAP.androidPurchasedItems.Where(p => p.productId != sku).ToList();
	}
}

public static class IAP
{
	// Google's list of purchases not yet consumed; the store stand-in has none
	public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();

	private static bool testOffline;
	private static HashSet<string> testPaid = new HashSet<string>();

	public static void init(string androidPublicKey)
	{
	}

	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		List<IAPProduct> products = testOffline ? new List<IAPProduct>() : Catalogue().Where(p => androidSkus.Contains(p.productId)).ToList();
		StoreAnswer.Next(() => completionHandler(products));
	}

	public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		Purchase(productId, completionHandler);
	}

	public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
	{
		Purchase(productId, completionHandler);
	}

	public static void restoreCompletedTransactions(Action<string> completionHandler)
	{
		// nothing to restore: the handler is called once per restored product, so never
	}

	private static List<IAPProduct> Catalogue()
	{
		using (StreamReader reader = new StreamReader(typeof(IAP).Assembly.GetManifestResourceStream("Prime31IAPProducts.csv")))
		{
			return reader.ReadToEnd().Split('\n').Skip(1).Where(line => line.Trim().Length > 0).Select(line => line.Trim().Split(','))
				.Select(f => new IAPProduct { productId = f[0], price = f[1], currencyCode = f[2] }).ToList();
		}
	}

	private static void Purchase(string productId, Action<bool, string> completionHandler)
	{
		if (testPaid.Contains(productId))
			completionHandler(true, null);
		else
			completionHandler(false, "Purchase failed: " + productId + " was not paid");
	}

	// The store answers on a later frame, as the native plug-in's messages come
	private sealed class StoreAnswer : MonoBehaviour
	{
		private Action answer;

		public static void Next(Action answer)
		{
			GameObject go = new GameObject("IAPStoreAnswer");
			DontDestroyOnLoad(go);
			go.AddComponent<StoreAnswer>().answer = answer;
		}

		void Update()
		{
			Destroy(gameObject);
			answer();
		}
	}

	// test hooks
	public static void SetTestOffline()
	{
		testOffline = true;
	}

	public static void SetTestPurchasePaid(string productId)
	{
		testPaid.Add(productId);
	}

	public static void ClearTestState()
	{
		testOffline = false;
		testPaid.Clear();
		androidPurchasedItems.Clear();
	}
}
