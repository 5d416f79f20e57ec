// Stand-in for the Pangle ad SDK (ByteDance.Union): an ad service with no ad to show, so every load reports
// an error; a test's call to SDK.Test_Give_Ad() lets the next load succeed, and showing that ad plays it at
// once and reports its verified reward.
using System;

namespace ByteDance.Union
{
    public enum AdOrientation { Vertical, Horizontal }

    public static class Pangle
    {
        // Takes PangleBase.PangleInitializeCallBack's shape (PangleBase is in the game's own code).
        public static void InitializeSDK(Action<bool, string> callback) => callback(true, "stand-in");
    }

    public static class SDK
    {
        static int ads;
        public static AdNative CreateAdNative() => new AdNative();
        public static void RequestPermissionIfNecessary() { }

        // The stand-in's test hook: the next ad load succeeds (one ad a call).
        public static void Test_Give_Ad() => ads++;
        internal static bool Take_Ad()
        {
            if (ads <= 0) return false;
            ads--;
            return true;
        }
    }

    public sealed class AdSlot
    {
        public sealed class Builder
        {
            public Builder SetCodeId(string codeId) => this;
            public Builder SetSupportDeepLink(bool support) => this;
            public Builder SetImageAcceptedSize(int width, int height) => this;
            public Builder SetUserID(string userId) => this;
            public Builder SetOrientation(AdOrientation orientation) => this;
            public AdSlot Build() => new AdSlot();
        }
    }

    public sealed class AdNative
    {
        public void LoadRewardVideoAd(AdSlot adSlot, IRewardVideoAdListener listener)
        {
            if (!SDK.Take_Ad()) { listener.OnError(20001, "no ad to show"); return; }
            listener.OnRewardVideoAdLoad(new RewardVideoAd());
            listener.OnRewardVideoCached();
        }
    }

    public sealed class RewardVideoAd : IDisposable
    {
        IRewardAdInteractionListener listener;
        bool shown;
        public void SetRewardAdInteractionListener(IRewardAdInteractionListener l) => listener = l;
        public void SetDownloadListener(IAppDownloadListener l) { }
        // Plays the whole ad: shown, watched to the end, reward verified, closed.
        public void ShowRewardVideoAd()
        {
            if (shown) return;
            shown = true;
            listener?.OnAdShow();
            listener?.OnVideoComplete();
            listener?.OnRewardVerify(true, 1, "reward");
            listener?.OnAdClose();
        }
        public void Dispose() { }
    }

    public sealed class ExpressRewardVideoAd { }

    public interface IRewardVideoAdListener
    {
        void OnError(int code, string message);
        void OnRewardVideoAdLoad(RewardVideoAd ad);
        void OnExpressRewardVideoAdLoad(ExpressRewardVideoAd ad);
        void OnRewardVideoCached();
    }

    public interface IRewardAdInteractionListener
    {
        void OnAdShow();
        void OnAdVideoBarClick();
        void OnAdClose();
        void OnVideoComplete();
        void OnVideoError();
        void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName);
    }

    public interface IAppDownloadListener
    {
        void OnIdle();
        void OnDownloadActive(long totalBytes, long currBytes, string fileName, string appName);
        void OnDownloadPaused(long totalBytes, long currBytes, string fileName, string appName);
        void OnDownloadFailed(long totalBytes, long currBytes, string fileName, string appName);
        void OnDownloadFinished(long totalBytes, string fileName, string appName);
        void OnInstalled(string fileName, string appName);
    }
}
