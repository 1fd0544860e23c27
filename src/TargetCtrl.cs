/*
 * Marks a scene object as a brick, ball item or star target, with a settable position.
 */
using UnityEngine;

public class TargetCtrl : MonoBehaviour {
    public TargetType type;

    public Vector3 pos { get; set; }

    public enum TargetType {
        Brick, ItemBall, Star
    }
}
