/*
 * Chain link that turns a hit into a stuck grenade. The owning client broadcasts an RPC and also
 * runs it locally, so each client instantiates a grenade prefab at the projectile's pose. The
 * grenade is parented to the hit object when it has a PhotonView, and it gets an
 * ExplodeAfterAmount when the profile has an explosive effect. The hit object then gets the status
 * callback, the projectile is disabled and the link is satisfied.
 */
using UnityEngine;

public class StickyGrenade : ProjectileActionBase
{
	#region private fields

	private Projectile _projectile;
	private PhotonView _photonView;
	private WeaponProfile _profile;
	#endregion private fields

	#region private methods
	private void Awake()
	{
		_projectile = GetComponent<Projectile>();
		_photonView = GetComponent<PhotonView>();
	}

	public override void SetWeaponProfile(WeaponProfile profile)
	{
		_profile = profile;
		base.SetWeaponProfile(profile);
	}

	public override void PerformAction(GameObject objectHit, bool didPierce)
	{
		TryStick(objectHit, didPierce);
		base.PerformAction(objectHit, didPierce);
	}

	public override void PerformAction(Collision collision, bool didPierce)
	{
		TryStick(collision.gameObject, didPierce);
		base.PerformAction(collision, didPierce);
	}

	private void TryStick(GameObject objectHit, bool didPierce)
	{
		var view = objectHit.GetComponent<PhotonView>();

		// -1 marks a hit object with no PhotonView; the grenade is parented only when Find returns
		// a view.
		int viewId = -1;
		if (view != null)
		{
			viewId = view.viewID;
		}

		if(_photonView != null && _photonView.isMine && _projectile != null)
		{
			// PhotonTargets.Others excludes the sender, so the direct call below spawns the
			// owner's own grenade; both calls use the same arguments, so every copy matches.
			_photonView.RPC("SpawnGrenade", PhotonTargets.Others, transform.position, transform.eulerAngles, _profile.GameItemId, viewId, _projectile.OwnerId, _projectile.DamageMultiplier);
			SpawnGrenade(transform.position, transform.eulerAngles, _profile.GameItemId, viewId, _projectile.OwnerId, _projectile.DamageMultiplier);
		}

		if (_statusEffect != null)
		{
			_statusEffect(objectHit);
		}

		if (_disableProjectile != null)
		{
			_disableProjectile();
			Satisfied = true;
		}
	}

	[PunRPC]
	private void SpawnGrenade(Vector3 position, Vector3 rotation, string profileLabel, int viewId, int ownerId, float damageModifier = 1)
	{		
		// The prefab comes from the profile that the receiving client looks up by label; an
		// unknown label spawns nothing.
		var weaponProfile = ProfileManager.Instance.GetWeaponProfile(profileLabel);
		if (weaponProfile == null)
		{
			return;
		}
		
		var grenade = Instantiate(ObmeLorResources.Instance.Load("StickyGrenades/" + weaponProfile.ProjectilePrefabName), position, Quaternion.Euler(rotation)) as GameObject;
		var photonView = PhotonView.Find(viewId);
		if(photonView != null)
		{
			grenade.transform.parent = photonView.gameObject.transform;
		}
		// The explosive check and WeaponProfile use this component's own _profile, while the
		// effect settings come from the looked-up profile, so SetWeaponProfile must have run on
		// each receiving client.
		if (_profile.StatusEffects.ContainsKey(Enums.StatusEffectTypes.Explosive))
		{
			var statusEffect = grenade.AddComponent<ExplodeAfterAmount>();
			statusEffect.OwnerId = ownerId;
			statusEffect.Profile = weaponProfile.StatusEffects[Enums.StatusEffectTypes.Explosive];
			statusEffect.WeaponProfile = _profile;
			statusEffect.DamageMultiplier = damageModifier;
			statusEffect.ShouldDestroyObject = true;
		}
	}

	#endregion private methods
}
