using UnityEngine;

public class VideoAdHandler
{
    public delegate void OnAdComplete();
    public delegate void OnAdNotLoaded();

	/// <summary>
	/// Shared by rewarded and skippable calls, so both kinds of ad advance one rotation together.
	/// </summary>
	private int counter;
	private int adRotation;

	VideoAdHandlerUnity		unityHandler;
	VideoAdHandlerChartboost chartboostHandler;

    public VideoAdHandler()
    {
		unityHandler = new VideoAdHandlerUnity ();
		chartboostHandler = new VideoAdHandlerChartboost ();

		// Must stay above zero, because the modulo in the Show methods throws on zero. With 5,
		// counter runs 1,2,3,4,0, so Chartboost is tried first on every fifth call.
		adRotation = 5;
    }

    public bool IsLoadedRewardedVideo()
    {
		// Both operands are evaluated. Chartboost's check also requests a cache when nothing is
		// loaded.
		return chartboostHandler.IsLoadedRewardedVideo () | unityHandler.IsLoadedRewardedVideo ();
    }

    public bool IsLoadedSkippableVideo()
    {
		return chartboostHandler.IsLoadedSkippableVideo () | unityHandler.IsLoadedSkippableVideo ();
    }

    public void ShowRewardedVideo(OnAdComplete onAdComplete, OnAdNotLoaded onAdNotLoaded)
    {
		counter = (counter + 1) % adRotation;

		switch (counter) {

		// Every adRotation ( = 5) times, prefer Chartboost ad over Unity ad
		case 0:

			// If Chartboost ad is loaded, show Chartboost ad
			if (chartboostHandler.IsLoadedRewardedVideo()) {												
				chartboostHandler.ShowRewardedVideo (onAdComplete, onAdNotLoaded);
				return;
			}
			break;

		default:

			// If Unity ad is loaded, show Unity ad
			if (unityHandler.IsLoadedRewardedVideo()) {
				unityHandler.ShowRewardedVideo (onAdComplete, onAdNotLoaded);
				return;
			}
			break;
		}

		// Reached when the preferred network had nothing loaded. Unity is checked again before
		// Chartboost, which calls onAdNotLoaded itself if it is also empty.
		ShowRewardedVideoUsingDefaultAdHandler (onAdComplete, onAdNotLoaded);
    }

	private void ShowRewardedVideoUsingDefaultAdHandler(OnAdComplete onAdComplete, OnAdNotLoaded onAdNotLoaded)
	{
		// If Unity ad is loaded, show Unity ad
		if (unityHandler.IsLoadedRewardedVideo()) {
			unityHandler.ShowRewardedVideo (onAdComplete, onAdNotLoaded);
			return;
		}

		// Otherwise try the Chartboost ad
		chartboostHandler.ShowRewardedVideo (onAdComplete, onAdNotLoaded);
	}

    public void ShowSkippableVideo(OnAdComplete onAdComplete, OnAdNotLoaded onAdNotLoaded)
    {
		counter = (counter + 1) % adRotation;

		switch (counter) {

			// Every adRotation ( = 5) times, prefer Chartboost ad over Unity ad
			case 0:
				
				// If Chartboost ad is loaded, show Chartboost ad
				if (chartboostHandler.IsLoadedSkippableVideo()) {												
					chartboostHandler.ShowSkippableVideo (onAdComplete, onAdNotLoaded);
					return;
				}
				break;

			default:

				// If Unity ad is loaded, show Unity ad
				if (unityHandler.IsLoadedSkippableVideo()) {
					unityHandler.ShowSkippableVideo (onAdComplete, onAdNotLoaded);
					return;
				}
				break;
		}

		ShowSkippableVideoUsingDefaultAdHandler (onAdComplete, onAdNotLoaded);
    }

	private void ShowSkippableVideoUsingDefaultAdHandler(OnAdComplete onAdComplete, OnAdNotLoaded onAdNotLoaded)
	{
		// If Unity ad is loaded, show Unity ad
		if (unityHandler.IsLoadedSkippableVideo()) {
			unityHandler.ShowSkippableVideo (onAdComplete, onAdNotLoaded);
			return;
		}

		// Otherwise try the Chartboost ad
		chartboostHandler.ShowSkippableVideo (onAdComplete, onAdNotLoaded);
	}

	public void Clear()
	{
		unityHandler.Clear ();
		chartboostHandler.Clear ();
	}
}
