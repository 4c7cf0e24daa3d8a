using System;

public class CurrencyBagProfile : BaseProfile
{
    private const string CURRENCY_BAG_DEFAULT_PREFAB_NAME = "CurrencyBag";

    public CurrencyBagProfile(GameItem gameItem)
    {
        //File data is formatted by the order values will be listed in the JSON descriptor object
        LoadBaseProfile(gameItem);
        // Type is set after LoadBaseProfile, so it wins over any type the base loader assigns.
        Type = Enums.EntityType.SoftCurrency;
        // Only the generic default icon is replaced. An icon named by the item is left as it is.
        if (IconName == DEFAULT_PROFILE_ICON_NAME)
        {
            IconName = CURRENCY_BAG_DEFAULT_PREFAB_NAME;
        }
    }
}//End of CurrencyBagProfile
