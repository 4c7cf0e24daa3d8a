/*
 * Shows a profile's description. Ability profiles use DescriptionWithServerValues, and every other
 * profile type uses the plain Description text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProfileDescriptionDisplayer : BaseProfileHandler
{
    #region private variables
    [SerializeField] Text _description;
    #endregion

    #region public methods
    public override void HandleBaseProfile(BaseProfile profile)
    {
        AbilityProfile abilityProfile = profile as AbilityProfile;

        if (abilityProfile == null)
        {
            _description.text = profile.Description;
        }
        else
        {
            _description.text = abilityProfile.DescriptionWithServerValues();
        }
    }
    #endregion
}
