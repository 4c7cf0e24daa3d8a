/*
 * Turns a game item into an in-app purchase profile with a consumable flag, a bonus amount, a
 * currency bundle and bundled item ids. The base fields load first, and then any IsConsumable or
 * BonusAmount attribute overrides the false and 0 defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InAppPurchaseProfile : BaseProfile
{
    private Dictionary<Enums.CurrencyType, uint> _currencyBundle;
    private List<string> _bundledItemIds;

    public InAppPurchaseProfile(GameItem gameItem)
    {
        //File data is formatted by the order values will be listed in the JSON descriptor object (Usually)
        LoadBaseProfile(gameItem);
        Type = Enums.EntityType.Iap;

        IsConsumable = false;
        BonusAmount = 0;

        foreach (GameItemAttribute attribute in gameItem.Attributes)
        {
            switch (attribute.GameItemAttributeType)
            {
                case Enums.GameItemAttributeTypes.IsConsumable:
                    // bool.Parse accepts "true" or "false" in any letter case; any other text
                    // throws FormatException.
                    IsConsumable = bool.Parse(attribute.Value);
                    break;
                case Enums.GameItemAttributeTypes.BonusAmount:
                    BonusAmount = int.Parse(attribute.Value);
                    break;
            }
        }

        // The item's collections are stored as references, but the public getters hand out fresh
        // copies on each call, so edits to those copies do not reach this profile; a null
        // collection makes its getter throw.
        _currencyBundle = gameItem.CurrencyBundle;
        _bundledItemIds = gameItem.BundledItemIds;
    }

    public bool IsConsumable { get; private set; }

    public int BonusAmount { get; private set; }

    public IDictionary<Enums.CurrencyType, uint> CurrencyBundle { get { return new Dictionary<Enums.CurrencyType, uint>(_currencyBundle); } }

    public IEnumerable<string> BundledItemIds { get { return new List<string>(_bundledItemIds); } }
}
