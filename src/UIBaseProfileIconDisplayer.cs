/*
 * Sets the image to the sprite the selected profile loads for itself, for any profile type.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBaseProfileIconDisplayer : BaseProfileHandler
{
    #region private variables
    [SerializeField] Image _icon;
    #endregion

    #region public methods
    public override void HandleBaseProfile(BaseProfile profile)
    {
        _icon.sprite = profile.LoadSprite();
    }
    #endregion

    #region private methods
    #endregion
}
