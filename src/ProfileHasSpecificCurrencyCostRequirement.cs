/*
 * Passes when the profile's cost lists the currency chosen in the Inspector with a nonzero amount;
 * HasCost is not consulted.
 */
using UnityEngine;

public class ProfileHasSpecificCurrencyCostRequirement : ProfileRequirement
{
    [SerializeField]
    private Enums.CurrencyType _currency;

    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return profile.Cost != null && profile.Cost.ContainsKey(_currency) && profile.Cost[_currency] != 0;
    }
}
