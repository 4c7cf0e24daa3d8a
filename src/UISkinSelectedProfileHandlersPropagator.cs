/*
 * Sends each skin profile selection to every handler in the inspector list, in array order, so
 * several displays update from one selection event.
 */
using UnityEngine;

public class UISkinSelectedProfileHandlersPropagator : UIProfileSelectedHandler
{
    #region private variables
    [SerializeField] SkinProfileHandler[] _profileHandlers;
    #endregion

    #region public methods
    protected override void HandleSkinProfileSelected(SkinProfile skinProfile)
    {
        for(int i = 0; i < _profileHandlers.Length; i ++)
        {
            _profileHandlers[i].HandleSkinProfile(skinProfile);
        }
    }
    #endregion

    #region private methods
    #endregion

}
