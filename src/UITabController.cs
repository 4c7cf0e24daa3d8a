/*
 * Tab strip that pairs toggles in a ToggleGroup with content objects. Whenever a toggle turns on,
 * the group's active toggle decides which content is shown, the rest are hidden, and
 * TabGroupToggledOn reports the shown index. DisplayTabAtIndex selects a tab from code instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITabController : UIBaseComponentController
{
	[SerializeField]
	private ToggleGroup			_tabGroup;

	[SerializeField]
	private List<TabTogglePair> _tabTogglePairs;

	private event Action<int> _tabGroupToggledOn;

	public event Action<int> TabGroupToggledOn
	{
		add { _tabGroupToggledOn += value; }
		remove { _tabGroupToggledOn -= value; }
	}

	void Awake()
	{
		// Give buttons listeners to properly control the tabs
		AddButtonListeners();
	}

	private void Start()
	{
		// Start syncs the content with whichever toggle is already active in the group.
		DisplayProperTab(true);
	}

	private void AddButtonListeners()
	{
		for (int i = 0; i < _tabTogglePairs.Count; i++)
		{
			// The active toggle is looked up when called.
			_tabTogglePairs[i].Toggle.onValueChanged.AddListener(DisplayProperTab);
		}
	}

	public void DisplayProperTab(bool toggleIsOn)
	{
		// A toggle turning off also calls this with false; those calls are ignored, so only the
		// toggle turning on triggers an update.
		if (toggleIsOn)
		{
			// Get the active toggle.
			Toggle activeToggle = _tabGroup.ActiveToggle();
			for (int i = 0; i < _tabTogglePairs.Count; i++)
			{
				if (_tabTogglePairs[i].Toggle == activeToggle)
				{
					_tabTogglePairs[i].TabContent.TrySetActive(true);
					RaiseTabGroupToggledOn(i);
				}
				else
				{
					_tabTogglePairs[i].TabContent.TrySetActive(false);
				}
			}
		}
	}

    public void DisplayTabAtIndex(int index)
    {
        // The index is not range-checked; an out-of-range value throws after every tab has already
        // been cleared.
        foreach (var tab in _tabTogglePairs)
        {
            tab.Toggle.isOn = false;
            tab.TabContent.TrySetActive(false);
        }

        _tabTogglePairs[index].Toggle.isOn = true;
        _tabTogglePairs[index].TabContent.TrySetActive(true);

        RaiseTabGroupToggledOn(index);
    }

	private void RaiseTabGroupToggledOn(int index)
	{
		if (_tabGroupToggledOn != null)
		{
			_tabGroupToggledOn(index);
		}
    }
}
