/// <summary>
/// Passes when the profile is an ArmorProfile or derives from it.
/// </summary>
public class ProfileIsArmorRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return profile is ArmorProfile;
    }
}
