/*
 * Runs the same fade as its base class, but its own update handler writes the alpha to an
 * exSpriteBorder.
 */
using UnityEngine;

public class SimpleExSpriteBorderAlpha : SimpleExSpriteAlpha {

    void OnUpdateExSpriteAlpha(float param) {
        exSpriteBorder sprite = this.gameObject.GetComponent<exSpriteBorder>();
        if (sprite == null) return;

        Color c = sprite.color;
        c.a = param;
        sprite.color = c;
    }
}
