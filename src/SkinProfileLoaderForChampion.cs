/*
 * Returns the sorted skin profiles that ProfileManager stores for the given champion, looked up by
 * champion in SkinsByChampion.
 */
using UnityEngine;

public class SkinProfileLoaderForChampion : ChampionSpecificProfileLoader 
{
    public override ChampionSpecificProfile[] ProfilesForChampion(Enums.ChampionType champion)
    {
        return PlayfabHelper.GetSortedProfileList(ProfileManager.Instance.SkinsByChampion[champion]).ToArray();
    }
}
