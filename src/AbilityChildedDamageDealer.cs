/*
 * Configures a serialized DamageDealer on an ability prefab from the owning player and ability
 * profile: owner id, item label, damage and, for a PeriodicDamageDealer, the tick amount. Each
 * value is copied only when its source exists, so a missing profile key leaves the dealer's
 * existing value in place.
 */
using System.Globalization;
using UnityEngine;

public class AbilityChildedDamageDealer : AbilityPrefabComponent 
{
    [SerializeField]
    private DamageDealer _damageDealer;

    public override void Populate(Player playerComponent, AbilityProfile abilityProfile)
    {
        base.Populate( playerComponent, abilityProfile );

        if( _damageDealer != null )
        {
            if( _playerComponent != null )
            {
                _damageDealer.OwnerId = _playerComponent.OwnerId;
            }

            if( _profile != null && _profile.PropertyValues.ContainsKey( Enums.GameItemAttributeTypes.Damage ) )
            {
                // Parsed with the invariant culture, so "12.5" reads as 12.5 whatever the device
                // locale is.
                _damageDealer.Damage = float.Parse( _profile.PropertyValues[Enums.GameItemAttributeTypes.Damage], CultureInfo.InvariantCulture );
            }

            if( _profile != null )
            {
                _damageDealer.DamagingItemProfileLabel = _profile.GameItemId;

                // The tick amount applies only when the dealer is the periodic subtype; other
                // dealers skip it.
                PeriodicDamageDealer periodicDamageDealer = _damageDealer as PeriodicDamageDealer;

                if( periodicDamageDealer != null && _profile.PropertyValues.ContainsKey( Enums.GameItemAttributeTypes.TickAmount ) )
                {
                    periodicDamageDealer.PeriodicDamageTick = float.Parse( _profile.PropertyValues[Enums.GameItemAttributeTypes.TickAmount], CultureInfo.InvariantCulture );
                }
            }
        }
    }
}
