/*
 * Sends each ability profile selection to every handler in the inspector list, in array order, so
 * several displays update from one selection event.
 */
using UnityEngine;

public class UIAbilitySelectedProfileHandlersPropagator : UIProfileSelectedHandler
{
    #region private variables
    [SerializeField] AbilityProfileHandler[] _profileHandlers;
    #endregion

    #region public methods
    protected override void HandleAbilityProfileSelected(AbilityProfile abilityProfile)
    {
        for(int i = 0; i < _profileHandlers.Length; i ++)
        {
            _profileHandlers[i].HandleAbilityProfile(abilityProfile);
        }
    }
    #endregion

    #region private methods
    #endregion

}
