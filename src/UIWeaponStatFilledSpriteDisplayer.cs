/*
 * Fills a bar with one weapon stat; other profile types leave the bar untouched.
 */
using UnityEngine;

public class UIWeaponStatFilledSpriteDisplayer : UIConfigDataBasedStatFilledSpriteDisplayer
{
    #region public variables
    [SerializeField] protected Enums.GameItemAttributeTypes _stat;
    [SerializeField] protected bool _displayInverse;
    #endregion

    #region public methods
    public override void HandleBaseProfile(BaseProfile profile)
    {
        WeaponProfile weaponProfile = profile as WeaponProfile;
        if(weaponProfile != null)
        {
            // Inverse mode shows max minus stat: with max 100 and stat 30, the bar fills to 70.
            _currentValue = _displayInverse ? _maxValue - weaponProfile.DisplayedStatForAttribute(_stat) : weaponProfile.DisplayedStatForAttribute(_stat);
            UpdateBar();
        }
    }
    #endregion
}
