// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is always ready and its view finishes on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static void Initialize(string gameId, bool testMode) { Debug.Log("Advertisement: initialized " + gameId); }

        public static bool IsReady() { return true; }

        /// <summary>The view plays and is watched to its end: on the next frame resultCallback gets Finished.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Advertisement: showing " + placementId);
            Engine.NextFrame(() => options?.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}
