// Stand-in for Prime31 IAP Combo with the Google IAB plug-in (IAP, IAPProduct, GooglePurchase, GoogleIAB): billing answers unpaid.
// The store knows no products and every purchase fails, unless a test adds a product or marks a purchase paid. Restore finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;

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
		IAP.androidPurchasedItems.RemoveAll(p => p.productId == sku);
	}
}

public static class IAP
{
	// Google's list of purchases not yet consumed; the store stand-in has none
	public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();

	private static List<IAPProduct> testProducts = new List<IAPProduct>();
	private static HashSet<string> testPaid = new HashSet<string>();

	public static void init(string androidPublicKey)
	{
	}

	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		completionHandler(testProducts.Where(p => androidSkus.Contains(p.productId)).ToList());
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

	private static void Purchase(string productId, Action<bool, string> completionHandler)
	{
		if (testPaid.Contains(productId))
			completionHandler(true, null);
		else
			completionHandler(false, "Purchase failed: " + productId + " was not paid");
	}

	// test hooks
	public static void AddTestProduct(string productId, string price, string currencyCode)
	{
		testProducts.Add(new IAPProduct { productId = productId, price = price, currencyCode = currencyCode });
	}

	public static void SetTestPurchasePaid(string productId)
	{
		testPaid.Add(productId);
	}

	public static void ClearTestState()
	{
		testProducts.Clear();
		testPaid.Clear();
		androidPurchasedItems.Clear();
	}
}
