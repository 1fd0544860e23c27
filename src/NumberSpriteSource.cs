/*
 * Asset listing digit sprites, indexed so Get(n) returns the sprite for digit n.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Source", menuName = "Source/NumberSpriteSource", order = 1)]
public class NumberSpriteSource : ScriptableObject {
    public Sprite[] sprites;

    public Sprite Get(int value) {
        return sprites[value];
    }
}
