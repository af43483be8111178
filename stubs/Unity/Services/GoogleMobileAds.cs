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

    /// <summary>What both ad kinds share: the load and the events around Show.</summary>
    public abstract class Ad
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        protected bool loaded;

        protected void Load(string adUnitId)
        {
            string error = MobileAds.LoadError(adUnitId);
            loaded = error == null;
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = error });
        }

        public bool IsLoaded() => loaded;

        /// <summary>Opens, plays and closes a loaded ad, which then needs loading again.</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Play();
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Play() { }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        /// <summary>Stub-only: the next video is closed before its reward, as when the viewer skips it.</summary>
        public bool closeBeforeReward;

        public void LoadAd(AdRequest request, string adUnitId) => Load(adUnitId);

        protected override void Play()
        {
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward the SDK's sample rewarded ad unit grants.
            if (!closeBeforeReward) OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 10 });
            closeBeforeReward = false;
        }
    }

    public class InterstitialAd : Ad
    {
        readonly string adUnitId;

        public InterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

        public void LoadAd(AdRequest request) => Load(adUnitId);

        public void Destroy() => loaded = false;
    }
}
