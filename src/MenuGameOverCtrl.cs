/*
 * Drives the game-over screen: OnGameOver, called with the final score and flags, fills the score,
 * best-score, checkpoint and star texts and decides whether to show the rating prompt, an
 * interstitial ad, the promo icon and the remove-ads and watch-video buttons. Ad pacing is kept
 * across sessions in PlayerPrefs under KeyLastShowAds, and the number of game-over screens under
 * KeyShopBtnScale. While enabled it listens for purchase-finish and video-reward events from
 * EventCtrl; a reward adds BonusStar stars and counts the star text up. Buttons lead to scenes,
 * the shop menu, the purchaser, sharing and ads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuGameOverCtrl : MonoBehaviour {
    /// <summary>
    /// True only when OnGameOver found an interstitial loaded and asked AdCtrl to show it; reset to
    /// false before each ad decision.
    /// </summary>
    public bool withAdShowed { get; private set; }

    public Text starText;
    public Text scoreText;
    public Text bestScoreText;
    public GameObject menuRate;
    public GameObject bestScoreIcon1;
    public GameObject bestScoreIcon2;
    public GameObject shareBtn;
    public Text checkpointText;
    public GameObject removeAdsBtn;
    public GameObject shopBtn;
    public GameObject watchAdsBtn;
    public GameObject waitVideoAds;
    public GameObject promoIconObject;

    int watchAdsCounter;
    /// <summary>
    /// Last score passed to OnGameOver, kept so the share button can send it.
    /// </summary>
    int scoreValue;

    /// <summary>
    /// Counts game-over screens; while the stored count is below 2 the shop button pulses with
    /// UIScaler, afterwards it rotates with UIRotater.
    /// </summary>
    const string KeyShopBtnScale = "MenuGameOverCtrl_KeyShopBtnScale";

    /// <summary>
    /// Stores 1 if the previous game-over showed an interstitial, else 0, so a low score does not
    /// get ads twice in a row.
    /// </summary>
    const string KeyLastShowAds = "MenuGameOverCtrl_KeyLastShowAds";

    const int BonusStar = 25; //number of star user received after watching video

    /// <summary>
    /// Handlers are added here and removed in OnDisable in matching pairs, so events reach this
    /// menu only while it is active.
    /// </summary>
    public void OnEnable() {
        EventCtrl.Instance.AddListener("PurchaseFinish", OnPurchaseFinish);
        EventCtrl.Instance.AddListener("VideoAdsRewarded", OnEvent_VideoRewarded);
    }

    public void OnDisable() {
        EventCtrl.Instance.RemoveListener("PurchaseFinish", OnPurchaseFinish);
        EventCtrl.Instance.RemoveListener("VideoAdsRewarded", OnEvent_VideoRewarded);
    }

    void OnEvent_VideoRewarded(object sender, object data) {
        // The old count is read before adding the bonus so the counter animation starts from it;
        // SetStarCount may cap the new total at 99999.
        int originalStarCount = Setting.GetStarCount();
        Setting.SetStarCount(Setting.GetStarCount() + BonusStar);

        StartCoroutine(CoroutineCounterStarText(originalStarCount, BonusStar));

        // Hides the waiting overlay shown by OnTouchBtn_WatchVideoAds.
        waitVideoAds.SetActive(false);
    }

    void OnPurchaseFinish(object sender, object data) {
        // Any successful purchase, whatever its product, hides the remove-ads button, in line with
        // OnGameOver hiding it once remove-ads or any coin package is owned.
        Purchaser.PurchaseFinishEventData eventData = (Purchaser.PurchaseFinishEventData)data;
        if (eventData.success) {
            //remove ads
            removeAdsBtn.SetActive(false);
        }
    }

    void Update()
    {
        // Escape returns to the Home scene only when neither the rating menu nor the shop is open,
        // so it does not leave the scene from those overlays.
        if (Input.GetKeyUp(KeyCode.Escape) && !this.menuRate.activeSelf
                && !GameCtrl.Instance.menuShopCtrl.gameObject.activeSelf) {
            SceneManager.LoadScene("Home");
        }
    }

    /// <summary>
    /// Counts the star text up in eight steps 0.07 s apart with a sound each step, then shows the
    /// stored total. With a bonus of 25 each step adds 25 / 8 = 3, reaching fromStar + 24, so the
    /// final assignment supplies the remaining star.
    /// </summary>
    IEnumerator CoroutineCounterStarText(int fromStar, int bonus) {
        yield return null;

        int counter = fromStar;

        int c = 8;
        for (int i = 0; i < c; i++) {
            counter += bonus / c;

            starText.text = counter.ToString();

            AudioCtrl.Instance.Play(AudioCtrl.Instance.rewardStar);

            yield return new WaitForSeconds(0.07f);
        }

        starText.text = Setting.GetStarCount().ToString();
    }

    /// <summary>
    /// The order of steps matters: withAdShowed is reset, the ad decision may set it, and only then
    /// is it written to KeyLastShowAds for the next game over.
    /// </summary>
    public void OnGameOver(int scoreValue, bool isBestScore, bool isPlayWithContinue) {
        bool showPromo = !Purchaser.Instance.IsBoughtRemoveAds()
            && !Purchaser.Instance.IsBoughtAnyPackageCoin();
        // Shown only while GameCtrl.promoInstalled is false, nothing was bought, and the play
        // count is above 7 and even, e.g. plays 8, 10, 12.
        promoIconObject.SetActive(!GameCtrl.Instance.promoInstalled && Setting.GetPlayCount() > 7
            && showPromo && Setting.GetPlayCount() % 2 == 0);  //show promo icon here

        this.scoreValue = scoreValue;
        scoreText.text = scoreValue.ToString();

        bestScoreText.text = "BEST " + Setting.GetBestScore();

        // Scores of four or more digits get a smaller text scale to fit.
        if (scoreValue > 999) {
            scoreText.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        }

        //icon best score appears with animation
        if (isBestScore) {
            bestScoreIcon1.SetActive(true);
            bestScoreIcon2.SetActive(true);

            // Icons start at zero scale so ScaleUI can grow them to full size over 0.5 s.
            bestScoreIcon1.transform.localScale = Vector3.zero;
            bestScoreIcon2.transform.localScale = Vector3.zero;

            ActionUtil.ScaleUI(this, bestScoreIcon1, Vector3.one, 0.5f, 1);
            ActionUtil.ScaleUI(this, bestScoreIcon2, Vector3.one, 0.5f, 1);

            AudioCtrl.Instance.Play(AudioCtrl.Instance.bestScore);
        }
        else {
            bestScoreIcon1.SetActive(false);
            bestScoreIcon2.SetActive(false);
        }

        //reset variable to check if interstitial Ad is showed or not.
        withAdShowed = false;

        // Minimum score for an ad: 20 during the first 6 plays, 0 afterwards.
        int minScoreValueToBeShowAd = Setting.GetPlayCount() < 7 ? 20 : 0;

        // Rating prompt appears when the player has neither rated nor declined and the play count
        // is 15, 25, 35 and so on; no interstitial is considered then, so withAdShowed stays false
        // and 0 is saved.
        if (!SocialUtil.IsRated() && !SocialUtil.IsNeverRate()
            && Setting.GetPlayCount() > 10
            && (Setting.GetPlayCount() - 5) % 10 == 0) {
            
            //ask for rating the game
            this.menuRate.SetActive(true);
        }
        else {
            this.menuRate.SetActive(false);

            bool show;
            // No ad before play 3; show when the score beats the minimum; otherwise show only if
            // the previous game-over had none. E.g. at play 5 a score of 12 gets an ad only after
            // a screen without one, while at play 8 any score above 0 gets one.
            if (Setting.GetPlayCount() < 3) {
                show = false;
            }
            else if (scoreValue > minScoreValueToBeShowAd) {
                show = true;
            }
            else if (PlayerPrefs.GetInt(KeyLastShowAds, 0) == 0) {   //if last time not shown
                show = true;
            }
            else {
                show = false;
            }

            if (show) {
                // If no interstitial is ready one is requested for later, and withAdShowed stays
                // false so the next low-score screen may still show an ad.
                if (AdCtrl.Instance.IsInterstitialLoaded()) {
                    AdCtrl.Instance.ShowInterstitialDelay(0.1f);
                    withAdShowed = true;
                }
                else {
                    AdCtrl.Instance.LoadInterstitial();
                }
            }
        }

        //save this condition to avoid showing 2 times in a row
        PlayerPrefs.SetInt(KeyLastShowAds, withAdShowed ? 1 : 0);

        // Share button pops in from zero scale over 0.2 s.
        shareBtn.transform.localScale = Vector3.zero;
        ActionUtil.ScaleUI(this, shareBtn, Vector3.one, 0.2f, 1);

        // Checkpoint label is shown only once a checkpoint above 0 is saved.
        checkpointText.gameObject.SetActive(Setting.GetCheckPoint() > 0);
        checkpointText.text = "Checkpoint " + Setting.GetCheckPoint().ToString();

        removeAdsBtn.SetActive(!Purchaser.Instance.IsBoughtRemoveAds()
            && !Purchaser.Instance.IsBoughtAnyPackageCoin());

        //log score event
        if (Setting.GetPlayCount() < 6) {
            // Score events go to Firebase only while the play count is below 6.
            FirebaseUtil.Log_Score(scoreValue, isPlayWithContinue); 
        }

        //shop btn scale up and down
        bool scale = PlayerPrefs.GetInt(KeyShopBtnScale, 0) < 2;
        // The stored count is read before it is incremented, so the first two game-over screens
        // (stored 0 and 1) pulse the shop button and later ones rotate it.
        this.shopBtn.GetComponent<UIScaler>().enabled = scale;
        this.shopBtn.GetComponent<UIRotater>().enabled = !scale;
        PlayerPrefs.SetInt(KeyShopBtnScale, PlayerPrefs.GetInt(KeyShopBtnScale, 0) + 1);


        // Watch-video button reflects rewarded-video availability at the moment of game over.
        if (AdCtrl.Instance.IsRewardedVideoAvaiable()) {
            watchAdsBtn.SetActive(true);
        }
        else {
            watchAdsBtn.SetActive(false);
        }
        waitVideoAds.SetActive(false);

        // Star text starts at the stored total; a later reward animates it through
        // CoroutineCounterStarText.
        starText.text = Setting.GetStarCount().ToString();
    }

    public void OnTouchBtn_Retry() {
        SceneManager.LoadScene("Battle");
    }

    public void OnTouchBtn_Rate() {
        SocialUtil.Rate();
    }

    public void OnTouchBtn_Rank() {
        SocialUtil.ShowLeaderBoard();
    }

    public void OnTouchBtn_RemoveAds() {
        GameCtrl.Instance.EnableShowInterAdOnNextResume = false;

        Purchaser.Instance.BuyProductID("com.dalvanix.brick.removeads");
    }

    public void OnTouchBtn_Share() {
        // The screen is captured before sharing with the last score.
        ScreenCapture.Save();
        SocialUtil.ShareNative(scoreValue);
    }

    public void OnTouchBtn_Shop() {
        GameCtrl.Instance.menuShopCtrl.gameObject.SetActive(true);
    }

    public void OnTouchBtn_WatchVideoAds() {
        // The button is hidden even when no video is available, so it works once per game-over
        // screen; the wait overlay stays until the reward event hides it.
        if (AdCtrl.Instance.IsRewardedVideoAvaiable()) {
            AdCtrl.Instance.ShowRewardVideo(false);

            waitVideoAds.SetActive(true);
        }
        watchAdsBtn.SetActive(false);
    }

    public void OnTouchBtn_PromoIcon() {
        GameCtrl.Instance.OpenPromoPage();
        Firebase.Analytics.FirebaseAnalytics.LogEvent("promo_click_icon");
    }
}
