/// <summary>
/// Runs HandleChampionProfile only when the incoming profile is a ChampionProfile; any other
/// profile and null are ignored.
/// </summary>
public abstract class ChampionProfileHandler : BaseProfileHandler
{
    public abstract void HandleChampionProfile(ChampionProfile championProfile);

    public override void HandleBaseProfile(BaseProfile profile)
    {
        ChampionProfile healthProfile = profile as ChampionProfile;
        if(healthProfile != null)
        {
            HandleChampionProfile(healthProfile);
        }
        
    }
}
