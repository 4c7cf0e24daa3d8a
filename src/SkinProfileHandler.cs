/// <summary>
/// Forwards skin profiles to HandleSkinProfile; any other profile and null are ignored after the
/// failed cast.
/// </summary>
public abstract class SkinProfileHandler : BaseProfileHandler
{
    public abstract void HandleSkinProfile(SkinProfile profile);

    public override void HandleBaseProfile(BaseProfile profile)
    {
        SkinProfile skinProfile = profile as SkinProfile;

        if (skinProfile != null)
        {
            HandleSkinProfile(skinProfile);
        }
    }
}
