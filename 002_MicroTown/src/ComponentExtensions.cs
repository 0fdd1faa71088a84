/*
 * Shows the renderer's game object with the given sprite, or deactivates it and clears its sprite
 * when the sprite is null.
 */
using UnityEngine;

public static class ComponentExtensions {
    public static void ShowSpriteOrHide(this SpriteRenderer spriteRenderer, Sprite sprite) {
        if (sprite != null) {
            spriteRenderer.gameObject.SetActive(true);
            spriteRenderer.sprite = sprite;
        } else {
            spriteRenderer.gameObject.SetActive(false);
            spriteRenderer.sprite = null;
        }
    }
}
