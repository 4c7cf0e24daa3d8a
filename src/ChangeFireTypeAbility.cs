/*
 * Switches the current weapon to another fire type and activation delay for a single shot. Use
 * stores the old fire type, applies FireType and Delay, and subscribes ProjectileFired. On the
 * next fired projectile, ProjectileFired restores the old type and the profile's base delay, then
 * unsubscribes itself.
 */
using UnityEngine;


public class ChangeFireTypeAbility : AbilityBase
{
    Enums.WeaponFireType _fireType;

    float _damageMultiplier;
    Enums.WeaponFireType _previousFireType;

    public Enums.WeaponFireType FireType { get { return _fireType; } }
    public float Delay { get; set; }

    public void ParseFireType(string fireType)
    {
        // Enum.Parse is case-sensitive here and throws for a name that is not a WeaponFireType
        // member.
        _fireType = (Enums.WeaponFireType)System.Enum.Parse(typeof(Enums.WeaponFireType), fireType);
    }

    private void ProjectileFired(GameObject projectileObject)
    {
        //  Restore the default values
        _equipmentController.CurrentWeapon.ChangeFireType(_previousFireType);
        _equipmentController.CurrentWeapon.ActivationDelay = _equipmentController.CurrentWeapon.BaseProfile.ActivationDelay;

        _equipmentController.CurrentWeapon.OnProjectileFired -= ProjectileFired;
    }

    public override void Use()
    {
        _previousFireType = _equipmentController.CurrentWeapon.FireType;

        _equipmentController.CurrentWeapon.ChangeFireType(FireType);

        _equipmentController.CurrentWeapon.ActivationDelay = Delay;
        _equipmentController.CurrentWeapon.OnProjectileFired += ProjectileFired;
    }
}
