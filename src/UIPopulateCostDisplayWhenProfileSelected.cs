/*
 * On each profile selection, fills the cost display with the profile's price in the
 * inspector-chosen currency. A null profile, a missing cost table or no price in that currency
 * leaves the display untouched.
 */
using UnityEngine;

public class UIPopulateCostDisplayWhenProfileSelected : UIProfileSelectedHandler 
{
    [SerializeField] private Enums.CurrencyType _currency;
    [SerializeField] private UICostDisplayer _costDisplayer;

    protected override void HandleProfileSelected(BaseProfile profile)
    {
        base.HandleProfileSelected(profile);

        if (profile != null && profile.Cost != null && profile.Cost.ContainsKey(_currency))
        {
            _costDisplayer.Populate(profile, _currency);
        }

    }
}
