using UnityEngine;

// Full-screen ads: CModeControl counts the results and asks for the ad; this hands the ad's events back.
public class CADManager : MonoBehaviour
{
	void Start()
	{
		GoogleMobileAd.OnInterstitialLoaded += OnInterstitialLoaded;
		GoogleMobileAd.OnInterstitialFailedLoading += OnInterstitialFailedLoading;
		GoogleMobileAd.OnInterstitialClosed += OnInterstitialClosed;
	}

	public static CADManager GetInstance()
	{
		GameObject obj = GameObject.Find("ADManager");
		return obj.GetComponent<CADManager>();
	}

	// CModeControl.CheckFullAd keeps the count, one ad every few results.
	public void ShowCount(int count)
	{
		GameObject.Find("ModeControl").GetComponent<CModeControl>().CheckFullAd();
	}

	void OnInterstitialLoaded()
	{
		GameObject.Find("ModeControl").SendMessage("ShowFullAd");
	}

	void OnInterstitialFailedLoading()
	{
		GameObject.Find("ModeControl").SendMessage("FailAd");
	}

	// The lobby grants a random item for the ad.
	void OnInterstitialClosed()
	{
		CCommon.showFullAD = true;
	}
}
