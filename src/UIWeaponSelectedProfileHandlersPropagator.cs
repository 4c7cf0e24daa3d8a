/*
 * Sends each weapon profile selection to every handler in the inspector list, in array order, so
 * several displays update from one selection event.
 */
using UnityEngine;

public class UIWeaponSelectedProfileHandlersPropagator : UIProfileSelectedHandler
{
    #region private variables
    [SerializeField] WeaponProfileHandler[] _profileHandlers;
    #endregion

    #region public methods
    protected override void HandleWeaponProfileSelected(WeaponProfile weaponProfile)
    {
        for(int i = 0; i < _profileHandlers.Length; i ++)
        {
            _profileHandlers[i].HandleWeaponProfile(weaponProfile);
        }
    }
    #endregion

    #region protected methods
    #endregion

}
