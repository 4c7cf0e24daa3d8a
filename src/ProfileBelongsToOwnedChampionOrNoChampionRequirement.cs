public class ProfileBelongsToOwnedChampionOrNoChampionRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        ChampionSpecificProfile csProfile = profile as ChampionSpecificProfile;

        if (csProfile == null || csProfile.ChampionOwner == Enums.ChampionType.None || profile is ChampionProfile)
        {
            return true;
        }

        return UserInventoryManager.HasGameItem(ProfileManager.Instance.ChampionsByChampion[MainMenuCharacterDisplayerController.Instance.DisplayedChampion.ChampionOwner].GameItemId);
    }
}
