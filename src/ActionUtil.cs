using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Delayed actions and small UI animations, run as coroutines on the MonoBehaviour passed in, so
/// they stop when that object is hidden.
/// </summary>
public static class ActionUtil {
    public static void RunAction(MonoBehaviour mono, float delay, UnityAction action) {
        mono.StartCoroutine(CoroutineRunAction(delay, action));
    }

    public static void MoveXUI(MonoBehaviour mono, GameObject obj, float x, float duration) {
        RectTransform rect = obj.GetComponent<RectTransform>();
        float fromX = rect.anchoredPosition.x;
        mono.StartCoroutine(CoroutineAnimate(duration, 1, t =>
            rect.anchoredPosition = new Vector2(Mathf.Lerp(fromX, x, t), rect.anchoredPosition.y)));
    }

    /// <summary>
    /// Scales from the current scale to scale, the given number of times.
    /// </summary>
    public static void ScaleUI(MonoBehaviour mono, GameObject obj, Vector3 scale, float duration, int times) {
        Vector3 fromScale = obj.transform.localScale;
        mono.StartCoroutine(CoroutineAnimate(duration, times, t =>
            obj.transform.localScale = Vector3.Lerp(fromScale, scale, t)));
    }

    public static void SetUIOpacity(GameObject obj, float alpha) {
        Graphic graphic = obj.GetComponent<Graphic>();
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    public static void FadeUI(MonoBehaviour mono, GameObject obj, float duration, float alpha) {
        float fromAlpha = obj.GetComponent<Graphic>().color.a;
        mono.StartCoroutine(CoroutineAnimate(duration, 1, t =>
            SetUIOpacity(obj, Mathf.Lerp(fromAlpha, alpha, t))));
    }

    /// <summary>
    /// Fades to transparent, then hides the object.
    /// </summary>
    public static void FadeOutUI(MonoBehaviour mono, GameObject obj, float duration) {
        FadeUI(mono, obj, duration, 0f);
        RunAction(mono, duration, () => obj.SetActive(false));
    }

    static IEnumerator CoroutineRunAction(float delay, UnityAction action) {
        yield return new WaitForSeconds(delay);
        action();
    }

    /// <summary>
    /// Calls step with the progress from 0 to 1, once a frame, for duration seconds.
    /// </summary>
    static IEnumerator CoroutineAnimate(float duration, int times, Action<float> step) {
        for (int i = 0; i < times; i++) {
            float t = 0f;
            while (t < duration) {
                t += Time.deltaTime;
                step(t / duration);
                yield return null;
            }
        }
    }
}
