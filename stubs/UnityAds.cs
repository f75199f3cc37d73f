// Stand-in for Unity Ads (UnityEngine.Advertisements). No ad plays: Show reports Finished once
// initialised, Failed before.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Finished, Skipped, Failed }

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public enum DebugLevel { None }

		static bool initialised;
		public static bool isSupported = true;
		public static bool allowPrecache;
		public static DebugLevel debugLevel;

		public static void Initialize(string gameId, bool testMode)
		{
			initialised = true;
			Debug.Log("Unity Ads initialised: " + gameId);
		}

		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("Unity Ads: video ad");
			// Called at once, inside Show; Unity Ads calls back when the ad ends.
			options.resultCallback(initialised ? ShowResult.Finished : ShowResult.Failed);
		}
	}
}
