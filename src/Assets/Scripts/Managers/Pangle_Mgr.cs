/*
 * Drives the ByteDance Pangle SDK to load and show rewarded video ads. Init starts the SDK, and
 * its callback requests the first ad. The load listener stores the ad and sets has_ad.
 * Show_FullScreen_Ad keeps one caller callback until the ad reports reward verification or closes,
 * and closing clears the stored ad and requests the next one.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pangle_Mgr : MonoBehaviour
{

    private ByteDance.Union.AdNative adNative;

    public void Init()
    {
        ByteDance.Union.Pangle.InitializeSDK(callbackmethod);
    }
    /// <summary>
    /// The AdNative is created once, but the SDK is asked for permissions on every access.
    /// </summary>
    private ByteDance.Union.AdNative AdNative
    {
        get
        {
            if (adNative == null)
            {
                adNative = ByteDance.Union.SDK.CreateAdNative();
            }
            ByteDance.Union.SDK.RequestPermissionIfNecessary();
            return adNative;
        }
    }

    private void callbackmethod(bool success, string message)
    {
        Debug.Log("`````````````````初始化``````" + success + "-----" + message);
        // The first ad is requested whether or not initialization succeeded; success and message
        // are only logged.
        LoadRewardAd();
 

    }
    //广告准备完成
    private bool has_ad = false;
    //有全屏广告填充
    public bool Has_FullScreen_Ad_Ready()
    {
        // While no ad is ready, each call starts another load request and returns false.
        if (!has_ad)
        {
            LoadRewardAd();
        }
        return has_ad;
    }
    private Define.Ad_CallBack callback = null;
    //请求全屏广告
    public void Show_FullScreen_Ad(Define.Ad_CallBack cb)
    {
        // Only one callback is held, so a second call before the first ad ends replaces it and the
        // first is never called.
        callback = cb;
        Debug.Log("!21221");
        // With no ad loaded, ShowRewardAd only starts a load, and the stored callback waits for a
        // later ad to end.
        ShowRewardAd();
    }

    //全屏广告的结束回调
    public void FullScreen_Ad_End(bool is_success)
    {
        // The callback is cleared after it runs, so it fires at most once. Reward verification and
        // close both call this method, and whichever arrives first decides the reported result.
        if (callback != null)
        {
            callback(is_success);
        }
        callback = null;

    }

    public void LoadRewardAd()
    {
        // Any previously loaded ad is disposed before a new request replaces it.
        if (rewardAd != null)
        {
            rewardAd.Dispose();
            rewardAd = null;
        }
        string codeId = "YOUR_PANGLE_CODE_ID";
        string userId = SystemInfo.deviceUniqueIdentifier;
        // create the request parameters
        var adSlot = new ByteDance.Union.AdSlot.Builder()
            .SetCodeId(codeId)
             .SetSupportDeepLink(true)
             .SetImageAcceptedSize(640, 1136)
            .SetUserID(userId)
            .SetOrientation(ByteDance.Union.AdOrientation.Vertical)
            .Build();
        // The listener keeps this manager so load events can set rewardAd and has_ad on it.
        AdNative.LoadRewardVideoAd(adSlot, new RewardVideoAdListener(this));
    }
    private ByteDance.Union.RewardVideoAd rewardAd;
    public void ShowRewardAd()
    {
        if (rewardAd == null)
        {
            Debug.LogError("请先加载广告");
            LoadRewardAd();
            return;
        }
        rewardAd.ShowRewardVideoAd();
    }

    private sealed class RewardVideoAdListener : ByteDance.Union.IRewardVideoAdListener
    {
        private Pangle_Mgr mgr;
        public RewardVideoAdListener(Pangle_Mgr pm)
        {
            mgr = pm;
        }
        public void OnError(int code, string message)
        {
            Debug.LogError("OnRewardError: " + message);
        }

        public void OnRewardVideoAdLoad(ByteDance.Union.RewardVideoAd ad)
        {
            Debug.Log("OnRewardVideoAdLoad");
            ad.SetRewardAdInteractionListener(new RewardAdInteractionListener(mgr));
            ad.SetDownloadListener(new AppDownloadListener());
            // The ad becomes showable only here, after its interaction and download listeners are
            // attached.
            mgr.rewardAd = ad;
            mgr.has_ad = true;
        }

        /// <summary>
        /// Express reward ads are not stored, so they never set has_ad.
        /// </summary>
        public void OnExpressRewardVideoAdLoad(ByteDance.Union.ExpressRewardVideoAd ad)
        {
        }

        public void OnRewardVideoCached()
        {
            Debug.Log("OnRewardVideoCached");
        }
    }

    private sealed class RewardAdInteractionListener : ByteDance.Union.IRewardAdInteractionListener
    {
        private Pangle_Mgr mgr;
        public RewardAdInteractionListener(Pangle_Mgr pm)
        {
            mgr = pm;
        }
        public void OnAdShow()
        {
            Debug.Log("rewardVideoAd show");
        }

        public void OnAdVideoBarClick()
        {
            Debug.Log("rewardVideoAd bar click");
        }

        public void OnAdClose()
        {
            Debug.Log("rewardVideoAd close");
            // Close reports false; if OnRewardVerify already reported true, the callback is gone
            // and this call does nothing.
            mgr.rewardAd = null;
            mgr.has_ad = false;
            mgr.FullScreen_Ad_End(false);
            //预加载
            mgr.LoadRewardAd();
        }

        public void OnVideoComplete()
        {
            Debug.Log("rewardVideoAd complete");
        }

        public void OnVideoError()
        {
            Debug.LogError("rewardVideoAd error");
        }

        /// <summary>
        /// The SDK's verification flag goes straight to the caller; the reward amount and name are
        /// not used.
        /// </summary>
        public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
        {
            //成功播放广告
            mgr.FullScreen_Ad_End(rewardVerify);
        }
    }

    /// <summary>
    /// Download progress events are only logged and do not affect the ad state.
    /// </summary>
    private sealed class AppDownloadListener : ByteDance.Union.IAppDownloadListener
    {
        public void OnIdle()
        {
        }

        public void OnDownloadActive(long totalBytes, long currBytes, string fileName, string appName)
        {
            Debug.Log("下载中，点击下载区域暂停");
        }

        public void OnDownloadPaused(long totalBytes, long currBytes, string fileName, string appName)
        {
            Debug.Log("下载暂停，点击下载区域继续");
        }

        public void OnDownloadFailed(long totalBytes, long currBytes, string fileName, string appName)
        {
            Debug.LogError("下载失败，点击下载区域重新下载");
        }

        public void OnDownloadFinished(long totalBytes, string fileName, string appName)
        {
            Debug.Log("下载完成，点击下载区域重新下载");
        }

        public void OnInstalled(string fileName, string appName)
        {
            Debug.Log("安装完成，点击下载区域打开");
        }
    }

}
