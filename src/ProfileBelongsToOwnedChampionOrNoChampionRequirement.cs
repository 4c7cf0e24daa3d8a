/// <summary>
/// Passes profiles that are not champion-specific, have no champion owner, or are champion
/// profiles. Otherwise it passes if the user owns the champion item of any listed owner, where an
/// Everyone owner stands for the champion shown in the main menu.
/// </summary>
public class ProfileBelongsToOwnedChampionOrNoChampionRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        ChampionSpecificProfile csProfile = profile as ChampionSpecificProfile;

        if (csProfile == null || csProfile.ChampionOwner == Enums.ChampionType.None || profile is ChampionProfile)
        {
            return true;
        }

        // Any owner will do; an item for every champion is checked for the one on display.
        foreach (Enums.ChampionType owner in csProfile.ChampionOwners)
        {
            Enums.ChampionType champion = owner == Enums.ChampionType.Everyone ? MainMenuCharacterDisplayerController.Instance.DisplayedChampion.ChampionOwner : owner;
            if (UserInventoryManager.HasGameItem(ProfileManager.Instance.ChampionsByChampion[champion].GameItemId))
            {
                return true;
            }
        }
        return false;
    }
}
