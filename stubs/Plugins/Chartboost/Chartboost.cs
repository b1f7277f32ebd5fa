// Stand-in for the ads SDK (namespace ChartboostSDK: Chartboost, CBLocation, CBInPlay, CBImpressionError,
// CBClickError and the SDK's static events). Nothing is cached or shown: every show call reports that no ad
// was found through the matching didFailToLoad event, and getInPlay answers null.
using System;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		private readonly string _name;

		private CBLocation(string name)
		{
			_name = name;
		}

		public override string ToString()
		{
			return _name;
		}
	}

	public enum CBImpressionError
	{
		NoAdFound
	}

	public enum CBClickError
	{
		Internal
	}

	public class CBInPlay
	{
		public void show()
		{
		}
	}

	public class Chartboost
	{
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;

		public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
		public static event Action<CBLocation> didDismissMoreApps;
		public static event Action<CBLocation> didCloseMoreApps;
		public static event Action<CBLocation> didClickMoreApps;
		public static event Action<CBLocation> didCacheMoreApps;
		public static event Func<CBLocation, bool> shouldDisplayMoreApps;
		public static event Action<CBLocation> didDisplayMoreApps;

		public static event Action<CBLocation, CBClickError> didFailToRecordClick;

		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation> didClickRewardedVideo;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;

		public static event Action<CBLocation> didCacheInPlay;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;

		public static event Action didPauseClickForConfirmation;
		public static event Action<CBLocation> willDisplayVideo;

		private static Chartboost _instance;

		private Chartboost()
		{
		}

		public static Chartboost Create()
		{
			if (_instance == null)
				_instance = new Chartboost();
			return _instance;
		}

		public static void setAutoCacheAds(bool autoCacheAds)
		{
		}

		public static void showInterstitial(CBLocation location)
		{
			if (didFailToLoadInterstitial != null)
				didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
		}

		private static CBLocation s_OfferedVideo;

		public static void showRewardedVideo(CBLocation location)
		{
			s_OfferedVideo = location;
			if (didFailToLoadRewardedVideo != null)
				didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
		}

		/// <summary>
		/// Not a Chartboost API: the stand-in's hook for a player who watched the last rewarded video
		/// offered to the end; false when none was offered.
		/// </summary>
		public static bool WatchRewardedVideo()
		{
			CBLocation location = s_OfferedVideo;
			s_OfferedVideo = null;
			if (location == null) return false;
			if (didCompleteRewardedVideo != null)
				didCompleteRewardedVideo(location, 1);
			return true;
		}

		public static void showMoreApps(CBLocation location)
		{
			if (didFailToLoadMoreApps != null)
				didFailToLoadMoreApps(location, CBImpressionError.NoAdFound);
		}

		public static CBInPlay getInPlay(CBLocation location)
		{
			if (didFailToLoadInPlay != null)
				didFailToLoadInPlay(location, CBImpressionError.NoAdFound);
			return null;
		}
	}
}
