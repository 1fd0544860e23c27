/*
 * Full-screen promo panel: Show slides its container in from the left, hides the banner ad and
 * displays the next sprite of a rotation saved in PlayerPrefs; GoToPromo records the click, opens
 * the promo page and hides the panel 0.2 s later, which shows the banner again.
 */
using UnityEngine;
using System.Collections;
using Firebase.Analytics;

public class MenuPromoCtrl : MonoBehaviour {
    public GameObject container;
    public Sprite[] promoSprites;

    const string KeyPromoSpriteIndex = "MenuPromoCtrl_KeyPromoSpriteIndex";

    public void Hide() {
        gameObject.SetActive(false);
        AdCtrl.Instance.ShowBanner();
    }

    public void Show() {
        container.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1063f, 0f);
        ActionUtil.MoveXUI(this, container, 0f, 0.4f);

        AdCtrl.Instance.HideBanner();

        int index = PlayerPrefs.GetInt(KeyPromoSpriteIndex, 0);
        // Clamp keeps a saved index inside the current sprite list; e.g. with 3 sprites a saved 2
        // shows sprite 2 and saves 0 for next time.
        index = Mathf.Clamp(index, 0, promoSprites.Length - 1);

        container.GetComponent<UnityEngine.UI.Image>().sprite = promoSprites[index];

        //update index and save.
        index++;
        if (index > (promoSprites.Length - 1)) {
            index = 0;
        }
        PlayerPrefs.SetInt(KeyPromoSpriteIndex, index);

        FirebaseAnalytics.LogEvent("promo_show");
    }

    public void GoToPromo() {
        Setting.OnPromoClicked();

        GameCtrl.Instance.OpenPromoPage();

        StartCoroutine(CoroutineDelayHide());

        FirebaseAnalytics.LogEvent("promo_click_inter");
    }

    IEnumerator CoroutineDelayHide() {
        // Realtime wait, so the hide happens even when the time scale is 0.
        yield return new WaitForSecondsRealtime(0.2f);
        Hide();
    }
}
