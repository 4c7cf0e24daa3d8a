/*
 * Buys a modify token and spends it to reroll the selected armor's stats. A click opens a purchase
 * confirmation for the token, limited to the currency tied to the selected champion, and listens
 * for the inventory fetch or a purchase failure. After the fetch, it finds the token and armor
 * instance ids and asks cloud code to reroll, with a progress indicator shown until success or
 * failure. Each handler removes its pair of subscriptions, so one click drives one chain. The
 * champion and armor come from the base class's selection callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Enums;

public class UIModifyArmorButton : UIProfileSelectedHandler {
    private const string MODIFY_TOKEN_LABEL = "modifyToken";

    [SerializeField]
    private Button _button;

    private ChampionProfile _championProfile;
    private ArmorProfile _armorProfile;

    protected override void Awake() {
        base.Awake();

        if (_button != null) {
            _button.onClick.AddListener(BuyModifyToken);
        }
    }

    private void BuyModifyToken() {
        if (_championProfile != null) {
            List<CurrencyType> filter = new List<CurrencyType>();
            CurrencyType currency = CurrencyManager.CURRENCY_BY_CHAMPION[_championProfile.ChampionOwner];
            // The filter holds only the champion's currency, so the confirmation offers just that
            // currency.
            filter.Add(currency);
            ConsumableProfile profile = ProfileManager.Instance.GetConsumableProfile(MODIFY_TOKEN_LABEL);

            if (profile != null) {
                UIPurchaseConfirmationPopup.CreatePopup(profile, true, filter);
                // Subscribed after the popup opens; any successful inventory fetch, not only one
                // caused by this purchase, continues the chain.
                UserInventoryManager.FetchInventorySucceeded += HandleFetchInventorySucceeded;
                PurchasingManager.PurchaseGameItemFailed += HandlePurchaseFailed;
            }
        }
    }

    private void HandleFetchInventorySucceeded() {
        UserInventoryManager.FetchInventorySucceeded -= HandleFetchInventorySucceeded;
        PurchasingManager.PurchaseGameItemFailed -= HandlePurchaseFailed;
        
        string modifyToken = UserInventoryManager.GetInventoryItemInstanceId(MODIFY_TOKEN_LABEL);
        // Needs an armor to have been selected; only the champion is checked when the button is
        // clicked.
        string instanceId = UserInventoryManager.GetInventoryItemInstanceId(_armorProfile.GameItemId);
         
        // An empty token id means no token was found in the inventory; then only a warning is
        // logged and no reroll is requested.
        if (!modifyToken.IsNullOrEmpty()) {
            CloudCodeManager.RunCloudScriptSucceeded += HandleRerollStatsSucceeded;
            CloudCodeManager.RunCloudScriptFailed += HandleRerollStatsFailed;
            CloudCodeManager.RerollArmorStats(_armorProfile.GameItemId, instanceId, MODIFY_TOKEN_LABEL, modifyToken);
            NetworkProgressIndicator.ShowIndicator(this, "Communicating with the server...");
        }
        else {
            Debug.LogWarning("Can't find refine token in user's inventory");
        }
    }

    private void HandleRerollStatsSucceeded(CloudCodeFunctionNames CloudCodeFunctionNames, string results) {
        CloudCodeManager.RunCloudScriptSucceeded -= HandleRerollStatsSucceeded;
        CloudCodeManager.RunCloudScriptFailed -= HandleRerollStatsFailed;
        NetworkProgressIndicator.DismissIndicator(this);
    }

    private void HandleRerollStatsFailed(string error) {
        CloudCodeManager.RunCloudScriptSucceeded -= HandleRerollStatsSucceeded;
        CloudCodeManager.RunCloudScriptFailed -= HandleRerollStatsFailed;
        NetworkProgressIndicator.DismissIndicator(this);
        Debug.LogWarning("Can't reroll armor: " + error);
    }

    private void HandlePurchaseFailed(string error) {
        UserInventoryManager.FetchInventorySucceeded -= HandleFetchInventorySucceeded;
        PurchasingManager.PurchaseGameItemFailed -= HandlePurchaseFailed;
        Debug.LogWarning("Couldn't reroll armor: " + error);
    }

    protected override void HandleChampionProfileSelected(ChampionProfile profile) {
        // Null selections are ignored, so the previous choice is kept.
        if (profile != null) {
            _championProfile = profile;
        }
    }

    protected override void HandleArmorProfileSelected(ArmorProfile profile) {
        if (profile != null) {
            _armorProfile = profile;
        }
    }
}
