/// <summary>
/// Passes for a profile whose cost includes hard or soft currency, whatever other currencies it
/// lists.
/// </summary>
public class ProfileHasCurrencyCostRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return profile.Cost != null && profile.HasCost && (profile.Cost.ContainsKey(Enums.CurrencyType.HardCurrency) || profile.Cost.ContainsKey(Enums.CurrencyType.SoftCurrency));
    }
}
