/*
 * Lists every champion profile held by ProfileManager, sorted, whatever champion is passed in. The
 * dictionary values are copied into an array sized to its Count and then turned into a list for
 * sorting.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ChampionProfileLoader : ChampionSpecificProfileLoader 
{
    public override ChampionSpecificProfile[] ProfilesForChampion(Enums.ChampionType champion)
    {
        ChampionProfile[] championProfiles = new ChampionProfile[ProfileManager.Instance.Champions.Count];
        ProfileManager.Instance.Champions.Values.CopyTo(championProfiles, 0);

        return PlayfabHelper.GetSortedProfileList(championProfiles.ToList()).ToArray();
    }
}
