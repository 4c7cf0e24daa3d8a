/*
 * Equip-menu grid for one weapon slot. The weapon LoadoutManager reports as equipped in that slot
 * drives preselection. A selection raises the static WeaponSelected event when the index is below
 * the profile count, then refreshes the cell states.
 */
using UnityEngine;
using System;

public class UIEquipMenuWeaponGridController : UIEquipMenuChampionSpecificProfileGridController 
{
    [SerializeField] private Enums.WeaponSlots _weaponSlot;

    #region Public Events
    private static event Action<WeaponProfile> _weaponSelected;
    public static event Action<WeaponProfile> WeaponSelected
    {
        add { _weaponSelected += value; }
        remove { _weaponSelected -= value; }
    }
    #endregion

    protected override void CacheCurrentlyEquippedProfile()
    {
        _equippedProfile = LoadoutManager.Instance.GetEquippedWeapon(_weaponSlot);
    }

    protected override void HandleCellSelectedAtIndex(int index)
    {
        if (_weaponSelected != null && _profiles.Length > index)
        {
            _weaponSelected(_profiles[index] as WeaponProfile);
        }

        UpdateCellsSelectedState(index);
    }
}
