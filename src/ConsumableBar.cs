/*
 * A slide-out bar of consumables, where each sub-button has a price in soft currency. The bar
 * slides to element position 1 (consumption mode) when the selected consumable can be afforded, or
 * an affordable one if none is selected; otherwise it slides to 0. Pressing an affordable item
 * while in consumption mode spends its price through ChangeCurrency. SetCurrency must run once
 * after the sub-buttons exist to register prices, and UpdateCurrency supplies the current balance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConsumableBar : HudListButtonSlider
{
    const Enums.CurrencyType DEFAULT_CURRENCY_TYPE = Enums.CurrencyType.SoftCurrency;

    private bool _isConsumptionMode;
    private int _currentConsumableId;
    private Dictionary<int, int> _consumableButtons;
    private int _currentCurrency;

    public Action<Enums.CurrencyType, int> ChangeCurrency { get; set; }

    protected override void Awake()
    {
        base.Awake();
        // -1 means no consumable selected yet. Later code tests this with <= -1.
        _currentConsumableId = -1;
        _consumableButtons = new Dictionary<int, int>();
    }

    public override void Initialize(InputStrategyTouchScreen touchInput)
    {
        SubButtonPressedAction = SubButtonPressed;
        base.Initialize(touchInput);
    }

    public override void RaiseButtonPressed()
    {
        if (_isAnimating)
        {
            return;
        }

        if (IsOpen)
        {
            _isOpen = false;
            CloseConsumableBar();
        }
        else
        {
            _isConsumptionMode = false;
            _isOpen = true;
            // The coroutine was started by name, so it is stopped by name before sliding out
            // again.
            StopCoroutine("SlideToPosition");
            StartCoroutine("SlideToPosition", _fullyExtendedBarPosition);
        }
    }


    public override void RaiseButtonReleased(Vector2 position)
    {
        base.RaiseButtonReleased(position);

        if (_isAnimating)
        {
            return;
        }
        CloseConsumableBar();
    }

    /// <summary>
    /// The first press on an affordable item selects it and enters consumption mode; a second press
    /// spends its price and closes. For example, with price 50 and balance 80, the first press
    /// slides to 1 and the second spends 50. An id without a registered price throws
    /// KeyNotFoundException.
    /// </summary>
    private void SubButtonPressed(UIButton button)
    {
        _currentConsumableId = button.ButtonId;

        SetSubButtonIdToFirst(_currentConsumableId);

        if (!_isConsumptionMode)
        {
            if (_consumableButtons[button.ButtonId] <= _currentCurrency)
            {
                SlideToElementPosition(1);
                _isConsumptionMode = true;
            }
            else
            {
                SlideToElementPosition(0);
                _isConsumptionMode = false;
            }
        }
        else
        {
            if (_currentCurrency >= _consumableButtons[button.ButtonId])
            {
                SpendCurrency(DEFAULT_CURRENCY_TYPE, _consumableButtons[button.ButtonId]);
                CloseConsumableBar();
            }
        }
    }

    private void SpendCurrency(Enums.CurrencyType currencyType, int amount)
    {
        if (ChangeCurrency != null)
        {
            ChangeCurrency(currencyType, -amount);
        }
    }

    public void CloseConsumableBar()
    {
        // With nothing selected, the first affordable entry in dictionary enumeration order is
        // shown. If none is affordable, the code falls through to position 0.
        if (_currentConsumableId <= -1)
        {
            _isConsumptionMode = false;
            foreach (var key in _consumableButtons.Keys)
            {
                if (_currentCurrency >= _consumableButtons[key])
                {
                    SetSubButtonIdToFirst(key);
                    SlideToElementPosition(1);
                    _isConsumptionMode = true;
                    return;
                }
            }
        }
        else
        {
            if (_currentCurrency >= _consumableButtons[_currentConsumableId])
            {
                SlideToElementPosition(1);
                _isConsumptionMode = true;
                return;
            }
        }

        SlideToElementPosition(0);
        _isConsumptionMode = false;
    }

    public void SetCurrency(int[] currencyValues)
    {
        if (_subButtons.Count != currencyValues.Length)
        {
            // Needs exactly one price per sub-button, in the same order. A second call throws,
            // because Dictionary.Add rejects an id that is already present.
            throw new IndexOutOfRangeException("parameter Length does not equal _subButtons.Count");
        }

        for (int i = 0; i < _subButtons.Count; i++)
        {
            _consumableButtons.Add(_subButtons[i].ButtonId, currencyValues[i]);
        }
    }

    public void UpdateCurrency(int currentCurrencyValue)
    {
        _currentCurrency = currentCurrencyValue;

        if (_currentConsumableId <= -1)
        {
            // Unlike CloseConsumableBar, which takes the first affordable key, this loop keeps the
            // last affordable key it finds.
            int? selectedConsumableId = null;

            foreach (var key in _consumableButtons.Keys)
            {
                if (_currentCurrency >= _consumableButtons[key])
                {
                    selectedConsumableId = key;
                }
            }

            if (selectedConsumableId != null)
            {
                SetSubButtonIdToFirst((int)selectedConsumableId);
                SlideToElementPosition(1);
            }
        }
        else if (_currentCurrency >= _consumableButtons[_currentConsumableId])
        {
            // A selected consumable stays selected. The bar only slides out here when it becomes
            // affordable and is not slid back when it is not.
            SetSubButtonIdToFirst(_currentConsumableId);
            SlideToElementPosition(1);
        }
    }
}
