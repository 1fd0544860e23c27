/*
 * Drives the app's AdMob banner, interstitial and rewarded video ads, and hides them once a
 * purchase removes ads. Awake publishes the instance and builds the banner and interstitial only
 * for players without an ads-removal or coin-package purchase, so their fields can stay null and
 * every public method first checks that. Interstitial close handling reloads the next ad and
 * stores the close time in PlayerPrefs, which GetTimeFromLastShowInterstitial reads back.
 * Rewarded-video outcomes are forwarded as events through EventCtrl.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;
using UnityEngine.Events;

public class AdCtrl : MonoBehaviour
{
    const string Id_Banner = "ca-app-pub-0000000000000000/0000000000";
    const string Id_Interstitial = "ca-app-pub-0000000000000000/0000000001";
    const string Id_Admob_Reward = "ca-app-pub-0000000000000000/0000000002";

    /// <summary>
    /// PlayerPrefs key holding DateTime.Now.Ticks, saved as a string, from the last interstitial
    /// close.
    /// </summary>
    const string KeyLastShowInterstitialTimeTicks = "AdCtrl_KeyLastShowInterstitialTimeTicks";

    /// <summary>
    /// Assigned in Awake, so the most recently awakened controller replaces any earlier one.
    /// </summary>
    public static AdCtrl Instance { get; private set; }
    InterstitialAd interstitial;
    BannerView bannerView;
    Coroutine coroutineShowBanner;
    /// <summary>
    /// True only when the last shown rewarded video was requested as a revive; the close handler
    /// reads it to decide whether to reload.
    /// </summary>
    public bool reviveVideoShowed { get; private set; }
    public bool bannerShowing { get; private set; }

    void Awake()
    {
        Instance = this;
        Init();
    }

    void OnEnable()
    {
        // Relies on EventCtrl.Instance already existing when this component is enabled.
        EventCtrl.Instance.AddListener("PurchaseFinish", OnPurchaseFinish);
    }

    void OnDisable()
    {
        EventCtrl.Instance.RemoveListener("PurchaseFinish", OnPurchaseFinish);
    }

    void OnDestroy()
    {
        // The rewarded ad outlives the scene, so a reloaded scene's controller must not find these
        // handlers still there.
        RewardBasedVideoAd.Instance.OnAdRewarded -= HandleAdmobVideoRewarded;
        RewardBasedVideoAd.Instance.OnAdClosed -= HandleAdmobRewardVideoClosed;
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        if (interstitial != null)
        {
            interstitial.Destroy();
        }
    }

    void OnPurchaseFinish(object sender, object data)
    {
        // The cast throws unless the event data is a PurchaseFinishEventData.
        Purchaser.PurchaseFinishEventData ret = (Purchaser.PurchaseFinishEventData)data;
        if (ret.success)
        {
            HideBanner();
        }
    }

    void Init()
    {
        reviveVideoShowed = false;
        // Players with either purchase get no banner or interstitial objects at all, but the
        // rewarded-video handlers below are attached for everyone.
        if (!Purchaser.Instance.IsBoughtRemoveAds() && !Purchaser.Instance.IsBoughtAnyPackageCoin())
        {
            InitBanner();
            LoadBanner();
            // Loading and then hiding keeps the banner ready but invisible until ShowBanner is
            // called.
            HideBanner();
            InitInterstitial();
            LoadInterstitial();
        }

        RewardBasedVideoAd.Instance.OnAdRewarded += HandleAdmobVideoRewarded;
        RewardBasedVideoAd.Instance.OnAdClosed += HandleAdmobRewardVideoClosed;
    }

    void InitBanner()
    {
        bannerView = new BannerView(Id_Banner, AdSize.SmartBanner, AdPosition.Bottom);
    }

    void InitInterstitial()
    {
        interstitial = new InterstitialAd(Id_Interstitial);
        interstitial.OnAdClosed += HandleOnInterstitialAdClosed;
    }

    AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
                .Build();
    }

    void LoadBanner()
    {
        bannerView.LoadAd(CreateAdRequest());
    }

    public void ShowBanner()
    {
        if (bannerView == null)
        {
            return;
        }

        // Purchases are checked again here because one can complete after Init has already created
        // the banner.
        if (Purchaser.Instance.IsBoughtRemoveAds())
        {
            return;
        }

        if (Purchaser.Instance.IsBoughtAnyPackageCoin())
        {
            return;
        }

        bannerView.Show();

        bannerShowing = true;
    }

    public void HideBanner()
    {
        if (bannerView == null)
        {
            return;
        }
        bannerView.Hide();

        bannerShowing = false;

        if (coroutineShowBanner != null)
        {
            StopCoroutine(coroutineShowBanner);
            coroutineShowBanner = null;
        }
    }

    public bool IsInterstitialLoaded()
    {
        if (interstitial != null && interstitial.IsLoaded())
        {
            return true;
        }
        return false;
    }

    public void ShowInterstitial()
    {
        if (Purchaser.Instance.IsBoughtRemoveAds())
        {
            return;
        }

        if (Purchaser.Instance.IsBoughtAnyPackageCoin())
        {
            return;
        }

        // With no loaded ad nothing is shown and no load is retried; the next load happens only
        // after a close.
        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();

            GameCtrl.Instance.EnableShowInterAdOnNextResume = false;
        }
    }

    public double GetTimeFromLastShowInterstitial()
    {
        long ticksOld = 0;
        // A missing key falls back to "0", and a parse failure also leaves 0. Either way the
        // result is the time since year 1 and is very large.
        long.TryParse(PlayerPrefs.GetString(KeyLastShowInterstitialTimeTicks, "0"), out ticksOld);

        // One tick is 100 ns, so a close 10 minutes ago gives 6,000,000,000 ticks, which is 600
        // seconds.
        long elapsedTicks = DateTime.Now.Ticks - ticksOld;
        TimeSpan elapsedSpan = new TimeSpan(elapsedTicks);
        double second = elapsedSpan.TotalSeconds;

        return second;
    }

    public void ShowInterstitialDelay(float delayTime)
    {
        // The purchase and loaded checks run inside the callback, when it runs, not at scheduling
        // time.
        ActionUtil.RunAction(this, delayTime, () =>
        {
            ShowInterstitial();
        });
    }

    public void LoadInterstitial()
    {
        if (Purchaser.Instance.IsBoughtRemoveAds())
        {
            return;
        }

        if (Purchaser.Instance.IsBoughtAnyPackageCoin())
        {
            return;
        }

        if (interstitial != null)
        {
            interstitial.LoadAd(CreateAdRequest());
        }
    }

    void HandleOnInterstitialAdClosed(object sender, EventArgs args)
    {
        // The stored time marks when the interstitial closed, not when it was shown.
        LoadInterstitial();
        PlayerPrefs.SetString(KeyLastShowInterstitialTimeTicks, DateTime.Now.Ticks.ToString());
    }

    public void LoadAdmobRewarded()
    {
        RewardBasedVideoAd.Instance.LoadAd(CreateAdRequest(), Id_Admob_Reward);
        Debug.Log("load Admob Reward");
    }

    public bool IsRewardedVideoAvaiable()
    {
        return RewardBasedVideoAd.Instance.IsLoaded();
    }

    public void ShowRewardVideo(bool isRevive)
    {
        if (RewardBasedVideoAd.Instance.IsLoaded())
        {
            RewardBasedVideoAd.Instance.Show();
            // The flag changes only when a video is actually shown, so a failed call keeps the
            // previous value.
            reviveVideoShowed = isRevive;

            GameCtrl.Instance.EnableShowInterAdOnNextResume = false;
        }
    }

    public void HandleAdmobVideoRewarded(object sender, Reward args)
    {
        // Fires for every reward, revive or not, with no sender or data.
        EventCtrl.Instance.TriggerEvent("VideoAdsRewarded", null, null);
    }

    public void HandleAdmobRewardVideoClosed(object sender, EventArgs e)
    {
        // Only a revive video triggers a reload here; after other videos, LoadAdmobRewarded must
        // be called elsewhere.
        if (reviveVideoShowed)
        {
            LoadAdmobRewarded();
        }
    }
}
