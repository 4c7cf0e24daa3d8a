/*
 * For a selected armor profile that has a cost, fills the cost display using the first currency
 * the cost table enumerates. Other profile types leave the display as it was.
 */
using UnityEngine;
using System.Linq;

public class UIPopulateCostDisplayWithShardsWhenProfileSelected : UIProfileSelectedHandler
{
    [SerializeField] private UICostDisplayer _costDisplayer;

    protected override void HandleProfileSelected(BaseProfile profile)
    {
        base.HandleProfileSelected(profile);

        if (profile is ArmorProfile && profile.HasCost )
        {
            var item = profile.Cost.FirstOrDefault();
            var shard = item.Key;
            _costDisplayer.Populate(profile, shard);
        }
    }
}
