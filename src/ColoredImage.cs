/*
 * Inspector-set pairing of a UI Image with a Color; code can only read both values, and they
 * change only through serialized data.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ColoredImage 
{
    [SerializeField] private Image _image;
    [SerializeField] private Color _color;

    public Image Image
    {
        get { return _image; }
    }

    public Color Color
    {
        get { return _color; }
    }
}
