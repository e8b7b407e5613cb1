// Stand-in for the Chartboost ad network SDK (ChartboostSDK): it caches and shows ads, raising the
// SDK's events; a shown ad is only logged, and stays open for 1 s of unscaled time.
using System;
using System.Collections;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();
    }

    public enum CBImpressionError
    {
        NoAdFound,
    }

    public enum CBClickError
    {
        Internal,
    }

    public static class Chartboost
    {
        // No player taps an ad and the SDK is never initialised here, so some events never fire.
#pragma warning disable CS0067
        static bool noAds, autoCache, interstitial, rewardedVideo;

        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation, CBClickError> didFailToRecordClick;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDisplayRewardedVideo;
        public static event Action didPauseClickForConfirmation;
        public static event Action<CBLocation> willDisplayVideo;
#pragma warning restore CS0067

        /// <summary>
        /// Stand-in only: while true no ad can be had; setting it drops the cached ads. The host's
        /// `ads off` sets it.
        /// </summary>
        public static bool NoAds
        {
            get => noAds;
            set
            {
                noAds = value;
                interstitial = rewardedVideo = false;
                setAutoCacheAds(autoCache);
            }
        }

        internal static void Reset() => noAds = autoCache = interstitial = rewardedVideo = false;

        /// <summary>
        /// Caches both kinds of ad at once and again after each showing.
        /// </summary>
        public static void setAutoCacheAds(bool autoCacheAds)
        {
            autoCache = autoCacheAds;
            if (autoCache)
            {
                cacheInterstitial(CBLocation.Default);
                cacheRewardedVideo(CBLocation.Default);
            }
        }

        public static bool hasInterstitial(CBLocation location) => interstitial;

        public static bool hasRewardedVideo(CBLocation location) => rewardedVideo;

        public static void cacheInterstitial(CBLocation location) =>
            Cache(ref interstitial, location, didCacheInterstitial, didFailToLoadInterstitial);

        public static void cacheRewardedVideo(CBLocation location) =>
            Cache(ref rewardedVideo, location, didCacheRewardedVideo, didFailToLoadRewardedVideo);

        static void Cache(ref bool cached, CBLocation location, Action<CBLocation> done, Action<CBLocation, CBImpressionError> failed)
        {
            cached = !noAds;
            if (cached)
            {
                done?.Invoke(location);
            }
            else
            {
                failed?.Invoke(location, CBImpressionError.NoAdFound);
            }
        }

        public static void showInterstitial(CBLocation location)
        {
            if (Show(ref interstitial, "interstitial", location, shouldDisplayInterstitial, didFailToLoadInterstitial))
            {
                didDisplayInterstitial?.Invoke(location);
                AdScreen.CloseLater(() =>
                {
                    didCloseInterstitial?.Invoke(location);
                    didDismissInterstitial?.Invoke(location);
                    if (autoCache)
                    {
                        cacheInterstitial(location);
                    }
                });
            }
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (Show(ref rewardedVideo, "rewarded video", location, shouldDisplayRewardedVideo, didFailToLoadRewardedVideo))
            {
                willDisplayVideo?.Invoke(location);
                didDisplayRewardedVideo?.Invoke(location);
                AdScreen.CloseLater(() =>
                {
                    didCompleteRewardedVideo?.Invoke(location, 1);
                    didCloseRewardedVideo?.Invoke(location);
                    didDismissRewardedVideo?.Invoke(location);
                    if (autoCache)
                    {
                        cacheRewardedVideo(location);
                    }
                });
            }
        }

        /// <summary>
        /// Uses up the cached ad when shouldDisplay allows it; with none cached the load fails.
        /// </summary>
        static bool Show(ref bool cached, string kind, CBLocation location, Func<CBLocation, bool> shouldDisplay, Action<CBLocation, CBImpressionError> failed)
        {
            if (!cached)
            {
                failed?.Invoke(location, CBImpressionError.NoAdFound);
                return false;
            }
            if (shouldDisplay?.Invoke(location) == false)
            {
                return false;
            }
            cached = false;
            Debug.Log("showing " + kind + " ad");
            return true;
        }

        public static void trackInAppGooglePlayPurchaseEvent(string title, string description, string price, string currency, string productID, string purchaseData, string purchaseSignature) =>
            Debug.Log("purchase tracked: " + productID);
    }

    /// <summary>
    /// The hidden engine component that keeps a shown ad open for 1 s of unscaled time; made on
    /// first use, so a scene unload drops the open ad with it.
    /// </summary>
    class AdScreen : MonoBehaviour
    {
        static AdScreen instance;

        internal static void CloseLater(Action close)
        {
            if (instance == null)
            {
                instance = new GameObject("[Chartboost]").AddComponent<AdScreen>();
            }
            instance.StartCoroutine(Open(close));
        }

        static IEnumerator Open(Action close)
        {
            yield return new WaitForSecondsRealtime(1);
            close();
        }
    }
}
