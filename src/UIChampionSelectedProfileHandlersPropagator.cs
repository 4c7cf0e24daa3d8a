/*
 * Sends each champion profile selection to every handler in the inspector list, in array order, so
 * several displays update from one selection event.
 */
using UnityEngine;

public class UIChampionSelectedProfileHandlersPropagator : UIProfileSelectedHandler
{
    #region private variables
    [SerializeField] ChampionProfileHandler[] _profileHandlers;
    #endregion

    #region public methods
    protected override void HandleChampionProfileSelected(ChampionProfile championProfile)
    {
        for(int i = 0; i < _profileHandlers.Length; i ++)
        {
            _profileHandlers[i].HandleChampionProfile(championProfile);
        }
    }
    #endregion

    #region private methods
    #endregion

}
