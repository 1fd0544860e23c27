/*
 * Displays an integer as a row of pooled digit sprites centered on this object. SetValue grows or
 * shrinks the digit list to the number's length by taking objects from and returning them to
 * PoolCtrl, then assigns each sprite from the NumberSpriteSource, scales digits smaller for longer
 * numbers and spaces them evenly. ClearValue returns every digit to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumberCtrl : MonoBehaviour {
    public NumberSpriteSource source;
    List<GameObject> digits;

    void RemoveDigit(GameObject digitObj) {
        digitObj.transform.SetParent(null);
        PoolCtrl.Instance.ReleaseObject(digitObj);
        digits.Remove(digitObj);
    }

    public void SetValue(int value) {
        if (digits == null) {
            digits = new List<GameObject>();
        }

        string valueStr = value.ToString();

        while (digits.Count != valueStr.Length) {
            if (digits.Count > valueStr.Length) {
                RemoveDigit(digits[digits.Count - 1]);
            }
            else {
                GameObject digitObj = PoolCtrl.Instance.GetObject(EntityType.Digit);
                digits.Add(digitObj);
                digitObj.transform.SetParent(this.transform, false);
            }
        }

        // Digit width and scale shrink with length: 0.21 for up to two digits, down to 0.14 for
        // six or more.
        float w;
        int l = value.ToString().Length;
        if (l <= 2) {
            w = 0.21f;
        }
        else if (l == 3) {
            w = 0.19f;
        }
        else if (l == 4) {
            w = 0.18f;
        }
        else if (l == 5) {
            w = 0.16f;
        }
        else {
            w = 0.14f;
        }

        for (int i = 0; i < digits.Count; i++) {
            int digit = int.Parse(valueStr[i].ToString());
            digits[i].GetComponent<SpriteRenderer>().sprite = source.Get(digit);
            digits[i].transform.localScale = new Vector3(w, w, 1f);
            // Positions are centered on this object; e.g. 3 digits at width 0.19 sit at x = -0.19,
            // 0 and 0.19.
            digits[i].transform.localPosition = new Vector3((-(digits.Count) * w) / 2f + w / 2f + i * w, 0, 0);
        }
    }

    public void ClearValue() {
        while (digits != null && digits.Count > 0) {
            RemoveDigit(digits[digits.Count - 1]);
        }
    }
}
