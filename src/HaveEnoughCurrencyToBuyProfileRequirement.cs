/// <summary>
/// Passes when the player holds enough of at least one currency listed in the profile's cost; other
/// listed currencies are not checked, and an empty cost fails.
/// </summary>
public class HaveEnoughCurrencyToBuyProfileRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        foreach (System.Collections.Generic.KeyValuePair<Enums.CurrencyType, uint> cost in profile.Cost)
        {
            if (cost.Value <= CurrencyManager.AmountOfCurrency(cost.Key))
            {
                return true;
            }
        }

        return false;
    }
}
