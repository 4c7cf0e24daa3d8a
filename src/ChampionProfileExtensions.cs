/*
 * Maps an item attribute to the champion base stat that is shown for it, so a stat and its
 * modifier variant give the same value.
 */
using System;
using UnityEngine;

public static class ChampionProfileExtensions
{
    public static float DisplayStatForGameItemAttribute(this ChampionProfile champProfile, Enums.GameItemAttributeTypes stat)
    {
        switch (stat)
        {
            case Enums.GameItemAttributeTypes.MaxHealth:
            case Enums.GameItemAttributeTypes.ModifyMaxHealth:
                return champProfile.MaxHealth;
            case Enums.GameItemAttributeTypes.ModifyMovementSpeed:
            case Enums.GameItemAttributeTypes.ModifyCharacterMovementSpeed:
                // Speed is scaled by 100 for display, e.g. a ForwardSpeed of 0.8 shows as 80.
                return champProfile.ForwardSpeed * 100;
            case Enums.GameItemAttributeTypes.ModifyHealthRegen:
                return champProfile.HealthRegen;
            case Enums.GameItemAttributeTypes.ModifyProtection:
                return champProfile.Protection;
            default:
                // Any attribute other than the six listed throws, so callers must pass only
                // handled kinds.
                throw new ArgumentException(stat + " not handled by DisplayStatForGameItemAttribute.");
        }
    }
}
