// Stands in for the match-three kit's SetSpriteColor: tints its sprite or image by chip colour.
using UnityEngine;
using UnityEngine.UI;

/// <summary>Tints the SpriteRenderer and Image on its object with the colour listed for an ItemColor.</summary>
public class SetSpriteColor : MonoBehaviour {

    /// <summary>Tint per ItemColor, indexed by its number.</summary>
    public Color[] colors = new Color[0];

    public void SetColor(ItemColor color) {
        int index = (int) color;
        if (index < 0 || index >= colors.Length)
            return;
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite)
            sprite.color = colors[index];
        Image image = GetComponent<Image>();
        if (image)
            image.color = colors[index];
    }
}
