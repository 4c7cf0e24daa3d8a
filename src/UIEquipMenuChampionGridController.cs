/*
 * Equip-menu grid of champions. The player's current champion profile drives preselection, and
 * each selection is raised through the static ChampionSelected event before the cell states
 * refresh. The index reads _profiles directly, so it must be in range.
 */
using UnityEngine;
using System;

public class UIEquipMenuChampionGridController : UIEquipMenuChampionSpecificProfileGridController 
{
    #region Public Events
    private static event Action<ChampionProfile> _championSelected;
    public static event Action<ChampionProfile> ChampionSelected
    {
        add { _championSelected += value; }
        remove { _championSelected -= value; }
    }
    #endregion

    protected override void CacheCurrentlyEquippedProfile()
    {
        _equippedProfile = LoadoutManager.Instance.GetCurrentPlayerProfile();
    }

    protected override void HandleCellSelectedAtIndex(int index)
    {
        if (_championSelected != null)
        {
            _championSelected(_profiles[index] as ChampionProfile);
        }

        UpdateCellsSelectedState(index);
    }
}
