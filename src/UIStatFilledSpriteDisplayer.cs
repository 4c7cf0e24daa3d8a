/*
 * Base for stat bars. Subclasses set the current value and supply min and max, and UpdateBar
 * passes all three to the cutoff bar; overrides can extend it.
 */
using UnityEngine;

public abstract class UIStatFilledSpriteDisplayer : BaseProfileHandler
{
    #region private variables
    [SerializeField] protected UICutoffBar _statBar;
    protected float _currentValue;
    #endregion

    #region public methods
    #endregion

    #region protected methods
    abstract protected float _minValue { get; }
    abstract protected float _maxValue { get; }

    virtual protected void UpdateBar()
    {
        _statBar.SetToValue(_currentValue, _minValue, _maxValue);
    }
    #endregion

    #region private methods
    #endregion
}
