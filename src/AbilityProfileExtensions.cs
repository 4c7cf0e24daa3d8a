/*
 * Fills placeholders of the form [AttributeName] in an ability's description, for example
 * [EquipWeapon], with server values. A value comes from the ability's own property values first,
 * and otherwise from the first matching attribute of the game item named by its EquipWeapon
 * property. The description is rewritten in place on the ability and then returned, so
 * placeholders filled by one call are gone on later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AbilityProfileExtensions
{
    public static string DescriptionWithServerValues(this AbilityProfile ability)
    {
        Enums.GameItemAttributeTypes[] attributeTypes =
            (Enums.GameItemAttributeTypes[]) Enum.GetValues(typeof (Enums.GameItemAttributeTypes));

        foreach (Enums.GameItemAttributeTypes attributeType in attributeTypes)
        {
            string variable = "[" + attributeType + "]";
            if (!string.IsNullOrEmpty(ability.Description) && ability.Description.Contains(variable))
            {
                if (ability.PropertyValues.ContainsKey(attributeType))
                {
                    ability.Description = ability.Description.Replace(variable, ability.PropertyValues[attributeType]);
                }
                else if (ability.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.EquipWeapon))
                {
                    // The EquipWeapon value is used as the item id. If that item has no attribute
                    // of this type, the placeholder stays and nothing is logged. The error below
                    // is logged only when neither source exists.
                    GameItem item = GameItemManager.Instance.GetGameItem(ability.PropertyValues[Enums.GameItemAttributeTypes.EquipWeapon]);
                    IEnumerable<GameItemAttribute> attributes = item.Attributes.Where(toCheck => toCheck.GameItemAttributeType == attributeType);
                    if (attributes != null && attributes.Any())
                    {
                        ability.Description = ability.Description.Replace(variable, attributes.FirstOrDefault().Value);
                    }
                }
                else
                {
                    Debug.LogError("Could not find attribute type " + attributeType + " in " + ability.Name);
                }
            }
        }

        return ability.Description;
    }
}
