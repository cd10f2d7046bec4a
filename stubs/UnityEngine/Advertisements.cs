// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is always ready and ends at once, watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		/// <summary>
		/// Unity Ads gives false here until an ad has loaded.
		/// </summary>
		public static bool IsReady(string placementId) { return true; }

		public static void Show(string placementId, ShowOptions options)
		{
			if (options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
