/*
 * Gives a stat bar its range from config data. Each bound is read from ConfigDataManager by its
 * inspector key every time it is accessed, and a key of none gives 0.
 */
using UnityEngine;

public abstract class UIConfigDataBasedStatFilledSpriteDisplayer : UIStatFilledSpriteDisplayer
{
    #region private variables
    [SerializeField] protected Enums.ConfigDataKeys _minValueKey;
    [SerializeField] protected Enums.ConfigDataKeys _maxValueKey;
    #endregion

    #region public methods
    #endregion

    #region protected methods
    protected override float _minValue
    {
        get
        {
            if (_minValueKey != Enums.ConfigDataKeys.none)
            {
                return ConfigDataManager.GetConfigDataValue(_minValueKey);
            }
            return 0f;
        }
    }
    protected override float _maxValue
    {
        get
        {
            if (_maxValueKey != Enums.ConfigDataKeys.none)
            {
                return ConfigDataManager.GetConfigDataValue(_maxValueKey);
            }
            // With no max key the range is 0 to 0, and inverse displays subtract from 0.
            return 0f;
        }
    }
    #endregion

    #region private methods
    #endregion
}
