/*
 * A networked projectile that configures itself when Photon instantiates it. It reads the profile
 * label, facing, damage and owner id from the instantiation data, looks up the profile for its
 * speed settings, and launches its Rigidbody with a forward impulse plus an optional upward lob.
 * On entering a trigger it plays the hit sound, runs the base damage-dealer handling and, unless
 * DestroyOnContact is false, destroys itself through GameObjectManager.
 */
using System.Globalization;
using UnityEngine;
using ObmeLor.Common;

[RequireComponent( typeof( PhotonView ) )]
public class AbilityProjectileComponent : DamageDealer 
{
    [SerializeField]
    protected PhotonView _photonView;
    [SerializeField]
    protected AudioComponent _audioComponent;
    [SerializeField]
    protected float _lobSpeed;

    protected AbilityProfile _profile;
    [SerializeField]
    protected float _projectileSpeed = 3f;

    [SerializeField]
    protected bool _destroyOnContact = true;
    public bool DestroyOnContact
    {
        get
        {
            return _destroyOnContact;
        }
        set
        {
            _destroyOnContact = value;
        }
    }

    protected virtual void OnPhotonInstantiate( PhotonMessageInfo info ) 
    {
        PlaySound( Enums.AudioEventType.Activate );

        _photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();

        // Expects the data in the order label, forward vector, damage, owner id. The Parsers
        // results are read with .Value, so a damage or owner value that does not parse throws
        // here.
        if( _photonView.instantiationData != null && _photonView.instantiationData.Length > 2 )
        {
            string profileLabel             = (string)_photonView.instantiationData[0];
            transform.forward               = (Vector3)_photonView.instantiationData[1];
            Damage                          = Parsers.ParseFloat( _photonView.instantiationData[2] ).Value;
            OwnerId                         = Parsers.ParseInt( _photonView.instantiationData[3] ).Value;
            DamagingItemProfileLabel        = profileLabel;

            _profile = ProfileManager.Instance.GetAbilityProfile( profileLabel );

            if( _profile != null && _profile.PropertyValues.ContainsKey( Enums.GameItemAttributeTypes.ProjectileSpeed ) )
            {
                // ProjectileSpeed is "speed[,lob]": "20,5" gives an impulse of 20 along the facing
                // and 5 straight up, while "20" leaves the lob at its serialized value.
                string[] speedSettings  = _profile.PropertyValues[Enums.GameItemAttributeTypes.ProjectileSpeed].Split( ',' );
                _projectileSpeed        = float.Parse( speedSettings[0], CultureInfo.InvariantCulture );

                if( speedSettings.Length >= 2 )
                {
                    ParseLobSpeed( speedSettings[1] );
                }
            }

            if( GetComponent<Rigidbody>() != null )
            {
                GetComponent<Rigidbody>().AddForce( _projectileSpeed * transform.forward, ForceMode.Impulse );
                
                if(_lobSpeed != 0.0f )
                {
                    GetComponent<Rigidbody>().AddForce( new Vector3( 0.0f, _lobSpeed, 0.0f ), ForceMode.Impulse );
                }
            }
        }
        else
        {
            Logger.Error( "Could not populate AbilityProjectileComponent attributes!" );
        }
    }

    protected void PlaySound( Enums.AudioEventType audioEvent )
    {
        if( _audioComponent != null  )
        {
            _audioComponent.PlaySound( audioEvent );
        }
    }

    /// <summary>
    /// A value that does not parse leaves the previous lob speed in place.
    /// </summary>
    protected void ParseLobSpeed( string val )
    {
        float? lobSpeed = Parsers.ParseFloat( val );

        if( lobSpeed != null )
        {
            _lobSpeed = lobSpeed.Value;
        }
    }

    protected override void OnTriggerEnter( Collider other )
    {
        PlaySound( Enums.AudioEventType.Hit );

        base.OnTriggerEnter( other );

        // Set DestroyOnContact to false to keep the projectile alive after contact.
        if( DestroyOnContact )
        {
            GameObjectManager.Instance.DestroyGameObject( gameObject );
        }
    }
}
