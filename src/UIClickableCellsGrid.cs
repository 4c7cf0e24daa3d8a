/*
 * Collects the UICellButton components under this object in Init and forwards each button press as
 * CellButtonPressed, carrying this grid's RectTransform and the pressed cell's sibling index. Init
 * must run before SubscribeToButtons or DisplaySprites, which read the collected array.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UIClickableCellsGrid : MonoBehaviour
{
    private event Action<RectTransform, int> _cellButtonPressed;
    public event Action<RectTransform, int> CellButtonPressed
    {
        add { _cellButtonPressed += value; }
        remove { _cellButtonPressed -= value; }
    }

    protected UICellButton[] _cellButtons;


    public virtual void Init()
    {
        _cellButtons = GetComponentsInChildren<UICellButton>();
        SubscribeToButtons();
    }


    public void SubscribeToButtons()
    {
        foreach (UICellButton cell in _cellButtons)
        {
            // Removing before adding keeps one subscription per button if this runs again.
            cell.CellButtonPressedAtSiblingIndex -= RaiseCellButtonPressed;
            cell.CellButtonPressedAtSiblingIndex += RaiseCellButtonPressed;
        }
    }


    void RaiseCellButtonPressed(int siblingIndex)
    {
        if (_cellButtonPressed != null)
        {
            _cellButtonPressed(transform as RectTransform, siblingIndex);
        }
    }


    public void DisplaySprites(List<ColoredSprite> spritesInOrder)
    {
        // Sprites are matched to buttons by index; the list needs at least as many entries as
        // there are buttons, and extra entries are ignored.
        for (int i = 0; i < _cellButtons.Length; i++)
        {
            _cellButtons[i].DisplaySprite(spritesInOrder[i]);
        }
    }
}
