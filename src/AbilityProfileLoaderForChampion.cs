/*
 * Supplies the ability profiles for the inspector-chosen slot and a given champion, sorted by
 * PlayfabHelper.GetSortedProfileList and returned as an array for an equip-menu grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityProfileLoaderForChampion : ChampionSpecificProfileLoader 
{
    [SerializeField] private Enums.AbilitySlot _slot;

    public override ChampionSpecificProfile[] ProfilesForChampion(Enums.ChampionType champion)
    {
        List<AbilityProfile> profiles = ProfileManager.Instance.AbilitiesForSlotAndChampion(_slot, champion);

        return PlayfabHelper.GetSortedProfileList(profiles).ToArray();
    }
}
