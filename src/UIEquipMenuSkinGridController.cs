/*
 * Equip-menu grid of skins. The equipped skin drives preselection. A selection raises the static
 * SkinSelected event only for an index inside the profile array, while the cell states are
 * refreshed in every case.
 */
using UnityEngine;
using System;

public class UIEquipMenuSkinGridController : UIEquipMenuChampionSpecificProfileGridController 
{
    #region Public Events
    private static event Action<SkinProfile> _skinSelected;
    public static event Action<SkinProfile> SkinSelected
    {
        add { _skinSelected += value; }
        remove { _skinSelected -= value; }
    }
    #endregion

    protected override void CacheCurrentlyEquippedProfile()
    {
        _equippedProfile = LoadoutManager.Instance.GetEquippedSkin();
    }

    protected override void HandleCellSelectedAtIndex(int index)
    {
        if (_skinSelected != null && index >= 0 && index < _profiles.Length)
        {
            _skinSelected(_profiles[index] as SkinProfile);
        }

        UpdateCellsSelectedState(index);
    }
}
