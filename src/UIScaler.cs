using UnityEngine;

/// <summary>
/// Pulses the scale around 1 while enabled.
/// </summary>
public class UIScaler : MonoBehaviour {
    const float Amplitude = 0.1f;
    const float Speed = 6f;

    float time;

    void Update() {
        time += Time.deltaTime;
        transform.localScale = Vector3.one * (1f + Amplitude * Mathf.Sin(time * Speed));
    }
}
