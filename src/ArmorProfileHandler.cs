/// <summary>
/// Passes armor profiles to HandleArmorProfile and ignores any other profile or null, because the
/// failed cast yields null.
/// </summary>
public abstract class ArmorProfileHandler : BaseProfileHandler
{
    public abstract void HandleArmorProfile(ArmorProfile armorProfile);

    public override void HandleBaseProfile(BaseProfile profile)
    {
        ArmorProfile armorProfile = profile as ArmorProfile;
        if (armorProfile != null)
        {
            HandleArmorProfile(armorProfile);
        }
    }
}
