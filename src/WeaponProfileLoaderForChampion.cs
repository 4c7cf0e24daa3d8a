/*
 * Returns the sorted weapons for a champion in one slot and in one of that champion's weapon
 * classes, picked by position in WeaponClassesByChampion. Any exception, such as an index past
 * that champion's class list, is logged and an empty array is returned, so the grid ends up with
 * no cells.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponProfileLoaderForChampion : ChampionSpecificProfileLoader 
{
    [SerializeField] private int _indexOfWeaponClass;
    [SerializeField] private Enums.WeaponSlots _weaponSlot;

    public override ChampionSpecificProfile[] ProfilesForChampion(Enums.ChampionType champion)
    {
        try
        {
            List<WeaponProfile> profiles =
                ProfileManager.Instance.WeaponsForChampSlotClass(champion, _weaponSlot, ProfileManager.Instance.WeaponClassesByChampion[champion][_indexOfWeaponClass]);

            return PlayfabHelper.GetSortedProfileList(profiles).ToArray();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);

            ChampionSpecificProfile[] weapons = {};
            return weapons;
        }
    }
}
