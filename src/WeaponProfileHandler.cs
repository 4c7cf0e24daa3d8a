/*
 * Handlers derived from this class receive only weapon profiles: HandleBaseProfile casts the
 * profile and silently ignores every other profile type.
 */
using UnityEngine;

public abstract class WeaponProfileHandler : BaseProfileHandler
{
    public abstract void HandleWeaponProfile(WeaponProfile weaponProfile);

    public override void HandleBaseProfile(BaseProfile profile)
    {
        WeaponProfile weaponProfile = profile as WeaponProfile;
        if (weaponProfile != null)
        {
            HandleWeaponProfile(weaponProfile);
        }
    }
}
