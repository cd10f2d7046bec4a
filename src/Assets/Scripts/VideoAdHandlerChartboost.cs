/*
 * Wraps the Chartboost SDK behind the same show and availability calls as the Unity handler, with
 * the Chartboost interstitial standing in for the skippable video. Auto-caching is turned off, so
 * ads are fetched only when an availability check finds none and a per-type flag allows a request.
 * Load-failure and dismissal callbacks set that flag again. Each Show call stores its callback
 * pair in shared fields, which SDK events invoke later. A rewarded video reports completion on its
 * complete event, and an interstitial reports it on dismissal.
 */
using UnityEngine;
using ChartboostSDK;

public class VideoAdHandlerChartboost {
	/// <summary>
	/// Hold the pair from the most recent Show call; a later Show replaces them and Clear sets them
	/// to null.
	/// </summary>
	VideoAdHandler.OnAdComplete		onAdComplete			= null;
	VideoAdHandler.OnAdNotLoaded		onAdNotLoaded			= null;

    /// <summary>
    /// True when a cache request may be sent. A request sets it false, so repeated availability
    /// checks do not send duplicates while one is pending.
    /// </summary>
    private bool bNeedsCacheSkippableVideo = true;
    private bool bNeedsCacheRewardedVideo = true;

    public VideoAdHandlerChartboost()
    {        
        // With auto-caching off, nothing is fetched unless CacheSkippableVideo or
        // CacheRewardedVideo runs.
        Chartboost.setAutoCacheAds( false );

        Chartboost.didInitialize               += didInitialize;

        Chartboost.didFailToLoadRewardedVideo  += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo     += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo       += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo       += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo       += didCacheRewardedVideo;
        Chartboost.didCompleteRewardedVideo    += didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo     += didDisplayRewardedVideo;

        Chartboost.didFailToLoadInterstitial   += didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial      += didDismissSkippableVideo;
        Chartboost.didCloseInterstitial        += didCloseSkippableVideo;
        Chartboost.didClickInterstitial        += didClickSkippableVideo;
    }

    #region Public methods

    void CacheSkippableVideo()
    {
        // Before initialization no request is made and the flag stays true, so a later
        // availability check tries again.
        if ( !Chartboost.isInitialized() )
            return;

        bNeedsCacheSkippableVideo = false;
        Chartboost.cacheInterstitial( CBLocation.MainMenu );
    }

    void CacheRewardedVideo()
    {
        if ( !Chartboost.isInitialized() )
            return;

        bNeedsCacheRewardedVideo = false;
        Chartboost.cacheRewardedVideo( CBLocation.MainMenu );
    }

    public bool IsLoadedSkippableVideo() 
    {
        if ( !Chartboost.isInitialized() )
            return false;

		bool bLoaded = Chartboost.hasInterstitial( CBLocation.MainMenu );

        // A check on an empty slot also starts a fetch. For example, the first call returns false
        // and sends a request. Later calls return false without a new request until a failure or
        // dismissal sets the flag again.
        if ( !bLoaded && bNeedsCacheSkippableVideo )
            CacheSkippableVideo();

        return bLoaded;
    }

    public bool IsLoadedRewardedVideo() 
    {
        if ( !Chartboost.isInitialized() )
            return false;

		bool bLoaded = Chartboost.hasRewardedVideo( CBLocation.MainMenu );

        if ( !bLoaded && bNeedsCacheRewardedVideo )
            CacheRewardedVideo();

        return bLoaded;
    }

    public void ShowSkippableVideo(VideoAdHandler.OnAdComplete onAdComplete, VideoAdHandler.OnAdNotLoaded onAdNotLoaded)
    {
        this.onAdComplete = onAdComplete;
        this.onAdNotLoaded = onAdNotLoaded;

        // A miss here also starts caching through IsLoadedSkippableVideo before onAdNotLoaded
        // runs.
        if (IsLoadedSkippableVideo())
        {
            Chartboost.showInterstitial( CBLocation.MainMenu );
        }
        else
        {
            if (onAdNotLoaded != null)
            {
                onAdNotLoaded();
            }
            return;
        }
    }

    public void ShowRewardedVideo(VideoAdHandler.OnAdComplete onAdComplete, VideoAdHandler.OnAdNotLoaded onAdNotLoaded)
    {
        this.onAdComplete = onAdComplete;
        this.onAdNotLoaded = onAdNotLoaded;

        if (IsLoadedRewardedVideo())
        {
            // Success is reported later by didCompleteRewardedVideo, not by this call.
            Chartboost.showRewardedVideo( CBLocation.MainMenu );
        }
        else
        {
            if (onAdNotLoaded != null)
            {
                onAdNotLoaded();
            }
            return;
        }
    }

    #endregion

    #region Callbacks

    void didInitialize( bool status )
    {
    }

    void didFailToLoadRewardedVideo( CBLocation location, CBImpressionError error )
    {
        // Try again next time 
        bNeedsCacheRewardedVideo = true;
    }

    void didDismissRewardedVideo( CBLocation location )
    {
        // Ad was viewed, so it needs caching again
        bNeedsCacheRewardedVideo = true;
    }

    void didCloseRewardedVideo( CBLocation location )
    {
    }

    void didClickRewardedVideo(CBLocation location)
    {
    }

    void didCacheRewardedVideo( CBLocation location )
    {
    }

    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        if (onAdComplete != null)
        {
            onAdComplete();
        }
    }

    void didDisplayRewardedVideo(CBLocation location)
    {
    }

    void didFailToLoadInterstitial( CBLocation location, CBImpressionError error )
    {
        bNeedsCacheSkippableVideo = true;
    }

    void didDismissSkippableVideo( CBLocation location )
    {
        // The shown interstitial is spent, so the next availability check fetches another.
        // Dismissal itself is reported as completion, even if the viewer did not watch it all.
        bNeedsCacheSkippableVideo = true;

        if (onAdComplete != null)
        {
            onAdComplete();
        }
    }

    void didCloseSkippableVideo( CBLocation location )
    {
    }

    void didClickSkippableVideo( CBLocation location )
    {
    }

    void didCacheSkippableVideo( CBLocation location )
    {
    }
    #endregion

	// Clear event hander
	public void Clear()
	{
		// SDK events that arrive after this still run their handlers but invoke no caller code.
		onAdComplete = null;
		onAdNotLoaded = null;
	}
}
