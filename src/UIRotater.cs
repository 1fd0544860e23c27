using UnityEngine;

/// <summary>
/// Turns the object around z while enabled.
/// </summary>
public class UIRotater : MonoBehaviour {
    const float DegreesPerSecond = 90f;

    float angle;

    void Update() {
        angle += DegreesPerSecond * Time.deltaTime;
        transform.localRotation = Quaternion.Euler(0f, 0f, angle);
    }
}
