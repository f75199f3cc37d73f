/*
 * Connects Android billing: Init listens for purchase results, loads the store and gets prices
 * through IOSIAPManager; a successful purchase unlocks its sku there, a failed one shows the
 * error.
 */
using UnityEngine;

public class AndroidIAPManager
{
	public void Init()
	{
		AndroidInAppPurchaseManager.instance.addEventListener(AndroidInAppPurchaseManager.PRODUCT_PURCHASED, OnProductPurchased);
		AndroidInAppPurchaseManager.instance.loadStore();
		IOSIAPManager.GetPrices();
	}

	private static void OnProductPurchased(UnionAssets.FLE.CEvent e)
	{
		BillingResult result = e.data as BillingResult;
		if(result.isSuccess) {
			IOSIAPManager.UnlockProducts(result.sku);
		} else {
			AndroidMessage.Create("Purchase Failed", "Error: " + result.message);
		}
	}
}
