/*
 * Runs the app's top-level mode switcher: the inspector lists mode GameObjects, and exactly one is
 * active at a time, driven with "Init", "Close" and "Pause" string messages. Start sets the
 * language, initializes the store for the current platform, sets up Unity Ads and Android
 * immersive mode, hides every mode, enters the default one and then loads saved data. One second
 * later it connects to Google Play and Everyplay, and replaces CCommon.thumbnailTex whenever a
 * recording thumbnail arrives. It also spaces out interstitial ads with a counter and the static
 * isAdWait flag, showing a loading object while an ad loads.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Advertisements;


[Serializable]
public class CModeData {
	public string name;
	public GameObject gameObject;
	public bool isDefault;
}

public class CModeControl : MonoBehaviour {
	public CModeData[] modeObject;
	CModeData currentMode;
    AndroidIAPManager iapManager = new AndroidIAPManager();
	IOSIAPManager iOS_iapManager = new IOSIAPManager();
	int adCount;
	GoogleMobileAdBanner banner;
	GameObject loadingObj;
	
	/// <summary>
	/// Static and true only between an interstitial load request in CheckFullAd and ShowFullAd or
	/// FailAd.
	/// </summary>
	public static bool isAdWait = false;


	void Start() {
		//Init Language
		CCommon.language = (enumLanguage) PlayerPrefs.GetInt("language", 9999);
		// A saved value that maps to none falls back to the device language, Korean or else
		// English.
		if(CCommon.language == enumLanguage.none) {
			if(Application.systemLanguage == SystemLanguage.Korean) {
				CCommon.language = enumLanguage.korean;
			} else {
				CCommon.language = enumLanguage.english;
			}
		}
		Debug.Log("Language " + CCommon.language);

		//Init In-App Purchase
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            iOS_iapManager.Init();
        }

        if (Application.platform == RuntimePlatform.Android) {
            iapManager.Init();
        }

		string gameId = "YOUR_ANDROID_GAME_ID";
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			gameId = "YOUR_IOS_GAME_ID";
		}
		if(!Advertisement.isSupported)
		{
			Debug.LogWarning("Unity Ads is not supported on the current platform.");
		}
		else if(string.IsNullOrEmpty(gameId))
		{
			Debug.LogError("A valid game ID is required to initialize Unity Ads.");
		}
		else
		{
			Advertisement.allowPrecache = true;
			Advertisement.debugLevel = Advertisement.DebugLevel.None;
			Advertisement.Initialize(gameId, false);
		}

		if(Application.platform == RuntimePlatform.Android) {
			SA_Singleton<ImmersiveMode>.instance.EnableImmersiveMode();
		}

		//Init Mode Control
		loadingObj = GameObject.Find("loading");
		// GameObject.Find only sees active objects, so the reference is captured before hiding;
		// CheckFullAd, ShowFullAd and FailAd use it later.
		loadingObj.SetActive(false);
		foreach(CModeData data in modeObject) {
			data.gameObject.SetActive(false);
		}

		// Every mode is hidden first, then the first default is entered. With no default, no mode
		// is active and currentMode stays null.
		foreach(CModeData data in modeObject) {
			if(data.isDefault) {
				Set(data.name);
				break;
			}
		}

		Application.targetFrameRate = 60;
		// Runs after Set, so the default mode's Init happens before saved data is loaded.
		CCommon.Load();

		Invoke("InitDelay", 1.0f);
	}

	void InitDelay()
	{
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		SA_Singleton<GooglePlayConnection>.instance.connect();
		Everyplay.Initialize();
		Everyplay.ThumbnailReadyAtFilePath += ThumbnailReadyAtFilePathDelegate;
	}

	public void ThumbnailReadyAtFilePathDelegate(string path)
	{
		StartCoroutine("LoadThumnail", path);
	}

	IEnumerator LoadThumnail(string path)
	{
		// The old texture is destroyed before the load, so after a failed load the slot is null
		// rather than stale.
		if (CCommon.thumbnailTex) {
			Destroy(CCommon.thumbnailTex); // kill previous thumbnail
		}

		WWW www = new WWW("file://" + path);
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.Log(www.error);
			CCommon.thumbnailTex = null; // the previous one is already destroyed
		} else if (www.texture) {
			CCommon.thumbnailTex = www.texture;
		}
	}

	void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
		
		if(result.IsSuccess) {
			Debug.Log("Connected!");
		} else {
			Debug.Log("Cnnection failed with code: " + result.code);
			AndroidMessage.Create("Google Play", "Cnnection failed with code: " + result.code);
		}
	}

	
	public void CheckFullAd()
	{
		if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
			return;
		}

		// adCount starts at 0, so the first call drops it to -1 and requests an ad, then resets it
		// to 3; calls then go 2, 1, 0, -1, so an ad follows every fourth call after the first.
		adCount--;
		if(adCount < 0) {
			adCount = 3;
			isAdWait = true;
			GoogleMobileAd.LoadInterstitialAd();
			loadingObj.SetActive(true);
		}

	}

	public bool GetIsADWait() 
	{
		return isAdWait;
	}

	void ShowFullAd() {
		// Acts only while a load is pending; it clears the flag, shows the ad and hides the
		// loading object.
		if(isAdWait == true) {
			isAdWait = false;
			GoogleMobileAd.ShowInterstitialAd();
			loadingObj.SetActive(false);
		}
	}
	
	void FailAd() {
		if(isAdWait == true) {
			isAdWait = false;
			loadingObj.SetActive(false);
		}
	}

	void Update() {
	}

	public void Reload() {
		// Restarts the current mode by calling Close then Init directly; currentMode must already
		// be set.
		CModeObject co = (CModeObject)currentMode.gameObject.GetComponent(typeof(CModeObject));
		if(co) {
			co.Close();
			co.Init();
		} else {
			Debug.Log("CModeObject is null");
		}
	}

	public void Set(string modeName)
	{
		if(currentMode != null) {
			// Entering the current mode again does nothing.
			if(0 == currentMode.name.CompareTo(modeName)) {
				return;
			}
			
			// The old mode is closed and hidden before the search. If no name matches, currentMode
			// still refers to that hidden mode.
			currentMode.gameObject.SendMessage("Close");
			currentMode.gameObject.SetActive(false);
		}

		for(int i=0; i< modeObject.Length; i++) {
			if(0 == modeObject[i].name.CompareTo(modeName)) {
				currentMode = modeObject[i];
				currentMode.gameObject.SetActive(true);
				currentMode.gameObject.SendMessage("Init");
				return;
			}
		}

		Debug.Log("Can not found mode name : " + modeName);
	}

	public void Pause(bool pauseStatus)
	{
		if(currentMode != null) {
			currentMode.gameObject.SendMessage("Pause", pauseStatus);
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(currentMode == null) {
			return;
		}

		// pauseStatus ==true : Pasued
		// pauseStatus ==false : Resumed
		if(pauseStatus == false) {
			// Only going to the background is forwarded; resuming is left to the player's resume
			// button.
			return;
		}

		Pause(pauseStatus);
	}
}
