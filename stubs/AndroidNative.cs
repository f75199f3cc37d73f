// Stand-in for the Android native plugin: Google Play games services, the billing library, AdMob
// interstitials, dialogs and immersive mode. Nothing reaches a device or a server: calls are logged,
// billing answers unpaid unless a test's own call sets it paid, and dialogs wait for the host's answer.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

namespace UnionAssets.FLE
{
	public class CEvent
	{
		public object dispatcher;
		public object data;
	}

	public class EventDispatcher
	{
		List<(string name, Delegate handler)> listeners = new List<(string, Delegate)>();

		public void addEventListener(string name, Action<CEvent> handler) { listeners.Add((name, handler)); }
		public void addEventListener(string name, Action handler) { listeners.Add((name, handler)); }
		public void removeEventListener(string name, Action<CEvent> handler) { listeners.Remove((name, handler)); }

		protected void dispatch(string name, object data)
		{
			foreach((string name, Delegate handler) l in listeners.ToArray()) {
				if(l.name != name) continue;
				if(l.handler is Action a) a();
				else ((Action<CEvent>)l.handler)(new CEvent { dispatcher = this, data = data });
			}
		}
	}
}

public static class Singletons
{
	public static Dictionary<Type, object> all = new Dictionary<Type, object>();
}

public class SA_Singleton<T> : EventDispatcher where T : new()
{
	public static T instance {
		get {
			if(!Singletons.all.ContainsKey(typeof(T))) Singletons.all[typeof(T)] = new T();
			return (T)Singletons.all[typeof(T)];
		}
	}
}

// Keeps achievement progress, unlocks and the best score by id.
public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public Dictionary<string, int> progress = new Dictionary<string, int>();
	public List<string> unlocked = new List<string>();
	public Dictionary<string, long> scores = new Dictionary<string, long>();

	public void IncrementAchievementById(string id, int steps)
	{
		progress[id] = progress.GetValueOrDefault(id) + steps;
		Debug.Log("Google Play: achievement " + id + " at " + progress[id]);
	}

	public void UnlockAchievementById(string id)
	{
		if(!unlocked.Contains(id)) unlocked.Add(id);
		Debug.Log("Google Play: achievement " + id + " unlocked");
	}

	public void SubmitScoreById(string id, long score)
	{
		scores[id] = Math.Max(score, scores.GetValueOrDefault(id));
		Debug.Log("Google Play: score " + score + " on " + id);
	}

	public void ShowLeaderBoardById(string id) { Debug.Log("Google Play: leaderboard " + id); }
	public void ShowAchievementsUI() { Debug.Log("Google Play: achievements"); }
}

public class GooglePlayConnectionResult
{
	public bool IsSuccess;
	public int code;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	public void connect()
	{
		ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { IsSuccess = true });
	}
}

public class ImmersiveMode : SA_Singleton<ImmersiveMode>
{
	public void EnableImmersiveMode() { Debug.Log("Immersive mode"); }
}

public enum AndroidDialogResult { YES, NO }

// Printed; the host answers the open one.
public class AndroidDialog : EventDispatcher
{
	static AndroidDialog open;

	public static AndroidDialog Create(string title, string message)
	{
		Debug.Log("Dialog: " + title + " " + message + " (yes/no)");
		open = new AndroidDialog();
		return open;
	}

	public static void Answer(AndroidDialogResult result)
	{
		AndroidDialog dialog = open;
		open = null;
		dialog?.dispatch("complete", result);
	}
}

public static class AndroidMessage
{
	public static void Create(string title, string message) { Debug.Log("Message: " + title + " " + message); }
}

public class BillingResult
{
	public bool isSuccess;
	public string sku;
	public string message;
}

// Answers every purchase unpaid unless a test's own call sets paid.
public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public const string PRODUCT_PURCHASED = "product_purchased";
	public bool paid;

	public void loadStore() { Debug.Log("Billing: store loaded"); }

	public void purchase(string sku)
	{
		Debug.Log("Billing: purchase " + sku);
		dispatch(PRODUCT_PURCHASED, new BillingResult { isSuccess = paid, sku = sku, message = paid ? "paid" : "not paid" });
	}
}

// Loaded at the next frame when asked to load; closed at the next frame once shown.
public static class GoogleMobileAd
{
	public static event Action OnInterstitialLoaded;
	public static event Action OnInterstitialFailedLoading;
	public static event Action OnInterstitialClosed;

	public static void LoadInterstitialAd()
	{
		Debug.Log("AdMob: loading interstitial");
		Engine.Later(() => OnInterstitialLoaded?.Invoke());
	}

	public static void ShowInterstitialAd()
	{
		Debug.Log("AdMob: interstitial shown");
		Engine.Later(() => OnInterstitialClosed?.Invoke());
	}
}

public class GoogleMobileAdBanner { }
