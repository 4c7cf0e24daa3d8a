/*
 * Shared flow for the equip-menu grids. On each enable it asks the profile loader for the
 * displayed champion's profiles, has the populator build matching cells, and preselects the
 * equipped profile, or index 0, through the subclass's HandleCellSelectedAtIndex. Subclasses
 * decide what counts as equipped and which event a selection raises. Both paths call back into
 * UpdateCellsSelectedState, which refreshes every cell and highlights the chosen one. After each
 * inventory fetch, the equipped item is highlighted again.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class UIEquipMenuChampionSpecificProfileGridController : UIBaseComponentController 
{
    [SerializeField] protected ChampionSpecificProfileLoader _profileLoader;
    [SerializeField] protected UIBaseProfileGridPopulator _gridPopulator;

    protected ChampionSpecificProfile[] _profiles;
    /// <summary>
    /// Parallel to _profiles; an entry is null if its cell is not a UIProfileDependentCell.
    /// </summary>
    protected UIProfileDependentCell[] _cells;

    protected ChampionSpecificProfile _equippedProfile;

    #region Abstract
    protected abstract void HandleCellSelectedAtIndex(int index);
    protected abstract void CacheCurrentlyEquippedProfile();
    #endregion

    #region UnityCycle
    private void Awake()
    {
        _gridPopulator.Grid.CellSelectedAtIndex += HandleCellSelectedAtIndex;
        // Registered in Awake and removed only in OnDestroy, so a disabled grid still
        // re-highlights after inventory fetches.
        UserInventoryManager.FetchInventorySucceeded += HighlightPurchasedItem;
    }

    protected virtual void OnDestroy()
    {
        UserInventoryManager.FetchInventorySucceeded -= HighlightPurchasedItem;
    }

    private void HighlightPurchasedItem()
    {
        var indexOfEquippedItem = IndexOfCurrentlyEquippedProfile();

        // Unlike OnEnable, this raises no selection event; it only restyles the cells.
        if (indexOfEquippedItem >= 0)
        {
            UpdateCellsSelectedState(indexOfEquippedItem);
        }
    }

    private void OnEnable()
    {
        // Uses the owner of the champion profile on display, so the list follows whichever
        // champion the menu shows.
        _profiles = _profileLoader.ProfilesForChampion(MainMenuCharacterDisplayerController.Instance.DisplayedChampion.ChampionOwner);

        UICellButton[] cells = _gridPopulator.PopulateGridWithProfiles(_profiles);

        CacheMultiStateCells(cells);

        // mark as selected if already selected
        var indexOfEquippedItem = IndexOfCurrentlyEquippedProfile();

        if (indexOfEquippedItem >= 0)
        {
            HandleCellSelectedAtIndex(indexOfEquippedItem);
        }
        else
        {
            // if it's not already equipped, default to the first one
            HandleCellSelectedAtIndex(0);
        }
    }
    #endregion
    
    private void CacheMultiStateCells(UICellButton[] cellButtons)
    {
        _cells = new UIProfileDependentCell[cellButtons.Length];
        for (int i = 0; i < cellButtons.Length; i++)
        {
            _cells[i] = cellButtons[i] as UIProfileDependentCell;
        }
    }

    protected void UpdateCellsSelectedState(int selectedIndex)
    {
        CacheCurrentlyEquippedProfile();

        for (var i = 0; i < _profiles.Length; i++)
        {
            // Each cell is handed its own profile again before the chosen one is highlighted.
            _cells[i].HandleBaseProfile(_profiles[i]);
        }

        // An index past the last cell, such as 0 on an empty grid, highlights nothing.
        if (_cells.Length > selectedIndex)
        {
            _cells[selectedIndex].HighlightCell();
        }
    }

    protected int IndexOfCurrentlyEquippedProfile()
    {
        CacheCurrentlyEquippedProfile();

        if (_equippedProfile != null)
        {
            List<ChampionSpecificProfile> profiles = new List<ChampionSpecificProfile>(_profiles);

            // Matches by GameItemId. The result is -1 when nothing is equipped or when the
            // equipped item is not in this grid's list, and OnEnable then falls back to index 0.
            return profiles.FindIndex(x => x.GameItemId == _equippedProfile.GameItemId);
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Needs _equippedProfile to be cached and non-null before the call.
    /// </summary>
    protected bool ProfileIsCurrentlyEquipped(int index)
    {
        return _profiles[index].GameItemId == _equippedProfile.GameItemId;
    }
}
