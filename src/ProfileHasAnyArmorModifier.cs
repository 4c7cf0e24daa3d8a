/// <summary>
/// Passes only for armor profiles whose property collection has at least one entry; other profile
/// types fail.
/// </summary>
public class ProfileHasAnyArmorModifier : ProfileRequirement
{
    protected override bool MeetsRequirement(BaseProfile profile)
    {
        ArmorProfile armorProfile = profile as ArmorProfile;
        if(armorProfile != null)
        {
            return armorProfile.GetProperties().Count > 0;
        }

        return false;
    }
}
