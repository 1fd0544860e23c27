/*
 * xUnit tests drive the game's Unity scene through text commands and then check the resulting
 * object state, stored settings and log lines. The constructor rebuilds the scene before every
 * test. Do feeds commands to Scene.Exec one by one. Active, TextOf and Get read objects by name,
 * and Logged counts exact matches in Engine.log to confirm side effects such as ads, URLs, scene
 * loads and store calls. Parallel runs are turned off because the tests share static singletons,
 * settings and one log.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from the example's fresh scene with empty PlayerPrefs, and types the
/// example's commands where a player would tap.
/// </summary>
public class GameTests {
    /// <summary>
    /// xUnit creates a new instance for each test, so this runs before every test. en-US makes the
    /// English text assertions hold, and the language theory overrides it afterwards.
    /// </summary>
    public GameTests() {
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Scene.Build();
    }

    /// <summary>
    /// Commands run strictly in order. Timed ones such as "wait 0.6" advance the game before the
    /// next command, so assertions placed between them see intermediate states.
    /// </summary>
    static void Do(params string[] commands) {
        foreach (string command in commands) {
            Scene.Exec(command);
        }
    }

    /// <summary>
    /// activeSelf reads only the object's own flag, so a child counts as active even when its
    /// parent is hidden.
    /// </summary>
    static bool Active(string name) => Scene.Find(name).activeSelf;
    static string TextOf(string name) => Scene.Find(name).GetComponent<Text>().text;
    static T Get<T>(string name) => Scene.Find(name).GetComponent<T>();
    /// <summary>
    /// Only whole-line equality counts, so a line with different parameters or extra text is not
    /// matched.
    /// </summary>
    static int Logged(string line) => Engine.log.Count(l => l == line);

    [Fact]
    public void Progress_BestRisesStarsCappedCostCheckpointBallsPromo() {
        // The best score only rises: 50 then 40 leaves 50.
        Setting.UpdateBestScore(50);
        Setting.UpdateBestScore(40);
        Assert.Equal(50, Setting.GetBestScore());
        // 100400 stars are stored as 99999, the cap.
        Setting.SetStarCount(99900 + 500);
        Assert.Equal(99999, Setting.GetStarCount());
        Assert.Equal(new[] { 5, 16, 25 }, new[] { 11, 13, 20 }.Select(Setting.GetStarCost));
        // Setting checkpoint 4 and then 2 moves the current checkpoint down to 2, while the
        // maximum passed stays at 4.
        Setting.SetCheckPoint(4);
        Setting.SetCheckPoint(2);
        Assert.Equal((2, 4), (Setting.GetCheckPoint(), Setting.GetMaxCheckPointPassed()));
        // On empty settings only ball1 is unlocked, and it is the selected ball.
        Assert.True(Setting.IsBallUnlocked("ball1") && !Setting.IsBallUnlocked("ball2"));
        Assert.Equal("ball1", Setting.GetSelectedBall());
        Assert.False(GameCtrl.Instance.promoInstalled);
        Setting.OnPromoClicked();
        Assert.True(GameCtrl.Instance.promoInstalled);
    }

    [Fact]
    public void Digits_CentredScaledAndPooled() {
        // The value 123 becomes three digit children whose sprites are named "1", "2" and "3".
        // They sit at x = -0.19, 0 and 0.19, centred on zero, with a spacing equal to their 0.19
        // scale.
        Do("Number.SetValue 123");
        Transform number = Scene.Find("Number").transform;
        Transform[] digits = Enumerable.Range(0, number.childCount).Select(number.GetChild).ToArray();
        Assert.Equal("123", string.Concat(digits.Select(d => d.GetComponent<SpriteRenderer>().sprite.name)));
        Assert.Equal(new[] { -0.19f, 0f, 0.19f }, digits.Select(d => (float)Math.Round(d.localPosition.x, 3)));
        Assert.Equal(0.19f, digits[0].localScale.x);
        // Clearing detaches the digits and deactivates them instead of destroying them. Setting 7
        // then reuses the same transform, now at scale 0.21, so the digit scale depends on how
        // many digits are shown.
        Do("Number.ClearValue");
        Assert.Equal(0, number.childCount);
        Assert.False(digits[0].gameObject.activeSelf);
        Do("Number.SetValue 7");
        Assert.Same(digits[0], number.GetChild(0));
        Assert.Equal(0.21f, digits[0].localScale.x);
    }

    [Fact]
    public void GameOver_FillsTheScreenAndShowsAnInterstitial() {
        // A four-digit score of 1200 shows at text scale 0.7. The best-score sound plays once, and
        // at play count 8 the shop button pulses through UIScaler rather than rotating.
        Do("Setting.SetPlayCount 8", "Setting.UpdateBestScore 1200", "Setting.SetCheckPoint 3",
            "GameOver.OnGameOver 1200 true false");
        Assert.Equal("1200", TextOf("ScoreText"));
        Assert.Equal(0.7f, Scene.Find("ScoreText").transform.localScale.x);
        Assert.Equal("BEST 1200", TextOf("BestScoreText"));
        Assert.Equal("Checkpoint 3", TextOf("CheckpointText"));
        Assert.True(Active("CheckpointText") && Active("RemoveAdsBtn") && Active("PromoIcon") && Active("WatchAdsBtn"));
        Assert.Equal(1, Logged("[audio] bestScore"));
        // After 0.6 s the best-score icon has grown to full scale and one interstitial has been
        // shown.
        Do("wait 0.6");
        Assert.Equal(Vector3.one, Scene.Find("BestScoreIcon1").transform.localScale);
        Assert.Equal(1, Logged("[ads] interstitial shown"));
        Assert.True(Get<UIScaler>("ShopBtn").enabled && !Get<UIRotater>("ShopBtn").enabled);
        Assert.NotEqual(1f, Scene.Find("ShopBtn").transform.localScale.x);
    }

    [Fact]
    public void GameOver_Rules_PromoIconShopButtonAndCheckpoint() {
        // At play count 9 with score 5, the promo icon, best-score icon and checkpoint text all
        // stay hidden, even on the second game over.
        Do("Setting.SetPlayCount 9", "GameOver.OnGameOver 5 false false", "GameOver.OnGameOver 5 false false");
        Assert.False(Active("PromoIcon") || Active("BestScoreIcon1") || Active("CheckpointText"));
        Assert.True(Get<UIScaler>("ShopBtn").enabled);
        // At play count 10, after the promo has been clicked, the promo icon stays hidden and the
        // shop button switches from scaling to rotating. After 0.5 s it reads 45 degrees, checked
        // to whole degrees.
        Do("Setting.SetPlayCount 10", "Setting.OnPromoClicked", "GameOver.OnGameOver 5 false false");
        Assert.False(Active("PromoIcon"));
        Assert.True(Get<UIRotater>("ShopBtn").enabled && !Get<UIScaler>("ShopBtn").enabled);
        Do("wait 0.5");
        Assert.Equal(45f, Scene.Find("ShopBtn").transform.localRotation.eulerAngles.z, 0);
    }

    [Fact]
    public void GameOver_Rules_RatePromptOrInterstitial_NeverTwoAdsInARowForLowScores() {
        MenuGameOverCtrl over = Get<MenuGameOverCtrl>("GameOver");
        // At play count 2 there is no ad. At play count 15 the rate prompt appears instead of an
        // ad.
        Do("Setting.SetPlayCount 2", "GameOver.OnGameOver 50 false false");
        Assert.False(over.withAdShowed);
        Do("Setting.SetPlayCount 15", "GameOver.OnGameOver 50 false false");
        Assert.True(Active("Rate") && !over.withAdShowed);
        // At play count 4 with score 10, an ad is shown. An immediate repeat with score 10 shows
        // none, score 21 shows one again, and play count 7 with score 1 also shows one. That is
        // three interstitials in all.
        Do("Setting.SetPlayCount 4", "GameOver.OnGameOver 10 false false", "wait 0.2");
        Assert.True(!Active("Rate") && over.withAdShowed);
        Do("GameOver.OnGameOver 10 false false", "wait 0.2");
        Assert.False(over.withAdShowed);
        Do("GameOver.OnGameOver 21 false false", "wait 0.2");
        Assert.True(over.withAdShowed);
        Do("Setting.SetPlayCount 7", "GameOver.OnGameOver 1 false false", "wait 0.2");
        Assert.True(over.withAdShowed);
        Assert.Equal(3, Logged("[ads] interstitial shown"));
        Assert.Equal(1, Logged("[analytics] score score=50 continue=0"));
    }

    [Fact]
    public void GameOverButtons_ReachTheirServices() {
        // Each button is pressed once after a game over with score 42. Retry loads Battle, Rate
        // marks the game as rated and opens the store page, Rank opens the leaderboard, Share
        // writes a screenshot and shares text that includes its path, and the promo icon opens the
        // promo page.
        Do("GameOver.OnGameOver 42 false false", "GameOver.OnTouchBtn_Retry", "GameOver.OnTouchBtn_Rate",
            "GameOver.OnTouchBtn_Rank", "GameOver.OnTouchBtn_Share", "GameOver.OnTouchBtn_PromoIcon");
        Assert.Equal(1, Logged("[scene] load Battle"));
        Assert.True(SocialUtil.IsRated());
        Assert.Equal(1, Logged("[url] market://details?id=com.dalvanix.brick"));
        Assert.Equal(1, Logged("[leaderboard] shown"));
        Assert.True(File.Exists(ScreenCapture.FilePath));
        Assert.Equal(1, Logged("[share] I scored 42! Can you beat it? " + ScreenCapture.FilePath));
        Assert.Equal(1, Logged("[url] market://details?id=com.example.promo"));
        // Escape first closes the open shop without leaving the screen. The second Escape loads
        // Home.
        Do("GameOver.OnTouchBtn_Shop", "key Escape");
        Assert.False(Active("Shop"));
        Assert.Equal(0, Logged("[scene] load Home"));
        // The store refuses by default, so the remove-ads button stays visible.
        Do("key Escape", "GameOver.OnTouchBtn_RemoveAds", "wait 0.1");
        Assert.Equal(1, Logged("[scene] load Home"));
        Assert.Equal(1, Logged("[store] buy com.dalvanix.brick.removeads: refused"));
        Assert.True(Active("RemoveAdsBtn"));
    }

    [Fact]
    public void WatchVideo_Gives25StarsCountedUp() {
        // The waiting panel replaces the watch button. After 0.04 s all 25 stars are stored at
        // once, while StarText counts up from 3 and reaches 25 a second later.
        Do("GameOver.OnGameOver 10 false false", "GameOver.OnTouchBtn_WatchVideoAds");
        Assert.True(Active("WaitVideoAds") && !Active("WatchAdsBtn"));
        Assert.Equal(0, Setting.GetStarCount());
        Do("wait 0.04");
        Assert.Equal(25, Setting.GetStarCount());
        Assert.Equal("3", TextOf("StarText"));
        Assert.False(Active("WaitVideoAds"));
        Do("wait 1");
        Assert.Equal("25", TextOf("StarText"));
    }

    [Fact]
    public void RatePrompt_NeverOnlyAbove35Plays_LaterNeverRate() {
        // At 35 plays the prompt has no Never button; at 45 it does. After Never is chosen, 55
        // plays bring no prompt, yet Rate can still mark the game as rated.
        Do("Setting.SetPlayCount 35", "GameOver.OnGameOver 10 false false");
        Assert.True(Active("Rate") && !Active("NeverBtn"));
        Do("Rate.OnTouchBtn_Later", "Setting.SetPlayCount 45", "GameOver.OnGameOver 10 false false");
        Assert.True(Active("Rate") && Active("NeverBtn") && !SocialUtil.IsRated());
        Do("Rate.OnTouchBtn_Never", "Setting.SetPlayCount 55", "GameOver.OnGameOver 10 false false");
        Assert.True(SocialUtil.IsNeverRate() && !Active("Rate"));
        Do("Rate.OnTouchBtn_Rate");
        Assert.True(SocialUtil.IsRated());
    }

    [Fact]
    public void Shop_UnlocksFor250StarsAndSelects_TooFewStarsChangeNothing() {
        Do("GameOver.OnTouchBtn_Shop", "wait 0.02");
        BallShopItemCtrl[] items = Enumerable.Range(0, 3).Select(i => Get<BallShopItemCtrl>("BallList/" + i)).ToArray();
        Assert.True(items[0].bounder.activeSelf && !items[0].lockObj.activeSelf && items[1].lockObj.activeSelf);
        // 249 stars are too few, so the ball stays locked, the selection is unchanged and no stars
        // are taken.
        Do("Setting.SetStarCount 249", "BallList/1.OnTouchBtn_Item");
        Assert.True(items[1].lockObj.activeSelf && items[0].bounder.activeSelf);
        Assert.Equal(249, Setting.GetStarCount());
        // With 300 stars the ball is unlocked and selected, leaving 50 (300 - 250). The highlight
        // moves to that item.
        Do("Setting.SetStarCount 300", "BallList/1.OnTouchBtn_Item");
        Assert.True(!items[1].lockObj.activeSelf && items[1].ballImage.gameObject.activeSelf);
        Assert.True(items[1].bounder.activeSelf && !items[0].bounder.activeSelf);
        Assert.Equal(("ball2", "50"), (Setting.GetSelectedBall(), TextOf("ShopStarText")));
        // Selecting ball1, which is already unlocked, costs nothing: 50 stars remain.
        Do("BallList/0.OnTouchBtn_Item");
        Assert.Equal(("ball1", 50), (Setting.GetSelectedBall(), Setting.GetStarCount()));
    }

    [Fact]
    public void Shop_StarPacksWaitPanelBackEscapeAndBanner() {
        // A pending purchase shows the wait panel and hides the banner. Escape closes only the
        // panel, and the refused purchase adds no stars.
        Do("GameOver.OnTouchBtn_Shop", "Shop.OnTouchBtn_BuyPackage1");
        Assert.True(Active("ShopWaitPanel") && !AdCtrl.Instance.bannerShowing);
        Do("key Escape");
        Assert.True(Active("Shop") && !Active("ShopWaitPanel"));
        Assert.Equal(0, Setting.GetStarCount());
        // Once the store answers paid, the three packs together bring the count to 7000. They
        // count as a coin pack but not as remove-ads.
        UnityPurchasing.AnswerPaid();
        Do("Shop.OnTouchBtn_BuyPackage1", "Shop.OnTouchBtn_BuyPackage2", "Shop.OnTouchBtn_BuyPackage3", "wait 0.02");
        Assert.Equal("7000", TextOf("ShopStarText"));
        Assert.True(Purchaser.Instance.IsBoughtAnyPackageCoin() && !Purchaser.Instance.IsBoughtRemoveAds());
        Do("Shop.OnTouchBtn_Back");
        Assert.False(Active("Shop"));
        Do("GameOver.OnTouchBtn_Shop", "key Escape");
        Assert.False(Active("Shop"));
    }

    [Fact]
    public void Promo_SlidesInWithTheNextSpriteAndGoesToPromo() {
        // Showing the promo hides the banner and starts the container off-screen to the left,
        // below x = -1000. It slides to x = 0 within 0.5 s.
        Do("AdCtrl.ShowBanner", "Promo.SetActive true", "Promo.Show");
        RectTransform container = Get<RectTransform>("PromoContainer");
        Assert.True(container.anchoredPosition.x < -1000f && !AdCtrl.Instance.bannerShowing);
        Do("wait 0.5");
        Assert.Equal(0f, container.anchoredPosition.x);
        string[] sprites = new string[3];
        // Each Show moves on to the next sprite, so three reads give promo1, promo2, promo1.
        for (int i = 0; i < 3; i++) {
            sprites[i] = Get<Image>("PromoContainer").sprite.name;
            Do("Promo.Show");
        }
        Assert.Equal(new[] { "promo1", "promo2", "promo1" }, sprites);
        // Going to the promo marks it clicked and opens its page. The panel is still up at 0.1 s,
        // gone by 0.3 s, and the banner then returns.
        Do("Promo.GoToPromo", "wait 0.1");
        Assert.True(Setting.IsPromoClicked() && Active("Promo"));
        Assert.Equal(1, Logged("[url] market://details?id=com.example.promo"));
        Do("wait 0.2");
        Assert.False(Active("Promo"));
        Assert.True(AdCtrl.Instance.bannerShowing);
    }

    [Fact]
    public void Tutorial_OutlineHandLineBallsFiredAwayAndPlayButton() {
        // The outline is a closed rectangle 720 wide and 700 high, with the first point repeated
        // to close it. The play button stays hidden while the tutorial runs.
        Do("Tutor.SetActive true", "wait 0.02");
        Assert.Equal(new[] { new Vector2(-360f, -300f), new Vector2(360f, -300f), new Vector2(360f, 400f),
            new Vector2(-360f, 400f), new Vector2(-360f, -300f) }, Get<EdgeCollider2D>("Tutor").points);
        Assert.False(Active("PlayBtn"));
        // Re-enabling restarts the sequence, so the later times count from then. The hand is at
        // (0, 250) at 0.9 s and the arrow shows at 2.4 s with the touch line at 90 degrees.
        Do("wait 3", "Tutor.SetActive false", "Tutor.SetActive true", "wait 0.9");
        Assert.Equal(new Vector2(0f, 250f), Get<RectTransform>("Hand").anchoredPosition);
        Do("wait 1.5");
        Assert.True(Active("Arrow"));
        Assert.Equal(90f, Get<RectTransform>("TouchLine").localRotation.eulerAngles.z, 1);
        // "Release to Shoot" shows at 7.8 s. At 9.5 s the hand is gone and ball 3 flies up and to
        // the right at Screen.width × 350 / 362, so a width of 362 gives a speed of 350.
        Do("wait 5.4");
        Assert.Equal("Release to Shoot", TextOf("TutorText"));
        Do("wait 1.7");
        Assert.False(Active("Hand"));
        Vector2 velocity = Get<Rigidbody2D>("TutorBall3").velocity;
        Assert.True(velocity.x > 0f && velocity.y > 0f);
        Assert.Equal(Screen.width * 350f / 362f, velocity.magnitude, 1);
        // At 10.1 s the play button appears, the how-to text hides and ball 1 is kinematic again.
        Do("wait 0.6");
        Assert.True(Active("PlayBtn") && !Active("HowPlayText"));
        Assert.True(Get<Rigidbody2D>("TutorBall1").isKinematic);
    }

    [Theory]
    [InlineData("en-US", "Slide Down to Aim", "HOW TO PLAY")]
    [InlineData("tr-TR", "Nişan almak için aşağı kaydır", "Nasıl oynanır")]
    [InlineData("pt-BR", "Deslize para baixo para mirar", "Como Jogar")]
    public void Tutorial_TextsFollowTheSystemLanguage(string culture, string slide, string howToPlay) {
        // Set after the constructor, so it replaces en-US. The tutorial texts follow
        // CurrentUICulture when the tutorial is enabled.
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        Do("Tutor.SetActive true");
        Assert.Equal((slide, howToPlay), (TextOf("TutorText"), TextOf("HowPlayText")));
    }

    [Fact]
    public void Ads_BannerInterstitialReloadedAndTimed_RewardedVideo() {
        // Building the scene loads the banner and hides it once.
        Assert.Equal((1, 1), (Logged("[ads] banner loaded"), Logged("[ads] banner hidden")));
        AdCtrl ads = AdCtrl.Instance;
        ads.ShowBanner();
        Assert.True(ads.bannerShowing);
        // Showing the interstitial consumes the loaded ad and clears the resume flag. The elapsed
        // time still reads above 1e9 and only falls into 0..5 once time advances, when a new ad is
        // also loaded.
        ads.ShowInterstitial();
        Assert.False(ads.IsInterstitialLoaded() || GameCtrl.Instance.EnableShowInterAdOnNextResume);
        Assert.True(ads.GetTimeFromLastShowInterstitial() > 1e9);
        Do("wait 0.02");
        Assert.True(ads.IsInterstitialLoaded());
        Assert.InRange(ads.GetTimeFromLastShowInterstitial(), 0, 5);
        Assert.True(ads.IsRewardedVideoAvaiable());
        // A rewarded video pays 25 stars and stays available afterwards.
        ads.ShowRewardVideo(true);
        Do("wait 0.02");
        Assert.True(ads.IsRewardedVideoAvaiable());
        Assert.Equal(25, Setting.GetStarCount());
        // Reloading destroys the old banner and interstitial once each. The stars persist, so the
        // new instance's reward brings them to 50.
        Scene.Build(reload: true);
        Assert.Equal((1, 1), (Logged("[ads] banner destroyed"), Logged("[ads] interstitial destroyed")));
        AdCtrl.Instance.ShowRewardVideo(true);
        Do("wait 0.02");
        Assert.Equal(50, Setting.GetStarCount());
    }

    [Fact]
    public void Ads_InterstitialOnResume_NotOnTheResumeThatAnAdCaused() {
        // The first resume shows an interstitial. The resume that follows it brings none, and the
        // next one shows another.
        Do("pause", "resume", "wait 0.02", "resume", "wait 0.02");
        Assert.Equal(1, Logged("[ads] interstitial shown"));
        Do("resume");
        Assert.Equal(2, Logged("[ads] interstitial shown"));
    }

    [Fact]
    public void Purchases_StartAndFinish_RefusedByTheStore_PaidOnlyByTheTest() {
        string events = "";
        // PurchaseStart fires at once inside BuyProductID. PurchaseFinish arrives only after time
        // advances, carrying the success flag.
        EventCtrl.Instance.AddListener("PurchaseStart", (sender, data) => events += "start ");
        EventCtrl.Instance.AddListener("PurchaseFinish", (sender, data) =>
            events += ((Purchaser.PurchaseFinishEventData)data).success + " ");
        Purchaser.Instance.BuyProductID("com.dalvanix.brick.removeads");
        Assert.Equal("start ", events);
        Do("wait 0.02");
        Assert.Equal("start False ", events);
        Assert.False(Purchaser.Instance.IsBoughtRemoveAds());
        UnityPurchasing.AnswerPaid();
        // A paid remove-ads purchase hides its button. After that, neither banner nor interstitial
        // logs a show.
        Do("GameOver.OnTouchBtn_RemoveAds", "wait 0.02");
        Assert.Equal("start False start True ", events);
        Assert.True(Purchaser.Instance.IsBoughtRemoveAds() && !Active("RemoveAdsBtn"));
        AdCtrl.Instance.ShowBanner();
        AdCtrl.Instance.ShowInterstitial();
        Assert.Equal((0, 0), (Logged("[ads] banner shown"), Logged("[ads] interstitial shown")));
    }
}
