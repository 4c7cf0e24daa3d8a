/// <summary>
/// Passes when the profile has a non-null cost and reports HasCost.
/// </summary>
public class ProfileHasCostRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return profile.Cost != null && profile.HasCost;
    }
}
