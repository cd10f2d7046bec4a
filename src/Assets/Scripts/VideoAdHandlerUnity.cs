/*
 * Wraps Unity Ads using two placement IDs, one for rewarded and one for skippable video. Each Show
 * call stores the caller's callbacks and passes HandleShowResult to the SDK, which maps the result
 * back onto those callbacks.
 */
using UnityEngine.Advertisements;

public class VideoAdHandlerUnity {
	const string PLACEMENT_ID_NON_SKIPPABLE_VIDEO = "rewardedVideo";
	const string PLACEMENT_ID_SKIPPABLE_VIDEO = "video";

	VideoAdHandler.OnAdComplete	onAdComplete			= null;
	VideoAdHandler.OnAdNotLoaded	onAdNotLoaded			= null;

	public VideoAdHandlerUnity()
	{
	}

	public bool IsLoadedRewardedVideo()
	{
		return Advertisement.IsReady (PLACEMENT_ID_NON_SKIPPABLE_VIDEO);
	}

	public bool IsLoadedSkippableVideo()
	{
		return Advertisement.IsReady (PLACEMENT_ID_SKIPPABLE_VIDEO);
	}

	public void ShowRewardedVideo (VideoAdHandler.OnAdComplete onAdComplete, VideoAdHandler.OnAdNotLoaded onAdNotLoaded)
	{
		this.onAdComplete = onAdComplete;
		this.onAdNotLoaded = onAdNotLoaded;

		if (IsLoadedRewardedVideo ()) {
			// The SDK calls HandleShowResult when playback ends, so the outcome arrives after Show
			// returns.
			ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show (PLACEMENT_ID_NON_SKIPPABLE_VIDEO, options);
		} else {
			if (onAdNotLoaded != null) {
				onAdNotLoaded ();
			}
			return;
		}
	}

    public void ShowSkippableVideo(VideoAdHandler.OnAdComplete onAdComplete, VideoAdHandler.OnAdNotLoaded onAdNotLoaded)
    {
		this.onAdComplete = onAdComplete;
		this.onAdNotLoaded = onAdNotLoaded;

		if (IsLoadedSkippableVideo ()) {
			ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show (PLACEMENT_ID_SKIPPABLE_VIDEO, options);
        } else {
            if (onAdNotLoaded != null)
            {
                onAdNotLoaded();
            }
            return;
        }
    }

	void HandleShowResult (ShowResult result)
	{
		switch (result) {
		case ShowResult.Finished:
			if (onAdComplete != null) {
				onAdComplete ();
			}
			break;
		// A skip is reported through onAdNotLoaded, the same callback used when no ad was ready.
		case ShowResult.Skipped:
			if (onAdNotLoaded != null) {
				onAdNotLoaded ();
			}
			break;
		// A failed show invokes neither callback, so the caller hears nothing.
		case ShowResult.Failed:
			break;
		}
	}

	// Clear event hander
	public void Clear()
	{
		onAdComplete = null;
		onAdNotLoaded = null;
	}
}
