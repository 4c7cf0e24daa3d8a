/*
 * Passes for armor profiles whose properties contain, as a key, the attribute type chosen in the
 * Inspector; any other profile fails.
 */
using UnityEngine;

public class ProfileHasSpecificArmorModifier : ProfileRequirement
{
    [SerializeField]
    private Enums.GameItemAttributeTypes _modifier;

    protected override bool MeetsRequirement(BaseProfile profile)
    {
        ArmorProfile armorProfile = profile as ArmorProfile;
        if (armorProfile != null)
        {
            return armorProfile.GetProperties().ContainsKey(_modifier);
        }

        return false;
    }
}
