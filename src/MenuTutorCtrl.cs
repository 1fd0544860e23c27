/*
 * Looping how-to-play animation. OnEnable starts CoroutineAnimate, which moves a hand graphic
 * down, right and left while OnHandChangePos redraws a line and aim arrow from the fingertip to a
 * fixed touch dot, swaps localized captions, then releases the balls as physics bodies along the
 * aim. After the first cycle the how-to-play heading fades out and the play button fades in. Start
 * shapes an edge collider to the panel width between the bottom and top lines so launched balls
 * stay inside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuTutorCtrl : MonoBehaviour {
    public RectTransform hand;
    public List<RectTransform> balls;
    public RectTransform arrow;
    public RectTransform touchDot;
    public RectTransform touchLine;
    public Text tutorText;
    public EdgeCollider2D bounder;
    public RectTransform bottomLine;
    public RectTransform topLine;
    public GameObject playBtn;
    public GameObject howPlayTextObj;

    /// <summary>
    /// Offset from the hand graphic's anchor to its fingertip; every aim calculation adds it to the
    /// hand position.
    /// </summary>
    private Vector2 FingerDeltaPos = new Vector2(-19.6f, 69.95f);

    /// <summary>
    /// Each caption property picks Turkish or Portuguese text by device system language and English
    /// for any other language.
    /// </summary>
    static string SlideDownText {
        get {
            if (Application.systemLanguage == SystemLanguage.Turkish) {
                return "Nişan almak için aşağı kaydır";
            }
            else if (Application.systemLanguage == SystemLanguage.Portuguese) {
                return "Deslize para baixo para mirar";
            }
            else {
                return "Slide Down to Aim";
            }
        }
    }

    static string DragToChangeAngleText {
        get {
            if (Application.systemLanguage == SystemLanguage.Turkish) {
                return "Açıyı değiştirmek için sürükle";
            }
            else if (Application.systemLanguage == SystemLanguage.Portuguese) {
                return "Arraste para mudar de ângulo";
            }
            else {
                return "Drag to change Angle";
            }
        }
    }

    static string ReleaseToShootText {
        get {
            if (Application.systemLanguage == SystemLanguage.Turkish) {
                return "Atış yapmak için bırak";
            }
            else if (Application.systemLanguage == SystemLanguage.Portuguese) {
                return "Solte o dedo para Atirar";
            }
            else {
                return "Release to Shoot";
            }
        }
    }

    static string HowToPlayText {
        get {
            if (Application.systemLanguage == SystemLanguage.Turkish) {
                return "Nasıl oynanır";
            }
            else if (Application.systemLanguage == SystemLanguage.Portuguese) {
                return "Como Jogar";
            }
            else {
                return "HOW TO PLAY";
            }
        }
    }

    void Start() {
        Rect rect = this.GetComponent<RectTransform>().rect;
        // Five points, the last repeating the first, form a closed rectangle spanning the panel's
        // width between bottomLine and topLine.
        bounder.points = new Vector2[] {
            new Vector2(-rect.size.x / 2f, bottomLine.anchoredPosition.y),
            new Vector2(rect.size.x / 2f, bottomLine.anchoredPosition.y),
            new Vector2(rect.size.x / 2f, topLine.anchoredPosition.y),
            new Vector2(-rect.size.x / 2f, topLine.anchoredPosition.y),
            new Vector2(-rect.size.x / 2f, bottomLine.anchoredPosition.y)
        };
    }

    void OnEnable() {
        StartCoroutine(CoroutineAnimate());
    }

    void OnHandChangePos(bool withChangeArrowLength = true) {
        // The aim vector runs from the fingertip to the touch dot, so dragging down points the
        // line and arrow up. Line length is the vector's magnitude and its angle comes from Atan2,
        // e.g. a fingertip straight below the dot gives 90 degrees.
        Vector2 dotVec = touchDot.anchoredPosition - (hand.anchoredPosition + FingerDeltaPos);
        touchLine.sizeDelta = new Vector2(dotVec.magnitude, 5f);
        touchLine.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dotVec.y, dotVec.x) * Mathf.Rad2Deg);
        touchLine.anchoredPosition = hand.anchoredPosition + FingerDeltaPos;

        // Arrow stays hidden until the drag is longer than 30 units.
        arrow.gameObject.SetActive(dotVec.magnitude > 30f);

        // During the sideways drag callers pass false, so the arrow keeps the length reached at
        // the end of the downward slide and only rotates.
        if (withChangeArrowLength) {
            arrow.sizeDelta = new Vector2(dotVec.magnitude, 8f);
        }

        arrow.localRotation = touchLine.localRotation;
    }

    IEnumerator CoroutineAnimateText() {
        // Grows the caption from zero to full scale over 0.3 s; Vector3.Lerp clamps, so
        // overshooting the duration on the last frame still ends at scale 1.
        float t = 0f;
        float duration = 0.3f;
        tutorText.transform.localScale = Vector3.zero;
        while (t < duration) {
            t += Time.deltaTime;
            tutorText.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t / duration);
            yield return null;
        }
    }

    IEnumerator CoroutineAnimate() {
        Vector2 handPos1 = new Vector2(0f, 250f);
        Vector2 handPos2 = new Vector2(0f, -35f);
        Vector2 handPos3 = new Vector2(180f, handPos2.y);
        Vector2 handPos4 = new Vector2(-180f, handPos2.y);

        // The dot is placed once at the fingertip's starting point and stays there as the origin
        // of the aim.
        touchDot.anchoredPosition = handPos1 + FingerDeltaPos;

        playBtn.SetActive(false);
        howPlayTextObj.SetActive(true);
        ActionUtil.SetUIOpacity(howPlayTextObj, 1f);

        string slideText = SlideDownText;
        string dragText = DragToChangeAngleText;
        string releaseText = ReleaseToShootText;

        howPlayTextObj.GetComponent<Text>().text = HowToPlayText;

        // Each cycle: reset, slide down for 1.4 s, drag right for 1.2 s, drag left for 1.5 s,
        // release and launch, then wait 1.6 s.
        while (true) {
            //reset their state.
            hand.gameObject.SetActive(true);
            // Shows again the pieces hidden at the end of the previous cycle.
            touchLine.gameObject.SetActive(true);
            arrow.gameObject.SetActive(true);
            tutorText.gameObject.SetActive(true);

            for (int i = 0; i < balls.Count; i++) {
                // Balls are stacked at x 0 resting on the bottom line and made kinematic with zero
                // velocity, so physics leaves them alone until launch.
                balls[i].anchoredPosition = new Vector2(0f, bottomLine.anchoredPosition.y + balls[i].sizeDelta.y / 2f);

                balls[i].GetComponent<Rigidbody2D>().isKinematic = true;
                balls[i].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            }


            //text
            tutorText.text = slideText;
            StartCoroutine(CoroutineAnimateText());

            hand.anchoredPosition = handPos1;
            OnHandChangePos();

            float t = 0f;
            float d = 1.4f;

            // Each phase pauses 1 s after its caption appears before the hand moves.
            yield return new WaitForSeconds(1f);

            while (t < d) {
                t += Time.deltaTime;
                hand.anchoredPosition = Vector2.Lerp(handPos1, handPos2, t / d);
                OnHandChangePos();
                yield return null;
            }

            //text
            tutorText.text = dragText;
            StartCoroutine(CoroutineAnimateText());

            t = 0f;
            d = 1.2f;

            yield return new WaitForSeconds(1f);

            while (t < d) {
                t += Time.deltaTime;
                hand.anchoredPosition = Vector2.Lerp(handPos2, handPos3, t / d);
                OnHandChangePos(false);
                yield return null;
            }

            t = 0f;
            d = 1.5f;

            while (t < d) {
                t += Time.deltaTime;
                hand.anchoredPosition = Vector2.Lerp(handPos3, handPos4, t / d);
                OnHandChangePos(false);
                yield return null;
            }

            //text
            tutorText.text = releaseText;
            StartCoroutine(CoroutineAnimateText());


            yield return new WaitForSeconds(1.6f);

            hand.gameObject.SetActive(false);
            touchLine.gameObject.SetActive(false);
            arrow.gameObject.SetActive(false);

            tutorText.gameObject.SetActive(false);

            // Launch direction is the final aim: the fingertip ends at (-180, -35) plus the
            // offset, below and left of the dot at (0, 250) plus the offset, so the balls fly up
            // and to the right.
            Vector2 direction = (touchDot.anchoredPosition - (hand.anchoredPosition + FingerDeltaPos)).normalized;

            for (int i = 0; i < balls.Count; i++) {
                balls[i].GetComponent<Rigidbody2D>().isKinematic = false;
                // Each ball gets the same impulse, scaled with Screen.width, 0.05 s after the
                // previous one, so they leave in a stream.
                balls[i].GetComponent<Rigidbody2D>().AddForce(direction * Screen.width * 350f / 362f,
                    ForceMode2D.Impulse);
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(1.6f);

            // playBtn stays active after its first reveal, so later cycles skip this block and the
            // heading stays faded.
            if (!playBtn.activeSelf) {  //show play to first time only
                //hide how to play, show play button
                ActionUtil.FadeOutUI(this, howPlayTextObj, 0.1f);
                yield return new WaitForSeconds(0.1f);
                playBtn.SetActive(true);
                ActionUtil.SetUIOpacity(playBtn, 0f);
                ActionUtil.FadeUI(this, playBtn, 0.3f, 1f);
                yield return new WaitForSeconds(0.3f);
            }
        }
    }
}
