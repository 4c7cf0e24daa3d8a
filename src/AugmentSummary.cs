/*
 * Fills a fixed row of summary entries with the combined stats of a page's character and weapon
 * augments and hides the entries left over. It also runs the close callback given to Populate when
 * the component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class AugmentSummary : MonoBehaviour 
{
    //---Serialized Private Variables---//
    [SerializeField]
    private AugmentPageSummaryEntry[] _summaryEntries;

    //---Private Variables---//
    private System.Action _closeMethod;

    //---PUBLIC METHODS---//
    public void Populate(AugmentPage page, System.Action onCloseMethod)
    {
        // Stored before the null check, so the callback still runs on destroy even when the page
        // is missing.
        _closeMethod = onCloseMethod;
        if (page == null)
        {
            foreach (AugmentPageSummaryEntry entry in _summaryEntries)
            {
                entry.SetEnabled(false);
            }
            Logger.Error("Augment page was null");
            return;
        }

        List<AugmentProfile> combinedAugments = new List<AugmentProfile>();
        if (page.CharacterAugments != null)
        {
            combinedAugments.AddRange(page.CharacterAugments);
        }

        if (page.WeaponAugments != null)
        {
            combinedAugments.AddRange(page.WeaponAugments);
        }

        List<AugmentStat> combinedStats = AugmentStatCombinationUtil.CreateCombinedStatList(combinedAugments);

        int count = 0;
        foreach(AugmentStat stat in combinedStats)
        {
            // A null stat or entry does not advance count, so the next stat tries the same slot.
            // For example, five entries and three stats leave count at 3.
            if (stat != null && count < _summaryEntries.Length && _summaryEntries[count] != null)
            {
                _summaryEntries[count].Populate(stat);
                count++;
            }
        }

        // Hides every entry after the last filled one, such as entries 3 and 4 in the example
        // above.
        for (; count < _summaryEntries.Length; count++)
        {
            _summaryEntries[count].SetEnabled(false);
        }

    }

    //---PRIVATE METHODS---//
    private void OnDestroy()
    {
        if (_closeMethod != null)
        {
            _closeMethod();
        }
    }
}
