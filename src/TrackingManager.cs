/*
 * Singleton that starts the Chartboost SDK and the DeltaDNA and AppsFlyer managers, and shows one
 * ad on the first village load after a battle. OnLevelWasLoaded sets a flag when a battle scene
 * loads. The next village load clears that flag and asks the server, through
 * NetworkCommandWrapper, which ad type to show. The returned id is kept in ad_type_id.
 * ChartboostShow dispatches on typeChartboost. The SDK's static events are subscribed in Start and
 * removed in OnDestroy. Most handlers only log, but interstitial and more-apps clicks and
 * completed rewarded videos report ad_type_id back to the server.
 */
using UnityEngine;
using ChartboostSDK;
using SimpleJSON;

public class TrackingManager : SingletonMonoBehaviour<TrackingManager>
{
	/// <summary>
	/// Set by any battle load and consumed by the next village load, so several battles in a row
	/// still lead to one ad request.
	/// </summary>
	private bool isNeedShowChartboost = false;
	/// <summary>
	/// Holds the last in-play ad fetched by ChartboostShow.
	/// </summary>
	private ChartboostSDK.CBInPlay inPlayAd;
	/// <summary>
	/// getInPlay fetches an in-play ad object and shows it, rather than calling a show method
	/// directly.
	/// </summary>
	public enum typeChartboost{
		RewardedVideo,
		Interstitial,
		MoreApps,
		getInPlay
	}
	/// <summary>
	/// Ad type id from the last server response, sent with every reward report. It stays "0" if the
	/// response has no id.
	/// </summary>
	private string ad_type_id = "0";

	/// <summary>
	/// Set in Start; OnDestroy detaches handlers only when it is non-null.
	/// </summary>
	public static Chartboost ChartboostInstance { get; private set; }
	void Start()
	{
		ChartboostInstance = Chartboost.Create();
		// The SDK events are static, so handlers are attached once here and must be detached in
		// OnDestroy.
		SetupDelegates();
		// With auto-caching on, the SDK fetches ads ahead of time; the didCache handlers log when
		// that happens.
		Chartboost.setAutoCacheAds( true );

		SingletonMonoBehaviour<DeltaDNAManager>.Instance.init();
		SingletonMonoBehaviour<AppsFlyerManager>.Instance.init();
	}

	/// <summary>
	/// Unity calls this after each scene load. A scene that is neither battle nor village leaves
	/// the flag unchanged.
	/// </summary>
	void OnLevelWasLoaded(int level) {
		if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle){
			isNeedShowChartboost = true;
		}else{
			if (SingletonMonoBehaviour<GameManagers>.Instance.isVillage && isNeedShowChartboost){ 
				isNeedShowChartboost = false;
				// Reset before the request so that a response without an id does not reuse the
				// previous one.
				ad_type_id = "0";
				SingletonMonoBehaviour<NetworkCommandWrapper>
					.Instance
					.SendAdsChartboostGet( result => {
						if (result.error.hasError == false) {
							// The server timestamp is copied into UserData before any ad is
							// chosen.
							SingletonMonoBehaviour<UserData>.Instance.serverTimestamp = result.jsonNode["timestamp"].AsDouble;
							JSONNode pAdType = result.jsonNode["ad_type"];
							if (pAdType != null){
								if (pAdType["id"] != null){
									ad_type_id = pAdType["id"].AsInt.ToString();	
								}
								// Only the first positive flag counts, in the order interstitial,
								// rewarded video, more apps, in-play. For example, interstitial 0
								// with rewarded_video 1 and more_apps 1 shows only a rewarded
								// video.
								if (pAdType["interstitial"] != null && pAdType["interstitial"].AsInt > 0){
									ChartboostShow(typeChartboost.Interstitial);
								}else if (pAdType["rewarded_video"] != null && pAdType["rewarded_video"].AsInt > 0){
									ChartboostShow(typeChartboost.RewardedVideo);
								}else if (pAdType["more_apps"] != null && pAdType["more_apps"].AsInt > 0){
									ChartboostShow(typeChartboost.MoreApps);
								}else if (pAdType["in_play_ad"] != null && pAdType["in_play_ad"].AsInt > 0){
									ChartboostShow(typeChartboost.getInPlay);
								}
							}
						} else {
							// On error no ad is shown and the flag stays cleared, so the next
							// request waits for another battle.
							Log.Simple("Error: " + result.error.description);
						}
					});
			}

		}
	}

	/// <summary>
	/// Every case uses CBLocation.Default.
	/// </summary>
	public void ChartboostShow( typeChartboost _type ){
		Log.Simple("ChartboostShow type:" + _type.ToString());
		switch (_type) {
			case typeChartboost.RewardedVideo:
			Chartboost.showRewardedVideo( CBLocation.Default );
				break;
			case typeChartboost.MoreApps:
			Chartboost.showMoreApps( CBLocation.Default );
				break;
			case typeChartboost.Interstitial:
			Chartboost.showInterstitial( CBLocation.Default );
				break;
			case typeChartboost.getInPlay:
				inPlayAd = Chartboost.getInPlay( CBLocation.Default );
				// A null result skips showing, and inPlayAd keeps that null.
				if( inPlayAd != null ) {
					inPlayAd.show();
				}
				break;
		}
	}

	/// <summary>
	/// Handlers are detached only if Start created the SDK instance.
	/// </summary>
	public void OnDestroy()
	{
		// remove event handlers
		if(ChartboostInstance != null){
			DisableDelegates();
		}
	}
	/// <summary>
	/// Each += here has a matching -= in DisableDelegates. Keeping the two lists in step stops a
	/// destroyed object's handlers from staying on the static events.
	/// </summary>
	private void SetupDelegates() {
		Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
		Chartboost.didDismissInterstitial += didDismissInterstitial;
		Chartboost.didCloseInterstitial += didCloseInterstitial;
		Chartboost.didClickInterstitial += didClickInterstitial;
		Chartboost.didCacheInterstitial += didCacheInterstitial;
		Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
		Chartboost.didDisplayInterstitial += didDisplayInterstitial;

		Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
		Chartboost.didDismissMoreApps += didDismissMoreApps;
		Chartboost.didCloseMoreApps += didCloseMoreApps;
		Chartboost.didClickMoreApps += didClickMoreApps;
		Chartboost.didCacheMoreApps += didCacheMoreApps;
		Chartboost.shouldDisplayMoreApps += shouldDisplayMoreApps;
		Chartboost.didDisplayMoreApps += didDisplayMoreApps;

		Chartboost.didFailToRecordClick += didFailToRecordClick;

		Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
		Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
		Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
		Chartboost.didClickRewardedVideo += didClickRewardedVideo;
		Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
		Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
		Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;

		Chartboost.didCacheInPlay += didCacheInPlay;
		Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;

		Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
		Chartboost.willDisplayVideo += willDisplayVideo;
	}
	private void DisableDelegates() {
		// Also clears any registered Unity log callback before detaching the SDK handlers.
		Application.RegisterLogCallback(null);
		Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
		Chartboost.didDismissInterstitial -= didDismissInterstitial;
		Chartboost.didCloseInterstitial -= didCloseInterstitial;
		Chartboost.didClickInterstitial -= didClickInterstitial;
		Chartboost.didCacheInterstitial -= didCacheInterstitial;
		Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
		Chartboost.didDisplayInterstitial -= didDisplayInterstitial;

		Chartboost.didFailToLoadMoreApps -= didFailToLoadMoreApps;
		Chartboost.didDismissMoreApps -= didDismissMoreApps;
		Chartboost.didCloseMoreApps -= didCloseMoreApps;
		Chartboost.didClickMoreApps -= didClickMoreApps;
		Chartboost.didCacheMoreApps -= didCacheMoreApps;
		Chartboost.shouldDisplayMoreApps -= shouldDisplayMoreApps;
		Chartboost.didDisplayMoreApps -= didDisplayMoreApps;

		Chartboost.didFailToRecordClick -= didFailToRecordClick;

		Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
		Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
		Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
		Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
		Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
		Chartboost.shouldDisplayRewardedVideo -= shouldDisplayRewardedVideo;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
		Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;

		Chartboost.didCacheInPlay -= didCacheInPlay;
		Chartboost.didFailToLoadInPlay -= didFailToLoadInPlay;

		Chartboost.didPauseClickForConfirmation -= didPauseClickForConfirmation;
		Chartboost.willDisplayVideo -= willDisplayVideo;
	}

	#region Interstitial Delegate Methods
	/// <summary>
	/// Load failures are only logged; nothing here retries or switches ad type.
	/// </summary>
	void didFailToLoadInterstitial(CBLocation location, CBImpressionError error) {
		Log.Simple(string.Format("didFailToLoadInterstitial: {0} at location {1}", error, location));
	}
	void didDismissInterstitial(CBLocation location) {
		Log.Simple("didDismissInterstitial: " + location);
	}
	void didCloseInterstitial(CBLocation location) {
		Log.Simple("didCloseInterstitial: " + location);
	}
	void didClickInterstitial(CBLocation location) {
		Log.Simple("didClickInterstitial: " + location);
			// A click on an interstitial reports a reward to the server with the stored
			// ad_type_id.
			SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SendAdsChartboostReward(ad_type_id);
	}
	void didCacheInterstitial(CBLocation location) {
		Log.Simple("didCacheInterstitial: " + location);
	}
	/// <summary>
	/// Answers true when the SDK asks whether an interstitial may be displayed.
	/// </summary>
	bool shouldDisplayInterstitial(CBLocation location) {
		return true;
	}
	void didDisplayInterstitial(CBLocation location) {
		Log.Simple("didDisplayInterstitial: " + location);
	}
	#endregion

	#region More Apps Delegate Methods
	void didFailToLoadMoreApps(CBLocation location, CBImpressionError error) {
		Log.Simple(string.Format("didFailToLoadMoreApps: {0} at location: {1}", error, location));
	}
	void didDismissMoreApps(CBLocation location) {
		Log.Simple(string.Format("didDismissMoreApps at location: {0}", location));
	}
	void didCloseMoreApps(CBLocation location) {
		Log.Simple(string.Format("didCloseMoreApps at location: {0}", location));
	}
	void didClickMoreApps(CBLocation location) {
		Log.Simple(string.Format("didClickMoreApps at location: {0}", location));
			// More-apps clicks send the same reward report as interstitial clicks.
			SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SendAdsChartboostReward(ad_type_id);
	}
	void didCacheMoreApps(CBLocation location) {
		Log.Simple(string.Format("didCacheMoreApps at location: {0}", location));
	}
	/// <summary>
	/// Answers false when the SDK asks whether More Apps may be displayed, unlike the answer given
	/// for interstitials.
	/// </summary>
	bool shouldDisplayMoreApps(CBLocation location) {
		return false;
	}
	void didDisplayMoreApps(CBLocation location) {
		Log.Simple("didDisplayMoreApps: " + location);
	}
	#endregion

	#region Click Delegate Methods
	void didFailToRecordClick(CBLocation location, CBClickError error) {
		Log.Simple(string.Format("didFailToRecordClick: {0} at location: {1}", error, location));
	}
	#endregion

	#region Rewarded Video Delegate Methods

	void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error) {
		Log.Simple(string.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
	}
	void didDismissRewardedVideo(CBLocation location) {
		Log.Simple("didDismissRewardedVideo: " + location);
	}
	void didCloseRewardedVideo(CBLocation location) {
		Log.Simple("didCloseRewardedVideo: " + location);
	}
	void didClickRewardedVideo(CBLocation location) {
		// Unlike interstitial and more-apps clicks, this click only logs; the reward report is
		// sent on completion.
		Log.Simple("didClickRewardedVideo: " + location);
	}
	void didCacheRewardedVideo(CBLocation location) {
		Log.Simple("didCacheRewardedVideo: " + location);
	}
	/// <summary>
	/// Answers false when the SDK asks whether a rewarded video may be displayed.
	/// </summary>
	bool shouldDisplayRewardedVideo(CBLocation location) {
		return false;
	}
	/// <summary>
	/// The SDK's reward amount is only logged; the server report carries only ad_type_id.
	/// </summary>
	void didCompleteRewardedVideo(CBLocation location, int reward) {
		Log.Simple(string.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
			SingletonMonoBehaviour<NetworkCommandWrapper>.Instance.SendAdsChartboostReward(ad_type_id);
	}
	void didDisplayRewardedVideo(CBLocation location) {
		Log.Simple("didDisplayRewardedVideo: " + location);
	}

	#endregion

	#region In-Play Ad Delegate Methods

	/// <summary>
	/// In-play cache and load events are only logged, and ChartboostShow fetches in-play ads on
	/// demand.
	/// </summary>
	void didCacheInPlay(CBLocation location) {
		Log.Simple("didCacheInPlay called: " + location);
	}
	void didFailToLoadInPlay(CBLocation location, CBImpressionError error) {
		Log.Simple(string.Format("didFailToLoadInPlay: {0} at location: {1}", error, location));
	}
	#endregion

	#region New Unity iOS SDK Additions
	/// <summary>
	/// Attached and detached along with the other handlers, but takes no action.
	/// </summary>
	void didPauseClickForConfirmation() {
	}

	void willDisplayVideo(CBLocation location) {
		Log.Simple("willDisplayVideo: " + location);
	}
	#endregion
}
