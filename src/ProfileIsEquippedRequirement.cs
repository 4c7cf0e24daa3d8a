/// <summary>
/// Passes when the loadout manager reports the profile as currently equipped.
/// </summary>
public class ProfileIsEquippedRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return LoadoutManager.Instance.ProfileIsEquipped(profile);
    }
}
