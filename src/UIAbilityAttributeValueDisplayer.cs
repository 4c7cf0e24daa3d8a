/*
 * Shows one configured attribute of an ability profile as text; the text is cleared first, so it
 * stays empty when the profile has no value for that attribute.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAbilityAttributeValueDisplayer : AbilityProfileHandler
{
    #region public variables
    [SerializeField] Text _attributeValue;
    [SerializeField] Enums.GameItemAttributeTypes _attribute;
    #endregion

    #region public methods
    public override void HandleAbilityProfile(AbilityProfile abilityProfile)
    {
        _attributeValue.text = string.Empty;
        if (abilityProfile.PropertyValues.ContainsKey(_attribute))
        {
            _attributeValue.text = abilityProfile.PropertyValues[_attribute];
        }        
    }
    #endregion
}
