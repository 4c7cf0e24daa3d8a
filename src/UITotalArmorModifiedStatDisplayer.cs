/*
 * Armor stat text showing the armor's total modifier for the configured stat.
 */
using UnityEngine;




public class UITotalArmorModifiedStatDisplayer : UIArmorModifiedStatDisplayer
{
    protected override float ModifierValue(ArmorProfile armorProfile)
    {
        return armorProfile.TotalArmorModifiersForStat(_statKey);
    }
}
