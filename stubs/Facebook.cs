// Stand-in for the Facebook SDK (Facebook.Unity), the sign-in and sharing service: no network; it initializes at
// once and a share finishes at once (not cancelled, no error, no post id) unless a test sets shareAnswer.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IShareResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string PostId { get; }
    }

    public class ShareResult : IShareResult
    {
        public bool Cancelled { get; set; }
        public string Error { get; set; }
        public string PostId { get; set; }
    }

    public static class FB
    {
        /// <summary>What the share dialog answers next; only a test sets it, null is a finished share.</summary>
        public static IShareResult shareAnswer;

        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp() => Debug.Log("Facebook app activated");

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Action<IShareResult> callback)
        {
            Debug.Log("Facebook share: " + contentURL);
            callback(shareAnswer ?? new ShareResult());
        }
    }
}
