/*
 * Hooks the iOS StoreKit plugin's events, loads the store and fills CCommon's price labels with
 * fixed strings. A purchased or restored transaction for product "items" adds five of each item
 * and sets iapSuccess. Every completed transaction saves data, and failures show native popups.
 */
using UnityEngine;

public class IOSIAPManager{
	public IOSIAPManager()
	{
	}

	public void Init()
	{
		//INIT IOS STORE KIT
		IOSInAppPurchaseManager.instance.addEventListener ("restore_transaction_failed", onRestoreTransactionFailed);
		IOSInAppPurchaseManager.instance.addEventListener ("verification_response", onVerificationResponce);
		IOSInAppPurchaseManager.instance.OnStoreKitInitComplete += OnStoreKitInitComplete;
		IOSInAppPurchaseManager.instance.OnTransactionComplete += OnTransactionComplete;
		
		IOSInAppPurchaseManager.instance.loadStore();
		// Prices come from fixed strings, not from the store.
		GetPrices();
	}
	
	public static void GetPrices()
	{
		CCommon.iapInfoPrice[(int)enumIAP.Item5] = "$0.99";
		CCommon.iapInfoPrice[(int)enumIAP.Item20] = "$4.99";
		CCommon.iapInfoPrice[(int)enumIAP.Item50] = "$9.99";
		CCommon.iapInfoPrice[(int)enumIAP.Item100] = "$19.99";
		CCommon.iapInfoPrice[(int)enumIAP.Item250] = "$49.99";
		CCommon.iapInfoPrice[(int)enumIAP.Item500] = "$99.99";
	}
	
	
	public static void buyItem(string productId) {
		IOSInAppPurchaseManager.instance.buyProduct(productId);
	}
	
	public static void UnlockProducts(string productIdentifier) {
		// Any other product id changes no items but still triggers a save.
		if(productIdentifier.CompareTo("items") ==0) {
			CCommon.itemClearBlockQty += 5;
			CCommon.itemRainbowStarQty += 5;
			CCommon.itemUpBlockQty += 5;
			CCommon.iapSuccess = true;
		}
		CCommon.Save();
	}

	
	private static void OnTransactionComplete(IOSStoreKitResponse responce) {
		switch(responce.state) {
			case InAppPurchaseState.Purchased:
			// Restored is handled like Purchased, so each restored transaction for "items" grants
			// another five of each item.
			case InAppPurchaseState.Restored:
				UnlockProducts(responce.productIdentifier);
				break;
			case InAppPurchaseState.Deferred:
				break;
			case InAppPurchaseState.Failed:
				break;
		}
		
		// Only Failed shows a popup; Deferred and the other states end silently.
		if(responce.state == InAppPurchaseState.Failed) {
			IOSNativePopUpManager.showMessage("Transaction Failed", "Error code: " + responce.error.code);
		} else {
		}
	}
	
	private static void onRestoreTransactionFailed() {
		IOSNativePopUpManager.showMessage("Fail", "Restore Failed");
	}
	
	private static void onVerificationResponce(UnionAssets.FLE.CEvent e) {
		IOSStoreKitVerificationResponse response = e.data as IOSStoreKitVerificationResponse;
		IOSNativePopUpManager.showMessage("Verification", "Transaction verification status: " + response.status.ToString());
	}
	
	
	private static void OnStoreKitInitComplete(ISN_Result result) {
		if(result.IsSucceeded) {
			
		} else {
			IOSNativePopUpManager.showMessage("StoreKit Init Failed", "Error code: " + result.error.code);
		}
	}
}
