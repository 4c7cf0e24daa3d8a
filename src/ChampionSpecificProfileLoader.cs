/*
 * Base component that turns a champion type into the profiles an equip-menu grid shows.
 */
using UnityEngine;

public abstract class ChampionSpecificProfileLoader : MonoBehaviour 
{
    public abstract ChampionSpecificProfile[] ProfilesForChampion(Enums.ChampionType champion);
}
