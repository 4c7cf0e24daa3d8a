/// <summary>
/// Passes when the user's inventory holds the profile's game item id.
/// </summary>
public class ProfileIsOwnedRequirement : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        return UserInventoryManager.HasGameItem(profile.GameItemId);
    }
}
