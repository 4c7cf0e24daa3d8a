/*
 * Sets up a networked explosion when Photon spawns it. Awake fills in any component references
 * left empty in the inspector. OnPhotonInstantiate then plays the hit sound and reads the spawn
 * data: profile label, owner id, then scale. It scales the weapon profile's explosion damage and
 * sets how long the object lives.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(DamageDealer))]
[RequireComponent(typeof(DestroyAfterSeconds))]
public class NetworkExplosion : MonoBehaviour 
{
    #region Constants
    private const float DEFAULT_EXPLOSION_TIME = 0.1f;
    #endregion

    #region Fields

    // These assignments have to be made in the prefabricated projectiles due to
    // the time the projectile is spawned.
    [SerializeField]
    private PhotonView                  _photonView;
    [SerializeField]
    private DamageDealer                _damageDealer;
    [SerializeField]
    private DestroyAfterSeconds         _destroyScript;
    [SerializeField]
    private AudioComponent              _audioComponent;
    [SerializeField]
    private Enums.AudioEventType        _explosionAudioEvent = Enums.AudioEventType.Hit;
    #endregion

    #region Unity Methods
    

    /// <summary>
    /// Inspector-assigned references are kept; GetComponent is only a fallback. An AudioComponent
    /// is not required, so it can stay null.
    /// </summary>
    private void Awake()
    {
        if (_photonView == null)
        {
            _photonView = GetComponent<PhotonView>();
        }

        if (_damageDealer == null)
        {
            _damageDealer = GetComponent<DamageDealer>();
        }

        if (_audioComponent == null)
        {
            _audioComponent = GetComponent<AudioComponent>();
        }

        if (_destroyScript == null)
        {
            _destroyScript = GetComponent<DestroyAfterSeconds>();
        }
    }

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // In case the owner's instantiation isn't perfectly synced with the
        // object this protects against a nullreference
        if (_audioComponent != null)
        {
            _audioComponent.PlaySound( _explosionAudioEvent );
        }

        // The casts require exactly this order and these types: string, int, float. A wrong type
        // throws InvalidCastException.
        object [] instantiationValues = _photonView.instantiationData;
        string profileLabel = (string)instantiationValues[0];

        _damageDealer.OwnerId = (int)instantiationValues[1];
        var explosionScale = (float)instantiationValues[2];

        var weaponProfile = ProfileManager.Instance.GetWeaponProfile(profileLabel);
        if (weaponProfile != null )
        {
            _damageDealer.DamagingItemProfileLabel = profileLabel;
            // For example, a modified explosion damage of 40 and a scale of 0.5 give 20 damage.
            _damageDealer.Damage = weaponProfile.ExplosionDamage.ModifiedValue * explosionScale;
            _destroyScript.TimeToLive = weaponProfile.ExplosionDuration;
        }
        else
        {
            // With no matching profile, the damage, label and lifetime keep whatever values the
            // components already had.
            Logger.Debug("NetworkExplosionScript.cs, OnPhotonInstantiate: profile null, label: " + profileLabel);
        }
    }
    #endregion
}
