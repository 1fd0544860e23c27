using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One ball in the shop list. The ball's id is the name of its sprite.
/// </summary>
public class BallShopItemCtrl : MonoBehaviour {
    public Image ballImage;
    public GameObject lockObj;
    public GameObject bounder;

    /// <summary>
    /// Fits the sprite inside the image, keeping its proportions.
    /// </summary>
    public void OnUpdateBallImage() {
        ballImage.preserveAspect = true;
    }

    public void OnTouchBtn_Item() {
        GameCtrl.Instance.menuShopCtrl.OnTouchBallItem(ballImage.sprite.name);
    }
}
