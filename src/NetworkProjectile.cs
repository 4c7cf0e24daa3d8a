using UnityEngine;
using System.Collections;

/// <summary>
/// Applies the spawner's per-shot settings to a projectile and spreads its status effects to other
/// clients.
/// </summary>
[RequireComponent(typeof(Projectile))]
[RequireComponent(typeof(PhotonView))]
public class NetworkProjectile : Photon.MonoBehaviour
{
	#region Private Fields

	private PhotonView 	_photonView;
	private Projectile 	_projectile;
	#endregion

	#region Unity Methods

	private void Awake()
	{
		_photonView = GetComponent<PhotonView>();
		_projectile = GetComponent<Projectile>();
		// Only the owner listens for hits, so each hit produces a single broadcast.
		if (_photonView.isMine)
		{
			_projectile.OnDealtDamage += HandleOnDealtDamage;
		}
	}

	private void HandleOnDealtDamage(DamageDealer damageDealer, DamageReceiver damageReceiver)
	{
		// If the damageReceiver is a Player then we want to apply the (locally determined) status effects
		// of this projectile to it. To do that we apply the effect for ourselves and also make an RPC to all
		// the other players to do the same for this damageReceiver.

		// if the damage is to a player then the game object has a PhotonView.
		PhotonView receiverView = damageReceiver.gameObject.GetComponent<PhotonView>();
		// Only receivers with a PhotonView can be named to other clients by viewID; other hits get
		// no status effect here.
		if ( receiverView != null )
		{ 
			_projectile.ProcessStatusEffect(damageReceiver.gameObject);
			// The string must match the ProcessStatusEffect RPC method name below.
			_photonView.RPC( "ProcessStatusEffect", PhotonTargets.Others, receiverView.viewID);
		}

	}

	protected void OnPhotonInstantiate (PhotonMessageInfo info)
	{
        // Read as [label, direction, scale, critical, Hashtable of projectile settings, owner id].
        // The casts throw on any other layout or a shorter array.
        object [] instantiationValues = _photonView.instantiationData;
        string 		profileLabel 			= (string)instantiationValues[0];
        Vector3 	direction 			= (Vector3)instantiationValues[1];
        float 		projectileScale = (float)instantiationValues[2];
        bool 			critical 				= (bool)instantiationValues[3];
        ExitGames.Client.Photon.Hashtable 	data 						= (ExitGames.Client.Photon.Hashtable)instantiationValues[4];
        WeaponProfile transientProfile = new WeaponProfile();
        transientProfile.DeserializeProjectile(data);
				int 		ownerId 				= 	(int)instantiationValues[5];

        _projectile.CriticalHit = critical;
        _projectile.OwnerId = ownerId;
		_projectile.IsMine = _photonView.isMine; // can be used by other scripts
		var profile = ProfileManager.Instance.GetWeaponProfile( profileLabel );
        if (profile != null)
        {
			_projectile.ResetStats();
			// The sender's per-shot projectile settings replace the profile's projectile values.
			_projectile.Profile = profile;
			_projectile.Profile.ProjectileExpandRate = transientProfile.ProjectileExpandRate;
			_projectile.Profile.ProjectileDamageMultiplier = transientProfile.ProjectileDamageMultiplier;
			_projectile.Profile.ProjectileMaxSizeMultiplier = transientProfile.ProjectileMaxSizeMultiplier;
			_projectile.Profile.ProjectileMinSizeMultiplier = transientProfile.ProjectileMinSizeMultiplier;
			_projectile.Profile.ProjectileSpeed = transientProfile.ProjectileSpeed;
			_projectile.Profile.ProjectileTargetId = transientProfile.ProjectileTargetId;

			_projectile.Damage = profile.Damage;
			_projectile.DamagingItemProfileLabel = profileLabel;
			_projectile.AddModifiedDamage(-1f, projectileScale);
			_projectile.AddModifiedDamage(-1f, transientProfile.ProjectileDamageMultiplier);

			// Targeting projectiles keep their spawn orientation; all others face the sent
			// direction.
			if (!_projectile.Profile.HasTargeting)
			{
				transform.forward = direction;
			}
        }

        else
        {
            Logger.Debug("invalid profile");
			GameObjectManager.Instance.DestroyGameObject(gameObject, false);
        }

		_projectile.EnableLocally(); // Loads effects and schedules the projectiles "TimeToLive".
	}

	/// <summary>
	/// Runs on clients other than the owner. An id that PhotonView.Find cannot resolve is ignored.
	/// </summary>
	[PunRPC]
	private void ProcessStatusEffect(int viewId)
	{
		// This RPC will only be executed on the client's that do not have control over this Projectile
		// object. This allows the other clients to play/update any StatusEffects that they should be aware
		// of. As of now this only applies to causing a player emote symbol to appear when the player is
		// Infected with a Poison Projectile.
	
		// The viewId is the view id associated with the viewId (a.k.a. GameObject) of the object this projectile hit
		// so that we can get a handle on that object to call projectile.ProcessStatusEffect(gameobject).

	    PhotonView receiverView = PhotonView.Find( viewId );
	    if (receiverView != null)
	    {
		    GameObject receiverGameObject = receiverView.gameObject;
	        if (receiverGameObject != null)
	        {
	            _projectile.ProcessStatusEffect(receiverGameObject);
	        }
	    }
	}
	#endregion
}
