/*
 * Whenever MeetsRequirementsAction is called for a profile, tints the image with the inspector
 * color; no other color is set here.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISetImageColorProfileRequirementsAction : ProfileRequirementsBasedActions
{
    [SerializeField] private Image _image;
    [SerializeField] private Color _color;

    protected override void MeetsRequirementsAction(BaseProfile profile)
    {
        _image.color = _color;
    }
}
