/*
 * Makes a consumable profile that holds the game item's own currency bundle dictionary, then loads
 * the shared base fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConsumableProfile : BaseProfile
{
    //Grant Currencies - Unlockables
    public Dictionary<Enums.CurrencyType, UInt32> CurrencyBundle;

    public ConsumableProfile(GameItem gameItem)
    {
        Type = Enums.EntityType.Consumable;
        CurrencyBundle = gameItem.CurrencyBundle;
        LoadBaseProfile(gameItem);
    }
}//End of Class ConsumableProfile
