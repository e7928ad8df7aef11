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
            AdView.Get().Add(() => options?.resultCallback?.Invoke(ShowResult.Finished));
        }

        sealed class AdView : MonoBehaviour
        {
            [NonSerialized] List<(int frame, Action action)> m_Queue = new List<(int, Action)>();
            static AdView s_View;

            internal static AdView Get()
            {
                if (s_View == null)
                {
                    var go = new GameObject("UnityAdsView");
                    DontDestroyOnLoad(go);
                    s_View = go.AddComponent<AdView>();
                }
                return s_View;
            }

            internal void Add(Action action) { m_Queue.Add((Time.frameCount, action)); }

            void Update()
            {
                foreach (var item in m_Queue.ToArray())
                {
                    if (item.frame >= Time.frameCount) continue;
                    m_Queue.Remove(item);
                    try { item.action(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
