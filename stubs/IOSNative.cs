// Stand-in for the iOS native plugin: StoreKit purchases and native pop-ups. The store answers every
// purchase Failed, unpaid, unless a test's own call sets paid; pop-ups are printed.
using System;
using UnityEngine;

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class ISN_Error
{
	public int code;
}

public class ISN_Result
{
	public bool IsSucceeded;
	public ISN_Error error = new ISN_Error();
}

public class IOSStoreKitResponse
{
	public InAppPurchaseState state;
	public string productIdentifier;
	public ISN_Error error = new ISN_Error();
}

public class IOSStoreKitVerificationResponse
{
	public int status;
}

public class IOSInAppPurchaseManager : SA_Singleton<IOSInAppPurchaseManager>
{
	public event Action<ISN_Result> OnStoreKitInitComplete;
	public event Action<IOSStoreKitResponse> OnTransactionComplete;
	public bool paid;

	public void loadStore()
	{
		OnStoreKitInitComplete?.Invoke(new ISN_Result { IsSucceeded = true });
	}

	public void buyProduct(string productId)
	{
		Debug.Log("StoreKit: buy " + productId);
		IOSStoreKitResponse response = new IOSStoreKitResponse { productIdentifier = productId, state = paid ? InAppPurchaseState.Purchased : InAppPurchaseState.Failed };
		response.error.code = paid ? 0 : 2;
		OnTransactionComplete?.Invoke(response);
	}
}

public static class IOSNativePopUpManager
{
	public static void showMessage(string title, string message) { Debug.Log("Pop-up: " + title + " " + message); }
}
