/// <summary>
/// Passes when the profile is a ChampionProfile or derives from it.
/// </summary>
public class ProfileIsChampionRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return profile is ChampionProfile;
    }
}
