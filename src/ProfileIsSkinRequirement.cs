/// <summary>
/// Passes when the profile is a SkinProfile or derives from it.
/// </summary>
public class ProfileIsSkinRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return profile is SkinProfile;
    }
}
