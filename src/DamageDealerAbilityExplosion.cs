/*
 * Sets up an ability explosion's damage and radius from network instantiation data and its ability
 * profile, and shows a splatter effect when it damages the local player. OnPhotonInstantiate sets
 * OwnerId, DamagingItemProfileLabel, Damage, ConstantDamage and the sphere radius. DealDamage then
 * uses the base class result to decide whether to show the effect.
 */
using System.Globalization;
using UnityEngine;


public class DamageDealerAbilityExplosion : DamageDealer
{
    const string CONSTANT_DAMAGE_LABEL = "constant";

    [SerializeField] PhotonView _photonView;
    [SerializeField] Enums.SplatterEffectType _splatterEffect;
    [SerializeField] float _splatterEffectDuration = 8.0f;

    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        _photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();

        if (_photonView != null)
        {
            //  owner might not be instantiated - assume his ownerId
            Identification identification;
            // If no id is known for the owner, OwnerId keeps whatever value it already had.
            if ((identification = IdManager.Instance.GetPlayerId(_photonView.ownerId)) != null)
            {
                OwnerId = identification.UniqueId;
            }

            // Expects [0] as the ability name and [1] as the damage value; with fewer entries,
            // nothing beyond OwnerId is set.
            if (_photonView.instantiationData != null && _photonView.instantiationData.Length > 1)
            {
                string AbilityName = (string)_photonView.instantiationData[0];

                AbilityProfile ability;
                if (ProfileManager.Instance.Abilities.ContainsKey(AbilityName))
                {
                    ability = ProfileManager.Instance.Abilities[AbilityName];
                    if (ability.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.Damage))
                    {
                        DamagingItemProfileLabel = AbilityName;
                        // The damage comes from the spawner, not from the profile; the profile's
                        // Damage entry only decides whether it is applied. Unboxing requires a
                        // boxed float here.
                        Damage = (float)_photonView.instantiationData[1];

                        if (ability.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.PrefabDealsConstantDamage))
                        {
                            // bool.Parse accepts "true" or "false" in any letter case and throws
                            // on anything else.
                            ConstantDamage = bool.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.PrefabDealsConstantDamage]);
                        }
                    }

                    if (ability.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.ProjectileImpactPrefab))
                    {
                        // The first comma-separated entry is the radius, so "2.5,X" sets a radius
                        // of 2.5. ExplosiveAbilityProjectileComponent reads the second entry as a
                        // prefab name.
                        string[] prefabArray = ability.PropertyValues[Enums.GameItemAttributeTypes.ProjectileImpactPrefab].Split(',');
                        if (prefabArray.Length >= 2)
                        {
                            gameObject.GetComponent<SphereCollider>().radius = float.Parse(prefabArray[0], CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
        }
    }

    override protected bool DealDamage(Collider other)
    {
        bool retVal = base.DealDamage(other);

        // Only the local player's screen gets the effect, and only when the base class reports
        // that damage was dealt.
        if (other.gameObject == GameObjectManager.Instance.LocalPlayer && retVal)
        {
            EffectsManager.Instance.ShowSplatterEffect(_splatterEffect, 1.0f, _splatterEffectDuration);
        }

        return retVal;
    }

}
