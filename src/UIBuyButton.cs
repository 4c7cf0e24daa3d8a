/*
 * Button that opens a purchase confirmation popup for the most recently selected profile, but only
 * when the user does not already own that item.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuyButton : UIProfileSelectedHandler
{
    [SerializeField]
    private Button _button;

    private BaseProfile _selectedProfile;

    #region Init

    #region Unity Lifecycle

    protected override void Awake()
    {
        base.Awake();

        _button.onClick.AddListener(TryCreateBuyPopup);
    }

    #endregion

    protected override void HandleProfileSelected(BaseProfile profile)
    {
        base.HandleProfileSelected(profile);

        // Owned items are stored as null, which makes TryCreateBuyPopup do nothing on click.
        // Nothing is selected until the first selection event arrives.
        _selectedProfile = UserInventoryManager.HasGameItem(profile.GameItemId) ? null : profile;
    }

    #endregion

    #region Support Functions

    private void TryCreateBuyPopup()
    {
        if (_selectedProfile != null)
        {
            UIPurchaseConfirmationPopup.CreatePopup(_selectedProfile, false, null);
        }
    }

    #endregion
}
