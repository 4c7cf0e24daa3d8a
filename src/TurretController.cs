/*
 * Sets up a networked turret from its Photon instantiation data, ties its firing and death to
 * animations, and removes it when its lifetime runs out. OnPhotonInstantiate reads the ability
 * profile named in that data, configures the turret's weapon, range, owner and health, and may
 * replace the default lifetime timer. Start plays the spawn animation and starts the default timer
 * unless it was already replaced. Firing is relayed to other clients by RPC so they play the
 * attack animation, and both death and timeout play an animation and destroy the object after it
 * ends.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class TurretController : MonoBehaviour
{
	private const string FIRE_ANIMATION_EVENT = "FireAnimationRPC";

	private PhotonView _photonView;
	private TurretLogic _turret;

	[SerializeField]
	private AnimationComponent _animation;

	[SerializeField]
	private GameObject _gibs;

	[SerializeField]
	private AnimationEventRelayer _relayer;

	[SerializeField]
	private float _defaultSecondsToLive = 20;

	[SerializeField]
	private float _defaultTurretRange = 20;

	/// <summary>
	/// Set when the ability supplies a duration, so Start does not start a second exit timer if
	/// instantiation ran first.
	/// </summary>
	private bool _lifetimeOverridden;


	private void Awake()
	{
		_photonView = GetComponent<PhotonView>();
		_turret = GetComponent<TurretLogic>();
	}

	private void Start()
	{
		if(_animation != null)
		{
			_animation.PlayAnimation(Enums.AnimationType.Spawn, -1);
		}

		if(_relayer != null)
		{
			_relayer.Callback = CreateGibs;
		}

		if(!_lifetimeOverridden)
		{
			StartCoroutine("ExitCoroutine", _defaultSecondsToLive);
		}
	}

	private void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		if(_photonView == null || _photonView.instantiationData == null)
		{
			return;
		}

		// Needs more than three entries: [0] is the ability label, [2] a float damage multiplier
		// and [3] an int resolved to a player network id. The casts throw if those types differ.
		if(_photonView.instantiationData.Length > 3)
		{
			AbilityProfile abilityProfile =
				ProfileManager.Instance.GetAbilityProfile((string)_photonView.instantiationData[0]);
			if(abilityProfile != null)
			{
				if(abilityProfile.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.WeaponProfileNameForTurret))
				{
					WeaponProfile weaponProfile = ProfileManager.Instance.GetWeaponProfile(abilityProfile.PropertyValues[Enums.GameItemAttributeTypes.WeaponProfileNameForTurret]);

					if(weaponProfile != null)
					{
						bool isTurretSleeping = false;

						if(abilityProfile.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.TurretTarget))
						{
							isTurretSleeping = bool.Parse(abilityProfile.PropertyValues[Enums.GameItemAttributeTypes.TurretTarget]);
						}

						//Override for the Seconds To Live
						if(abilityProfile.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.AbilityDuration))
						{
							//Stop and Start Coroutine ExitCoroutine
							StopCoroutine("ExitCoroutine");
							float duration = float.Parse(abilityProfile.PropertyValues[Enums.GameItemAttributeTypes.AbilityDuration], CultureInfo.InvariantCulture);
							// A zero or negative duration falls back to the default lifetime.
							StartCoroutine("ExitCoroutine", duration > 0 ? duration : _defaultSecondsToLive);
							_lifetimeOverridden = true;
						}

						int playerNetworkID = IdManager.Instance.GetPlayerNetworkId((int)_photonView.instantiationData[3]);

						if(_turret != null)
						{
							float percentDamageBoost = (float)_photonView.instantiationData[2];
							// Damage is scaled on the profile before the turret is initialized, so
							// a 10 damage weapon with a multiplier of 1.5 fires for 15.
							weaponProfile.Damage *= percentDamageBoost;

							float turretRange = _defaultTurretRange;
							if(abilityProfile.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.TurretRange))
							{
								turretRange = float.Parse(abilityProfile.PropertyValues[Enums.GameItemAttributeTypes.TurretRange], CultureInfo.InvariantCulture);
							}

							_turret.Initialize(weaponProfile, turretRange, playerNetworkID, 0, true, isTurretSleeping);

							// Handlers are only attached on this full path; a turret set up
							// without a weapon profile never relays fire or reacts to death.
							_turret.WeaponFiredEvent += HandleWeaponFiredEvent;

							Health health = _turret.GetComponent<Health>();
							if(health != null)
							{
								Identification playerId = IdManager.Instance.GetPlayerId(_photonView.ownerId);
								if(playerId != null)
								{
									health.HealthDamageReceiver.OwnerId = playerId.UniqueId;
								}

								if(abilityProfile.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.MaxHealth))
								{
									float maxHealth = float.Parse(abilityProfile.PropertyValues[Enums.GameItemAttributeTypes.MaxHealth], CultureInfo.InvariantCulture);
									// Max and current health both take the parsed value.
									health.Init(maxHealth, maxHealth, 0f);
									health.UpdateHealth();
								}

								health.OnDeath += HandleOnDeath;
							}
						}
					}
				}
			}
		}
	}

	private void HandleWeaponFiredEvent(int obj)
	{
		// Sent to other clients only; FireAnimationRPC then plays the attack animation there.
		_photonView.RPC(FIRE_ANIMATION_EVENT, PhotonTargets.Others);
	}

	private void HandleOnDeath(DamageInfo deathInfo)
	{
		if(_animation != null)
		{
			AnimationClip deathAnimation = _animation.PlayAnimation(Enums.AnimationType.Death);

			if(deathAnimation != null)
			{
				GameObjectManager.Instance.DestroyGameObject(gameObject, deathAnimation.length);
			}
			else
			{
				GameObjectManager.Instance.DestroyGameObject(gameObject, false);
			}
		}
		else
		{
			GameObjectManager.Instance.DestroyGameObject(gameObject, false);
		}
	}

	private void CreateGibs()
	{
		if(_gibs != null)
		{
			Instantiate(_gibs, transform.position, transform.rotation);
		}
	}

	/// <summary>
	/// Started by name so it can be stopped by name when the ability overrides the lifetime. After
	/// the wait, the turret is marked dead and the object is destroyed once the DeathAux animation
	/// ends, or at once without one.
	/// </summary>
	private IEnumerator ExitCoroutine(float duration)
	{
		yield return new WaitForSeconds(duration);

		_turret.SetIsDead(true);
		
		AnimationClip clip = _animation != null ? _animation.PlayAnimation(Enums.AnimationType.DeathAux) : null;

		if(clip != null)
		{ 
			GameObjectManager.Instance.DestroyGameObject(gameObject, clip.length);
		}
		else
		{
			GameObjectManager.Instance.DestroyGameObject(gameObject, false);
		}
	}

	[PunRPC]
	private void FireAnimationRPC()
	{
		if(_animation != null)
		{
			_animation.PlayAnimation(Enums.AnimationType.Attack);
		}
	}
}
