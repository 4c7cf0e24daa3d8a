/*
 * Inspector-set pairing of a UI Image with a Sprite, exposed through read-only properties; nothing
 * here assigns the sprite to the image.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ImageSpritePair
{
    [SerializeField] private Image _image;
    [SerializeField] private Sprite _sprite;

    public Image Image
    {
        get { return _image; }
    }

    public Sprite Sprite
    {
        get { return _sprite; }
    }
}
