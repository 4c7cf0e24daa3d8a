/*
 * Cost display that also acts as a buy button. Populate stores the item and currency, and a click
 * starts a server purchase and shows a blocking network indicator. The indicator is dismissed when
 * either an inventory fetch succeeds or the purchase fails.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIBuyPopupButton : UICostDisplayer
{
    [SerializeField]
    private Button _button;

    private BaseProfile _itemProfile;
    private Enums.CurrencyType _currencyType;

    #region Init

    /// <summary>
    /// Stores the item and currency before calling the base, so Buy can use them. Buy must not run
    /// before Populate, since _itemProfile would still be null.
    /// </summary>
    public override void Populate(BaseProfile itemProfile, Enums.CurrencyType currencyType)
    {
        _itemProfile = itemProfile;
        _currencyType = currencyType;

        base.Populate(itemProfile, currencyType);
    }

    #region Unity Lifecycle

    private void Awake()
    {
        _button.onClick.AddListener(Buy);

        // Method-group conversion picks the DismissNetworkIndicator overload whose signature
        // matches each event's delegate type. OnDestroy removes the same pairs so the static
        // events do not keep this destroyed button referenced.
        UserInventoryManager.FetchInventorySucceeded += DismissNetworkIndicator;
        PurchasingManager.PurchaseGameItemFailed += DismissNetworkIndicator;
    }

    private void OnDestroy()
    {
        UserInventoryManager.FetchInventorySucceeded -= DismissNetworkIndicator;
        PurchasingManager.PurchaseGameItemFailed -= DismissNetworkIndicator;
    }

    #endregion

    #endregion

    #region Support Functions

    private void Buy()
    {
        // Show a network indicator to avoid repeated button clicks and other nefarious business
        NetworkProgressIndicator.ShowIndicator(this, "Communicating with the server...", true, 15f);

        // The indicator is registered with this component as owner, and DismissNetworkIndicator
        // passes the same owner to take it down.
        PurchasingManager.PurchaseGameItem(_itemProfile.GameItemId, _currencyType);
    }

    private void DismissNetworkIndicator()
    {
        DismissNetworkIndicator(string.Empty);
    }

    /// <summary>
    /// Serves the failure event that passes an error string; the overload above serves the
    /// success event.
    /// </summary>
    private void DismissNetworkIndicator(string error = "")
    {
        NetworkProgressIndicator.DismissIndicator(this);
    }

    #endregion
}
