/*
 * Handles an ability projectile hitting something other than its owner. The owning client spawns
 * the impact object named in the profile, every client plays the hit sound, and the projectile is
 * destroyed when DestroyOnContact is set.
 */
using UnityEngine;


public class ExplosiveAbilityProjectileComponent : AbilityProjectileComponent
{

    protected override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        base.OnPhotonInstantiate(info);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        Identification identification = IdManager.Instance.GetId(other.gameObject);
        // Objects without an id get -1, so they count as not the owner and trigger the impact.
        int otherOwnerId = identification != null ? identification.UniqueId : -1;

        if (otherOwnerId != OwnerId)
        {
            //  Spawn FX impact Prefab
            if (_photonView.isMine && _profile != null && _profile.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.ProjectileImpactPrefab))
            {
                string[] prefabArray = _profile.PropertyValues[Enums.GameItemAttributeTypes.ProjectileImpactPrefab].Split(',');
                if (prefabArray.Length >= 2)
                {
                    string impactObject = prefabArray[1];
                    // The impact object receives the profile id and Damage as instantiation data
                    // entries 0 and 1; the explosion and heal components read these entries in
                    // OnPhotonInstantiate.
                    GameObjectManager.Instance.CreateObject("Abilities/" + impactObject, transform.position, transform.rotation, new object[] { _profile.GameItemId, Damage });
                }
            }

            PlaySound(Enums.AudioEventType.Hit);

            if (DestroyOnContact)
            {
                GameObjectManager.Instance.DestroyGameObject(gameObject);
            }
        }
    }
}
