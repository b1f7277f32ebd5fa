// Stand-in for the ads SDK (namespace ChartboostSDK: Chartboost, CBLocation, CBInPlay, CBImpressionError,
// CBClickError and the SDK's static events). An interstitial, rewarded video or more-apps page is shown at
// once unless a shouldDisplay handler refuses it; the tap `ad` clicks the one shown (ClickShownAd). No in-play
// ad is cached: getInPlay reports that none was found and answers null.
using System;

namespace ChartboostSDK
{
	/// <summary>
	/// Only one shown ad is kept, in static fields. Each show call records the location and a
	/// callback that raises the matching didClick event, and ClickShownAd consumes it so that a
	/// second click does nothing.
	/// </summary>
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
		/// <summary>
		/// Never raised in this stub, so a rewarded video grants no reward; the SDK raises it when
		/// a video has been watched to the end.
		/// </summary>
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

		/// <summary>
		/// The argument is ignored here, whereas the SDK uses it to turn automatic caching of ads
		/// on or off.
		/// </summary>
		public static void setAutoCacheAds(bool autoCacheAds)
		{
		}

		private static CBLocation s_Shown;
		private static Action<CBLocation> s_Click;

		private static void Show(CBLocation location, Func<CBLocation, bool> shouldDisplay, Action<CBLocation> didDisplay, Action<CBLocation> click)
		{
			if (shouldDisplay != null)
				foreach (Func<CBLocation, bool> handler in shouldDisplay.GetInvocationList())
					if (!handler(location)) return;
			s_Shown = location;
			s_Click = click;
			if (didDisplay != null)
				didDisplay(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			Show(location, shouldDisplayInterstitial, didDisplayInterstitial, l => { if (didClickInterstitial != null) didClickInterstitial(l); });
		}

		public static void showRewardedVideo(CBLocation location)
		{
			Show(location, shouldDisplayRewardedVideo, didDisplayRewardedVideo, l => { if (didClickRewardedVideo != null) didClickRewardedVideo(l); });
		}

		/// <summary>
		/// Not a Chartboost API: the stand-in's hook for a player who clicks the ad shown; false when none is.
		/// </summary>
		public static bool ClickShownAd()
		{
			CBLocation location = s_Shown;
			s_Shown = null;
			if (location == null) return false;
			s_Click(location);
			return true;
		}

		public static void showMoreApps(CBLocation location)
		{
			Show(location, shouldDisplayMoreApps, didDisplayMoreApps, l => { if (didClickMoreApps != null) didClickMoreApps(l); });
		}

		public static CBInPlay getInPlay(CBLocation location)
		{
			if (didFailToLoadInPlay != null)
				didFailToLoadInPlay(location, CBImpressionError.NoAdFound);
			return null;
		}
	}
}
