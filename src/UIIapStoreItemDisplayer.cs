/*
 * Builds one purchasable store entry. Create spawns the prefab and passes it an item. Populate
 * fills the labels, the icon and the optional bonus and wires the buy button. A click shows a
 * network indicator and requests the purchase. From Awake until OnDestroy each instance listens to
 * the purchase manager's static success and failure events, so any purchase result dismisses the
 * indicator this instance owns.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System.Linq;

public class UIIapStoreItemDisplayer : UIBaseComponentController
{
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _rewardAmount;
    [SerializeField]
    private Text _price;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Button _buyButton;
    [SerializeField]
    private Text _bonusAmount;
    [SerializeField]
    private GameObject _bonusAmountObject;

    private IapStoreItem _storeItem;


    /// <summary>
    /// Loaded from Resources and shared by all instances; Create passes only the parent's name, not
    /// the Transform, to the spawner.
    /// </summary>
    private static ResourcesPrefab _iapStoreItemPrefab = new ResourcesPrefab("GUI/UI_IapStoreItem");
    public static void Create(IapStoreItem storeItem, Transform parent)
    {
        GameObject storeItemGameObject = UIElementSpawner.CreateElementRenderedOnTop(_iapStoreItemPrefab.Prefab, UICanvasType.Main, parent.name);
        storeItemGameObject.GetComponent<UIIapStoreItemDisplayer>().Populate(storeItem);
    }

    private void Awake()
    {
        InAppPurchaseManager.PurchaseSucceeded += DismissIndicator;
        InAppPurchaseManager.PurchaseFailed += DismissIndicator;
    }

    private void OnDestroy()
    {
        InAppPurchaseManager.PurchaseSucceeded -= DismissIndicator;
        InAppPurchaseManager.PurchaseFailed -= DismissIndicator;
    }

    public void Populate(IapStoreItem storeItem)
    {
        _storeItem = storeItem;

        InAppPurchaseProfile profile = storeItem.Profile;

        _title.text = profile.Name;
        // Shows the value of the bundle's first entry as the reward amount.
        _rewardAmount.text = profile.CurrencyBundle.FirstOrDefault().Value.ToString();
        _price.text = storeItem.FormattedPrice;

        // If the profile yields no sprite, the icon keeps the sprite set on the prefab.
        Sprite iconSprite = profile.LoadSprite();
        if (iconSprite != null)
        {
            _icon.sprite = iconSprite;
        }

        // The bonus object is only switched on here, so a bonus of zero leaves it as the prefab
        // set it.
        if (profile.BonusAmount > 0)
        {
            _bonusAmount.text = profile.BonusAmount.ToString();
            _bonusAmountObject.SetActive(true);
        }

        _buyButton.onClick.AddListener(BuyIapStoreItem);
    }

    private void BuyIapStoreItem()
    {
        // The indicator is keyed by this component, which lets DismissIndicator remove exactly
        // this one.
        NetworkProgressIndicator.ShowIndicator(this, "Communicating with the server...");
        InAppPurchaseManager.MakePurchase(_storeItem.Profile.GameItemId);
    }

    private void DismissIndicator()
    {
        // Passing null explicitly selects the parameterised overload instead of calling this one
        // again.
        DismissIndicator(null);
    }

    /// <summary>
    /// The parameter fits the success event that passes the item; the overload above fits the
    /// failure event.
    /// </summary>
    private void DismissIndicator(object notUsed = null)
    {
        NetworkProgressIndicator.DismissIndicator(this);
    }
}
