// Stand-in for the Google Mobile Ads service (ad service not available here): ads load at once and Show plays them through, raising the SDK's events synchronously.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        static string appId;

        public static void Initialize(string appId) => MobileAds.appId = appId;

        /// <summary>Why a load fails, as the SDK reports it; null when it succeeds.</summary>
        internal static string LoadError(string adUnitId) =>
            appId == null ? "Mobile Ads SDK not initialized" : string.IsNullOrEmpty(adUnitId) ? "Invalid ad unit id" : null;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs { }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        /// <summary>Stub-only: the next video is closed before its reward, as when the viewer skips it.</summary>
        public bool closeBeforeReward;

        bool loaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            string error = MobileAds.LoadError(adUnitId);
            loaded = error == null;
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = error });
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward the SDK's sample rewarded ad unit grants.
            if (!closeBeforeReward) OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 10 });
            closeBeforeReward = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

        public void LoadAd(AdRequest request)
        {
            string error = MobileAds.LoadError(adUnitId);
            loaded = error == null;
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = error });
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() => loaded = false;
    }
}
