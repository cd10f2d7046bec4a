// Stand-in for the Chartboost SDK: initialised, an ad is always cached, and showing one ends at once as watched to the end.
using System;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation MainMenu = new CBLocation();
	}

	public class CBImpressionError
	{
	}

	public static class Chartboost
	{
		public static Action<bool> didInitialize;
		public static Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo, didFailToLoadInterstitial;
		public static Action<CBLocation> didDismissRewardedVideo, didCloseRewardedVideo, didClickRewardedVideo, didCacheRewardedVideo, didDisplayRewardedVideo;
		public static Action<CBLocation> didDismissInterstitial, didCloseInterstitial, didClickInterstitial;
		public static Action<CBLocation, int> didCompleteRewardedVideo;

		public static void setAutoCacheAds(bool autoCache) { }

		public static bool isInitialized() { return true; }

		public static bool hasInterstitial(CBLocation location) { return true; }

		public static bool hasRewardedVideo(CBLocation location) { return true; }

		public static void cacheInterstitial(CBLocation location) { }

		public static void cacheRewardedVideo(CBLocation location)
		{
			if (didCacheRewardedVideo != null) didCacheRewardedVideo(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			if (didDismissInterstitial != null) didDismissInterstitial(location);
			if (didCloseInterstitial != null) didCloseInterstitial(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (didDisplayRewardedVideo != null) didDisplayRewardedVideo(location);
			// The reward is always 1 here, not an amount set for the app, and it arrives before
			// dismiss and close within this same call.
			if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 1);
			if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
			if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
		}
	}
}
