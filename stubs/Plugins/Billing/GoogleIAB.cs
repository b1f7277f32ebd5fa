// Stand-in for the in-app billing plug-in (GoogleIAB, GoogleIABManager and its events, GooglePurchase,
// GoogleSkuInfo). No billing service is rebuilt: the store offers nothing and owns nothing (an inventory
// query succeeds with empty lists), and every purchase fails through purchaseFailedEvent. Only a test's own
// call to GoogleIABManager.RaisePurchaseSucceeded makes a purchase succeed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public GooglePurchaseState purchaseState;
	public string signed_data;
	public string receipt;
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
	public string description;
	public string priceCurrencyCode;

	public override string ToString()
	{
		return string.Format("[GoogleSkuInfo: productId: {0}, title: {1}, price: {2}, description: {3}, priceCurrencyCode: {4}]", productId, title, price, description, priceCurrencyCode);
	}
}

public static class GoogleIABManager
{
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;

	/// <summary>For tests only: reports the purchase as made, as the store would.</summary>
	public static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(purchase);
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error, response);
	}
}

public static class GoogleIAB
{
	// The store's answer code for "item unavailable".
	private const int ItemUnavailable = 4;

	public static void init(string publicKey)
	{
		Debug.Log("[Billing] init: no billing service here");
	}

	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
	}

	public static void purchaseProduct(string sku)
	{
		GoogleIABManager.RaisePurchaseFailed("no billing service here: " + sku + " is not sold", ItemUnavailable);
	}

	public static void consumeProduct(string sku)
	{
		Debug.Log("[Billing] consumeProduct " + sku);
	}
}
