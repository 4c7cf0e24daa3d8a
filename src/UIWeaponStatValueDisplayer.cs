/*
 * Writes a weapon's displayed value for one attribute into a text field, formatted by the value's
 * default ToString.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIWeaponStatValueDisplayer : WeaponProfileHandler
{
    #region private variables
    [SerializeField] protected Text _statValue;
    [SerializeField] Enums.GameItemAttributeTypes _stat;
    #endregion

    #region public methods
    public override void HandleWeaponProfile(WeaponProfile weaponProfile)
    {
        _statValue.text = weaponProfile.DisplayedStatForAttribute(_stat).ToString();
    }
    #endregion
}
