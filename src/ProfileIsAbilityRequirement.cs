/// <summary>
/// Passes when the profile is an AbilityProfile or derives from it.
/// </summary>
public class ProfileIsAbilityRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return profile is AbilityProfile;
    }
}
