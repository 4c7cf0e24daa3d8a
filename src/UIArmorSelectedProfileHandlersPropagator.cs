/*
 * Sends each armor profile selection to every handler in the inspector list, in array order, so
 * several displays update from one selection event.
 */
using UnityEngine;

public class UIArmorSelectedProfileHandlersPropagator : UIProfileSelectedHandler
{
    #region private variables
    [SerializeField] ArmorProfileHandler[] _profileHandlers;
    #endregion

    #region public methods
    protected override void HandleArmorProfileSelected(ArmorProfile armorProfile)
    {
        for(int i = 0; i < _profileHandlers.Length; i ++)
        {
            _profileHandlers[i].HandleArmorProfile(armorProfile);
        }
    }
    #endregion

    #region private methods
    #endregion

}
