/*
 * Sums an armor stat modifier over a player's equipped armor. The given piece's own value is added
 * to the values of the equipped pieces in every other slot of LoadoutManager's armor, and a piece
 * with no entry for the stat counts as 0.
 */
using System.Collections.Generic;

public static class ArmorProfileExtensions
{
    public static float TotalArmorModifiersForStat(this ArmorProfile armorProfile, Enums.GameItemAttributeTypes statKey)
    {
        return armorProfile.ModifierValueForStat(statKey) + armorProfile.TotalModifierValueFromOtherEquippedArmor(statKey);
    }

    public static float ModifierValueForStat(this ArmorProfile armorProfile, Enums.GameItemAttributeTypes statKey)
    {
        Dictionary<Enums.GameItemAttributeTypes, ArmorModifier> armorProperties = armorProfile.GetProperties();

        if (armorProperties.ContainsKey(statKey))
        {
            return armorProperties[statKey].FloatValue;
        }

        // else
        return 0;
    }

    private static float TotalModifierValueFromOtherEquippedArmor(this ArmorProfile armorProfile, Enums.GameItemAttributeTypes statKey)
    {
        float total = 0;
        ArmorLoadout loadoutArmor = LoadoutManager.Instance.GetArmor();

        foreach (ArmorProfile armor in loadoutArmor.AllArmor)
        {
            // Skipping the given piece's slot lets it take the place of whatever is equipped
            // there; e.g. a given helmet worth 5, an equipped chest worth 3 and equipped boots
            // worth 2 give 10, without the equipped helmet's value.
            if (armor.Slot != armorProfile.Slot)
            {
                Dictionary<Enums.GameItemAttributeTypes, ArmorModifier> otherArmorProperties = armor.GetProperties();
                if (otherArmorProperties.ContainsKey(statKey))
                {
                    total += otherArmorProperties[statKey].FloatValue;
                }
            }
        }

        return total;
    }

}
