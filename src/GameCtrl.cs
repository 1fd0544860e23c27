using UnityEngine;

/// <summary>
/// Scene-wide state that the screens share: the shop, the promo page and the interstitial on
/// resume.
/// </summary>
public class GameCtrl : MonoBehaviour {
    public static GameCtrl Instance { get; private set; }

    public MenuShopCtrl menuShopCtrl;
    public string promoUrl;

    /// <summary>
    /// An ad, a video or a purchase pauses the game and sets this false, so the resume that follows
    /// it shows no interstitial. Every other resume shows one.
    /// </summary>
    public bool EnableShowInterAdOnNextResume = true;

    /// <summary>
    /// The device cannot be asked which apps it has, so a clicked promo counts as installed.
    /// </summary>
    public bool promoInstalled {
        get { return Setting.IsPromoClicked(); }
    }

    void Awake() {
        Instance = this;
    }

    void Start() {
        AdCtrl.Instance.LoadAdmobRewarded();
    }

    void OnApplicationPause(bool paused) {
        if (paused) {
            return;
        }
        bool show = EnableShowInterAdOnNextResume;
        EnableShowInterAdOnNextResume = true;
        if (show) {
            AdCtrl.Instance.ShowInterstitial();
        }
    }

    public void OpenPromoPage() {
        Application.OpenURL(promoUrl);
    }
}
