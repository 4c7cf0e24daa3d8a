/*
 * Armor stat text showing the armor's own modifier for the configured stat.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISingleArmorModifiedStatDisplayer : UIArmorModifiedStatDisplayer
{
    protected override float ModifierValue(ArmorProfile armorProfile)
    {
        return armorProfile.ModifierValueForStat(_statKey);
    }
}
