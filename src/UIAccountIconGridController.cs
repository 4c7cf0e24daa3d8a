/*
 * Shows the account icons the player owns in a grid and tracks which one is selected. On each
 * enable it rebuilds the owned list from ProfileManager and the inventory, sorts it, has the
 * populator build one cell per icon, and preselects the equipped icon or else the first. Clicks
 * arrive from the grid's CellSelectedAtIndex as indices into the sorted list. Each selection is
 * announced through the static IconSelected event, and every cell is then set to Selected or
 * NotSelected. _profiles and _cells share indices, so the populate step must run before any
 * selection.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class UIAccountIconGridController : UIBaseComponentController 
{
    [SerializeField] private UIBaseProfileGridPopulator _gridPopulator;

    private List<AccountIconProfile> _profiles;
    /// <summary>
    /// Same length and order as _profiles; an entry is null if its populated cell is not a
    /// UIMultiStateSelectableCell.
    /// </summary>
    private UIMultiStateSelectableCell[] _cells;

    /// <summary>
    /// Refreshed from LoadoutManager on every index lookup and every state update.
    /// </summary>
    private AccountIconProfile _equippedProfile;

    #region Public Events
    /// <summary>
    /// Static, so every subscriber hears selections from any instance of this controller.
    /// </summary>
    private static event Action<AccountIconProfile> _iconSelected;
    public static event Action<AccountIconProfile> IconSelected
    {
        add { _iconSelected += value; }
        remove { _iconSelected -= value; }
    }
    #endregion

    private void Awake()
    {
        // Subscribed in Awake rather than OnEnable, so disabling and re-enabling the grid does not
        // add a second handler.
        _gridPopulator.Grid.CellSelectedAtIndex += HandleCellSelectedAtIndex;
    }

    private void OnEnable()
    {
        // Rebuilt from scratch on each enable, so icons gained while the grid was disabled appear.
        _profiles = new List<AccountIconProfile>();

        // Add all unlocked account icons to list
        foreach (var accountIcon in ProfileManager.Instance.AccountIcons.Values)
        {
            if (UserInventoryManager.HasGameItem(accountIcon.GameItemId))
            {
                _profiles.Add(accountIcon);
            }
        }

        // Cells come back in the sorted order, so cell i matches _profiles[i]; the handlers index
        // _profiles directly.
        _profiles = PlayfabHelper.GetSortedProfileList(_profiles);
        UICellButton[] cells = _gridPopulator.PopulateGridWithProfiles(_profiles.ToArray());

        CacheMultiStateCells(cells);

        // mark as selected if already selected
        var indexOfEquippedItem = IndexOfCurrentlyEquippedProfile();

        if (indexOfEquippedItem >= 0)
        {
            // Going through the click handler both raises IconSelected and sets the cell states,
            // so listeners also learn the initial selection.
            HandleCellSelectedAtIndex(indexOfEquippedItem);
        }
        else if (_profiles.Count > 0)
        {
            // if it's not already equipped, default to the first one
            HandleCellSelectedAtIndex(0);
        }
    }

    #region Handle Selection
    /// <summary>
    /// Called from clicks and from OnEnable; the index reads _profiles without a check, so it must
    /// be in range.
    /// </summary>
    private void HandleCellSelectedAtIndex(int index)
    {
        if (_iconSelected != null)
        {
            _iconSelected(_profiles[index]);
        }

        UpdateCellsSelectedState(index);
    }

    private void CacheMultiStateCells(UICellButton[] cellButtons)
    {
        _cells = new UIMultiStateSelectableCell[cellButtons.Length];
        for (int i = 0; i < cellButtons.Length; i++)
        {
            _cells[i] = cellButtons[i] as UIMultiStateSelectableCell;
        }
    }

    private void UpdateCellsSelectedState(int selectedIndex)
    {
        CacheCurrentlyEquippedProfile();

        // Loops over _profiles.Count while indexing _cells, so both must have the same length. For
        // example, with 3 icons and selectedIndex 1, cells 0 and 2 go NotSelected and cell 1 goes
        // Selected.
        for (var i = 0; i < _profiles.Count; i++)
        {
            if (i == selectedIndex)
            {
                _cells[i].ChangeState((int)UIMultiStateSelectableCell.MenuState.Selected);
            }
            else
            {
                _cells[i].ChangeState((int)UIMultiStateSelectableCell.MenuState.NotSelected);
            }
        }
    }

    private void CacheCurrentlyEquippedProfile()
    {
        _equippedProfile = LoadoutManager.Instance.EquippedAccountIcon;
    }

    private int IndexOfCurrentlyEquippedProfile()
    {
        CacheCurrentlyEquippedProfile();

        // With nothing equipped, -1 makes OnEnable fall back to the first icon.
        if (_equippedProfile != null)
        {
            List<AccountIconProfile> profiles = new List<AccountIconProfile>(_profiles);

            // Matches by GameItemId rather than by reference; the result is -1 when the equipped
            // icon is not in the owned list.
            return profiles.FindIndex(x => x.GameItemId == _equippedProfile.GameItemId);
        }
        else
        {
            return -1;
        }
    }
    #endregion
}
