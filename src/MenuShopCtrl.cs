/*
 * Shop screen for buying star packages and unlocking or selecting balls. Start builds one list
 * item per sprite in ballSprites, showing lock, image and selection frame from Setting. While
 * enabled it hides the banner, listens for purchase start and finish to toggle a wait panel and
 * credit stars, and shows the banner again when disabled. Tapping a ball spends BallCost stars to
 * unlock it if needed and then selects it; items are found by sprite name, which serves as the
 * ball id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuShopCtrl : MonoBehaviour {
    public GameObject waitPanel;
    public List<Sprite> ballSprites;
    public GameObject ballListContent;
    public Text starText;
    public GameObject ballItemPrefab;
    public GameObject bonusRemoveAds;

    private const int StarCountPackage1 = 500;
    private const int StarCountPackage2 = 1500;
    private const int StarCountPackage3 = 5000;
    private const int BallCost = 250;

    /// <summary>
    /// Items are created once; later unlocks and selection changes update them in OnTouchBallItem
    /// instead of rebuilding the list.
    /// </summary>
    void Start() {
        for (int i = 0; i < ballSprites.Count; i++) {
            BallShopItemCtrl itemCtrl = Instantiate(ballItemPrefab).GetComponent<BallShopItemCtrl>();
            itemCtrl.transform.SetParent(ballListContent.transform, false);

            bool unlocked = Setting.IsBallUnlocked(ballSprites[i].name);
            itemCtrl.ballImage.gameObject.SetActive(unlocked);
            itemCtrl.lockObj.SetActive(!unlocked);
            itemCtrl.ballImage.sprite = ballSprites[i];
            itemCtrl.OnUpdateBallImage();

            // Only the item whose name matches the saved selection, DefaultBall when none is
            // saved, shows its frame.
            if (Setting.GetSelectedBall().Equals(ballSprites[i].name)) {
                itemCtrl.bounder.SetActive(true);
            } else {
                itemCtrl.bounder.SetActive(false);
            }
        }
    }

    void OnEnable() {
        AdCtrl.Instance.HideBanner();
        // Remove-ads bonus badge is shown only to players who bought neither remove-ads nor any
        // coin package.
        bonusRemoveAds.SetActive(!Purchaser.Instance.IsBoughtRemoveAds() && !Purchaser.Instance.IsBoughtAnyPackageCoin());
        waitPanel.SetActive(false);
        UpdateStarText();

        EventCtrl.Instance.AddListener("PurchaseStart", OnEvent_PurchaseStart);
        EventCtrl.Instance.AddListener("PurchaseFinish", OnEvent_PurchaseFinish);
    }

    void OnDisable() {
        AdCtrl.Instance.ShowBanner();

        EventCtrl.Instance.RemoveListener("PurchaseStart", OnEvent_PurchaseStart);
        EventCtrl.Instance.RemoveListener("PurchaseFinish", OnEvent_PurchaseFinish);
    }

    void Update() {
        // Escape is ignored while the wait panel is up, so the shop stays open during a purchase.
        if (Input.GetKeyUp(KeyCode.Escape) && !waitPanel.activeSelf) {
            CloseShop();
        }
    }

    void OnEvent_PurchaseStart(object sender, object data) {
        waitPanel.SetActive(true);
    }

    void OnEvent_PurchaseFinish(object sender, object data) {
        waitPanel.SetActive(false);
        // The wait panel is cleared on any finish, success or not; an unknown product id credits
        // nothing but still refreshes the text. Totals go through SetStarCount, so they stop at
        // 99999.
        Purchaser.PurchaseFinishEventData eventData = (Purchaser.PurchaseFinishEventData)data;
        if (eventData.success) {
            if (eventData.productId.Equals("com.dalvanix.brick.id_package_coin1_new")) {
                Setting.SetStarCount(Setting.GetStarCount() + StarCountPackage1);
            } else if (eventData.productId.Equals("com.dalvanix.brick.id_package_coin2_new")) {
                Setting.SetStarCount(Setting.GetStarCount() + StarCountPackage2);
            } else if (eventData.productId.Equals("com.dalvanix.brick.id_package_coin3_new")) {
                Setting.SetStarCount(Setting.GetStarCount() + StarCountPackage3);
            }
            UpdateStarText();
        }
    }

    void CloseShop() {
        gameObject.SetActive(false);
    }

    //event
    public void OnTouchBtn_Back() {
        CloseShop();
    }

    public void OnTouchBtn_BuyPackage1() {
        GameCtrl.Instance.EnableShowInterAdOnNextResume = false;

        Purchaser.Instance.BuyProductID("com.dalvanix.brick.id_package_coin1_new");
    }

    public void OnTouchBtn_BuyPackage2() {
        GameCtrl.Instance.EnableShowInterAdOnNextResume = false;

        Purchaser.Instance.BuyProductID("com.dalvanix.brick.id_package_coin2_new");
    }

    public void OnTouchBtn_BuyPackage3() {
        GameCtrl.Instance.EnableShowInterAdOnNextResume = false;

        Purchaser.Instance.BuyProductID("com.dalvanix.brick.id_package_coin3_new");
    }

    void UpdateStarText() {
        starText.text = Setting.GetStarCount().ToString();
    }

    public void OnTouchBallItem(string ballId) {
        bool justUnlocked = false;

        // Taps for an id with no list item are ignored.
        BallShopItemCtrl ballCtrl = GetBallItem(ballId);
        if (ballCtrl == null) {
            return;
        }

        // A locked ball with fewer than 250 stars does nothing. With enough stars, e.g. 300, the
        // ball is unlocked, 50 stars remain and its image is revealed; an unlocked ball skips
        // straight to selection.
        if (!Setting.IsBallUnlocked(ballId) && Setting.GetStarCount() < BallCost) {
            //not enough gold to unlock this item
            return;
        } else if (!Setting.IsBallUnlocked(ballId) && Setting.GetStarCount() >= BallCost) {
            //unlock ball
            Setting.SetBallUnlocked(ballId);
            Setting.SetStarCount(Setting.GetStarCount() - BallCost);
            UpdateStarText();
            ballCtrl.ballImage.gameObject.SetActive(true);
            ballCtrl.lockObj.SetActive(false);

            justUnlocked = true;
        }

        if (justUnlocked || Setting.IsBallUnlocked(ballId) == true) {
            //select ball
            BallShopItemCtrl prevSelectedBall = GetBallItem(Setting.GetSelectedBall());
            // The previous selection's frame is cleared first; the saved id may match no list
            // item, in which case nothing is cleared.
            if (prevSelectedBall != null) {
                prevSelectedBall.bounder.SetActive(false);
            }

            ballCtrl.bounder.SetActive(true);
            Setting.SetSelectedBall(ballId);
        }
    }

    /// <summary>
    /// Linear search over the list's children by sprite name; returns null when none matches.
    /// </summary>
    public BallShopItemCtrl GetBallItem(string ballId) {
        for (int i = 0; i < ballListContent.transform.childCount; i++) {
            BallShopItemCtrl ball = ballListContent.transform.GetChild(i).GetComponent<BallShopItemCtrl>();
            if (ball.ballImage.sprite.name.Equals(ballId)) {
                return ball;
            }
        }
        return null;
    }

    /// <summary>
    /// Falls back to the first sprite when no name matches, so a non-empty list always yields a
    /// sprite.
    /// </summary>
    public Sprite GetBallSprite(string ballId) {
        for (int i = 0; i < ballSprites.Count; i++) {
            if (ballSprites[i].name.Equals(ballId)) {
                return ballSprites[i];
            }
        }
        return ballSprites[0];
    }
}
