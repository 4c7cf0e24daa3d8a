/*
 * Equip-menu grid for one ability slot. The ability equipped in that slot drives preselection, and
 * each selection is raised through the static AbilitySelected event before the cells refresh. An
 * index at or past the profile count skips the event but still updates the cells.
 */
using UnityEngine;
using System;

public class UIEquipMenuAbilityGridController : UIEquipMenuChampionSpecificProfileGridController 
{
    [SerializeField] private Enums.AbilitySlot _slot;

    #region Public Events
    private static event Action<AbilityProfile> _abilitySelected;
    public static event Action<AbilityProfile> AbilitySelected
    {
        add { _abilitySelected += value; }
        remove { _abilitySelected -= value; }
    }
    #endregion

    protected override void CacheCurrentlyEquippedProfile()
    {
        _equippedProfile = LoadoutManager.Instance.GetEquippedAbility(_slot);
    }

    protected override void HandleCellSelectedAtIndex(int index)
    {
        if (_abilitySelected != null && _profiles.Length > index)
        {
            _abilitySelected(_profiles[index] as AbilityProfile);
        }

        UpdateCellsSelectedState(index);
    }
}
