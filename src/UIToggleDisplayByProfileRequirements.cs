/*
 * Toggles a UI element according to whether a profile meets requirements checked in the base
 * class. Three flags set the visible, interactive and raycast-blocking states used when the
 * requirements are met, and the opposite states apply when they are not. If the controller
 * reference is unset, both paths log an error and do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UIBaseComponentController))]
public class UIToggleDisplayByProfileRequirements : ProfileRequirementsBasedActions
{
    #region private variables
    /// <summary>
    /// RequireComponent ensures the component exists but does not assign this field, which still
    /// has to be set.
    /// </summary>
    [SerializeField] UIBaseComponentController _baseController;
    [SerializeField] protected bool _showIfMeetsRequirements = true;
    [SerializeField] protected bool _interactIfMeetsRequirements = true;
    [SerializeField] protected bool _blockRaycastIfMeetsRequirements = true;
    #endregion

    #region public methods
    #endregion

    #region protected methods
    protected override void MeetsRequirementsAction(BaseProfile profile)
    {
        if(BaseControllerIsNotNull())
        {
            if (_showIfMeetsRequirements) _baseController.Show(); else _baseController.Hide();
            if (_interactIfMeetsRequirements) _baseController.EnableUserInteraction(); else _baseController.DisableUserInteraction();
            if (_blockRaycastIfMeetsRequirements) _baseController.EnableRaycastBlocking(); else _baseController.DisableRaycastBlocking();
        }
    }

    protected override void DoesntMeetRequirementsAction(BaseProfile profile)
    {
        if(BaseControllerIsNotNull())
        {
            // Each flag is inverted here: with _showIfMeetsRequirements false, a profile that
            // fails the requirements shows the element.
            if (!_showIfMeetsRequirements) _baseController.Show(); else _baseController.Hide();
            if (!_interactIfMeetsRequirements) _baseController.EnableUserInteraction(); else _baseController.DisableUserInteraction();
            if (!_blockRaycastIfMeetsRequirements) _baseController.EnableRaycastBlocking(); else _baseController.DisableRaycastBlocking();
        }
    }
    #endregion

    #region private methods
    bool BaseControllerIsNotNull()
    {
        if(_baseController != null)
        {
            return true;
        }
        else
        {
            Debug.LogError("Did Not set Base Controller for " + this.name);
            return false;
        }
    }
    #endregion
}
