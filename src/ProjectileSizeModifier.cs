/*
 * Changes the current weapon's projectile size and expansion rate for the next shot only. Use
 * writes SizeMultiplier and ExpandRate into the weapon's Profile and subscribes to its
 * projectile-fired event. The first shot then copies both values back from BaseProfile and
 * unsubscribes.
 */
using UnityEngine;

public class ProjectileSizeModifier : AbilityBase
{
    private float _sizeMultiplier;

    public float SizeMultiplier
    {
        get { return this._sizeMultiplier; }
        set { this._sizeMultiplier = value; }
    }

    private float _expandRate;

    public float ExpandRate
    {
        get { return this._expandRate; }
        set { this._expandRate = value; }
    }

    /// <summary>
    /// Parses rate of expansion ability value strings to FLoat.
    /// </summary>
    /// <param name="abilityValue">Ability value.</param>
    public void ParseRateOfExpansion(string abilityValue)
    {
        float roe;
        // Uses invariant culture with thousands separators allowed, so "1,250.5" parses as 1250.5.
        // On failure ExpandRate keeps its previous value.
        bool success = float.TryParse(abilityValue, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out roe);
        if (success)
        {
            this.ExpandRate = roe;
        }
    }
 
    private void ProjectileFired(GameObject projectileObject)
    {
        WeaponController activeWeapon = this._equipmentController.CurrentWeapon;

        // The restore happens when the projectile-fired event is raised, so only the shot that
        // raised it uses the changed values.
        activeWeapon.Profile.ProjectileMaxSizeMultiplier = activeWeapon.BaseProfile.ProjectileMaxSizeMultiplier;
        activeWeapon.Profile.ProjectileExpandRate = activeWeapon.BaseProfile.ProjectileExpandRate;

        // Unhooking keeps later shots from resetting the profile again.
        this._equipmentController.CurrentWeapon.OnProjectileFired -= this.ProjectileFired;
    }

    public override void Use()
    {
        WeaponController activeWeapon = this._equipmentController.CurrentWeapon;

        activeWeapon.OnProjectileFired += this.ProjectileFired;
             
        activeWeapon.Profile.ProjectileMaxSizeMultiplier = this.SizeMultiplier;
        activeWeapon.Profile.ProjectileExpandRate = this.ExpandRate;
    }
}
