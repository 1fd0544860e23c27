/*
 * Rating prompt whose buttons rate, dismiss or permanently decline; the Never button appears only
 * once the play count exceeds 35.
 */
using UnityEngine;

public class MenuRateCtrl : MonoBehaviour {
    public GameObject neverBtn;

    void OnEnable() {
        neverBtn.SetActive(Setting.GetPlayCount() - 5 > 30);
    }

    public void OnTouchBtn_Rate() {
        gameObject.SetActive(false);
        SocialUtil.Rate();
    }

    public void OnTouchBtn_Later() {
        gameObject.SetActive(false);
    }

    public void OnTouchBtn_Never() {
        SocialUtil.NeverRate();
        gameObject.SetActive(false);
    }
}
