/*
 * Handlers derived from this class run only for ability profiles: HandleBaseProfile casts the
 * profile and forwards it, and ignores every other profile type.
 */
using UnityEngine;

public abstract class AbilityProfileHandler : BaseProfileHandler
{
    public abstract void HandleAbilityProfile(AbilityProfile abilityProfile);

    public override void HandleBaseProfile(BaseProfile profile)
    {
        AbilityProfile weaponProfile = profile as AbilityProfile;
        if (weaponProfile != null)
        {
            HandleAbilityProfile(weaponProfile);
        }
    }
}
