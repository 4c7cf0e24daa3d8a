/*
 * Fills a stat bar from an ability attribute stored as a string, parsed with the invariant culture
 * so "2.5" reads the same under any device locale.
 */
using UnityEngine;

public class UIAbilityStatFilledSpriteDisplayer : UIConfigDataBasedStatFilledSpriteDisplayer
{
    #region private variables
    [SerializeField] protected Enums.GameItemAttributeTypes _stat;
    [SerializeField] protected bool _displayInverse;
    #endregion

    #region public methods
    public override void HandleBaseProfile(BaseProfile profile)
    {
        AbilityProfile abilityProfile = profile as AbilityProfile;
        if(abilityProfile != null)
        {
            if(abilityProfile.PropertyValues.ContainsKey(_stat))
            {
                float statValue = float.Parse(abilityProfile.PropertyValues[_stat], System.Globalization.CultureInfo.InvariantCulture);
                // Inverse mode shows the distance to the maximum: with max 10 and stat 3, the bar
                // fills to 7.
                _currentValue = _displayInverse ? _maxValue - statValue : statValue;
            }
            UpdateBar();
        }
    }
    #endregion
}
