/// <summary>
/// Passes when the profile is a WeaponProfile or derives from it.
/// </summary>
public class ProfileIsWeaponRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return profile is WeaponProfile;
    }
}
