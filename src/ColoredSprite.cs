/*
 * Holds a sprite with its tint; when no color is passed, the tint is Color.white.
 */
using UnityEngine;

public class ColoredSprite 
{
    public Sprite Sprite;
    public Color Color;

    public ColoredSprite(Sprite sprite, Color? color = null)
    {
        Sprite = sprite;
        Color = (color.HasValue) ? color.Value : Color.white;
    }
}
