/*
 * Builds the armor choices for one slot. It joins the champion's own armor with every entry of a
 * fresh ArmorLoadout's AllArmor, keeps the inspector-chosen slot, sorts the result and moves the
 * entry whose ArmorGroupName is "None" to the front.
 */
using UnityEngine;
using System.Linq;

public class ArmorProfileLoaderForChampion : ChampionSpecificProfileLoader 
{
    [SerializeField] private Enums.ArmorSlots _armorType;

    public override ChampionSpecificProfile[] ProfilesForChampion(Enums.ChampionType champion)
    {
        var championSpecificArmor = ProfileManager.Instance.ArmorByChampion[champion];
        var allArmor = new ArmorLoadout().AllArmor;

        var armor = championSpecificArmor.Concat(allArmor).ToList();

        var armorOfType = armor.FindAll(x => x.Slot == _armorType);

        armorOfType = PlayfabHelper.GetSortedProfileList(armorOfType);

        // Find yields null when no entry is named "None", and that null is what MoveItemToFront
        // then receives.
        var noneArmor = armorOfType.Find(x => x.ArmorGroupName == "None");
        armorOfType.MoveItemToFront(noneArmor);
        
        return armorOfType.ToArray();
    }
}
