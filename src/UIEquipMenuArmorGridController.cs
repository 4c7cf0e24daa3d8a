/*
 * Equip-menu grid for one armor slot. The armor LoadoutManager reports at that slot drives
 * preselection, and each selection is sent through the static ArmorSelected event before the cells
 * refresh. The index reads _profiles directly, so it must be below the profile count.
 */
using UnityEngine;
using System;

public class UIEquipMenuArmorGridController : UIEquipMenuChampionSpecificProfileGridController 
{
    [SerializeField] private Enums.ArmorSlots _armorSlot;

    #region Public Events
    private static event Action<ArmorProfile> _armorSelected;
    public static event Action<ArmorProfile> ArmorSelected
    {
        add { _armorSelected += value; }
        remove { _armorSelected -= value; }
    }
    #endregion

    protected override void CacheCurrentlyEquippedProfile()
    {
        _equippedProfile = LoadoutManager.Instance.GetArmorAtSlot(_armorSlot);
    }

    protected override void HandleCellSelectedAtIndex(int index)
    {
        if (_armorSelected != null)
        {
            _armorSelected(_profiles[index] as ArmorProfile);
        }

        UpdateCellsSelectedState(index);
    }
}
