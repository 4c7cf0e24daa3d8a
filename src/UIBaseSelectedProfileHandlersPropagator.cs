/*
 * Sends every selected profile, whatever its type, to each listed base handler in array order, so
 * generic displays share one selection.
 */
using UnityEngine;

public class UIBaseSelectedProfileHandlersPropagator : UIProfileSelectedHandler 
{
    #region private variables
    [SerializeField] BaseProfileHandler[] _profileHandlers;
    #endregion

    #region public methods

    protected override void HandleProfileSelected(BaseProfile profile)
    {
        for(int i = 0; i < _profileHandlers.Length; i ++)
        {
            _profileHandlers[i].HandleBaseProfile(profile);
        }
    }
    #endregion
}
