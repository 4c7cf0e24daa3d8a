/*
 * Drives a reusable projectile. EnableLocally resets its state, hands the profile and this
 * object's callbacks to both trigger lists, and sets the launch velocity. FixedUpdate sweeps a ray
 * from the previous position to catch fast hits, and it also grows the projectile. Trigger and
 * collision events skip the owner, spawn a hit effect, work out piercing and fire the matching
 * trigger list. DisableLocally stops and hides the projectile and has the object manager destroy
 * it half a second later. The _triggered flag is shared state that stops movement checks, status
 * effects and repeat disables once set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// This class executes a list of actions on collision/triggers those actions are set up via the inspector. 
/// During play if the initialize function of the actions will be called with the weapon profile and callbacks for DealingDamage, and Exploding.
/// </summary>
[RequireComponent(typeof(DestroyAfterSeconds))]
[RequireComponent(typeof(Rigidbody))]
public class Projectile : DamageDealer
{
	/// <summary>
	/// This launch speed is used only when no profile is set.
	/// </summary>
	private const float DEFAULT_PROJECTILE_SPEED = 15f;

	#region serialized fields
	[SerializeField]
	private DestroyAfterSeconds _destroyScript;

	[SerializeField]
	private AudioClip _hitEventSound;

	[SerializeField]
	protected Transform _lingeringEffectsParent;
	[SerializeField]
	protected LayerMask _damageMask;
	[SerializeField]
	private List<ProjectileTrigger> _collisionTriggers;
	[SerializeField]
	protected List<ProjectileTrigger> _triggerTriggers;

	[SerializeField]
	private GameObject _hitEffectPrefab;
	#endregion serialized fields

	#region private fields

	[SerializeField]
	private bool _lookAtVelocity;

	private Vector3 _lastPosition;
	private bool _triggered;
	private Vector3 _originalSize;
	/// <summary>
	/// Passed to CreateExplosion as an extra radius; this class only ever sets it to zero.
	/// </summary>
	private float _explosionRadiusIncrease;

	private WeaponProfile _weaponProfile;
	private RaycastHit _raycastHit = new RaycastHit();
	private Ray _ray = new Ray(Vector3.zero, Vector3.zero);

	/// <summary>
	/// Optional sibling Pierceable; when it is absent, every hit counts as non-piercing.
	/// </summary>
	protected Pierceable _piercable;
	#endregion private fields

	#region events
	public Action OnProjectileHit;
	#endregion events

	#region public properties
	public bool Triggered
	{
		get
		{
			return _triggered;
		}
	}

	public bool IsMine { get; set; }

	public WeaponProfile Profile
	{
		get
		{
			return _weaponProfile;
		}
		set
		{
			_weaponProfile = value;
			// Setting the profile also labels the damage dealer with the item ID, so assigning
			// null throws here.
			DamagingItemProfileLabel = _weaponProfile.GameItemId;
		}
	}
	#endregion public properties

	#region protected methods
	protected virtual void Awake()
	{
		if (_destroyScript == null)
		{
			_destroyScript = GetComponent<DestroyAfterSeconds>();
		}

		if (_destroyScript != null)
		{
			_destroyScript.ShouldDestroyWithGameObjectManager = false;
		}

		_piercable = GetComponent<Pierceable>();        

        _explosionRadiusIncrease = 0f;
	}

	protected virtual void Start()
	{
		// The original scale is the base that the profile's max-size multiplier is applied to
		// during expansion.
		_originalSize = transform.localScale;
		_lastPosition = transform.position;
	}

	protected virtual void FixedUpdate()
	{
        if (_triggered == false)
        {
	        // Casting from the last position to the current one covers the whole distance moved
	        // this step. A fast projectile that skipped past a thin collider between steps still
	        // registers a hit, which is handled like a trigger entry.
	        _ray.origin = _lastPosition;
	        _ray.direction =  transform.position - _lastPosition;

	        if (Physics.Raycast(_ray, out _raycastHit, _ray.direction.magnitude, _damageMask.value))
			{
				var collider = _raycastHit.collider;
				if (ShouldTriggerViaRaycast(collider.gameObject))
				{
					OnTriggerEnter(collider);
				}
			}

        	// This is updated after the cast, so the next step sweeps from here.
        	_lastPosition = transform.position;

			if (Profile != null && Profile.ProjectileExpandRate != 0)
			{
				// Lerp eases the scale toward the original size times ProjectileMaxSizeMultiplier;
				// with rate 2 and a 0.02 s step, each step closes 4% of the remaining gap.
				transform.localScale = Vector3.Lerp(transform.localScale, _originalSize * Profile.ProjectileMaxSizeMultiplier, Profile.ProjectileExpandRate * Time.deltaTime);
			}

			if (_lookAtVelocity)
			{
				Vector3 velocity = GetComponent<Rigidbody>().velocity;

				// Test to turn into rocket missile
				transform.LookAt(transform.position + velocity);
			}
		}
	}

	/// <summary>
	/// Subclasses can reject a ray hit; the base accepts every hit.
	/// </summary>
	protected virtual bool ShouldTriggerViaRaycast(GameObject raycastObject)
	{
		return true;
	}

	#endregion protected methods

	#region public methods

	/// <summary>
	/// Applies the profile's status effects to the hit object; this is skipped once the projectile
	/// is triggered or when no profile is set.
	/// </summary>
	public void ProcessStatusEffect(GameObject otherGameObject)
	{
		if (_triggered)
		{
			return;
		}

		if (Profile == null)
		{
			return;
		}

		StatusEffectBase statusEffect = null;
		foreach (var effect in Profile.StatusEffects)
		{
			switch (effect.Key)
			{
				case Enums.StatusEffectTypes.SpeedModifier:
					// The speed modifier is applied only on the hit player's own local instance.
					var player = otherGameObject.GetComponent<Player>();
					if (player != null && player.IsMine)
					{
						// Values are parsed with the invariant culture, so the stored strings must
						// use '.' as the decimal separator.
						float duration = float.Parse(effect.Value.Properties[Enums.GameItemAttributeTypes.AppliedEffectDuration], CultureInfo.InvariantCulture);
						float speedChange = float.Parse(effect.Value.Properties[Enums.GameItemAttributeTypes.EffectAmount], CultureInfo.InvariantCulture);
						float maxSpeedChange = float.Parse(effect.Value.Properties[Enums.GameItemAttributeTypes.MaxEffectAmount], CultureInfo.InvariantCulture);

						// Example: base 10, max 0.5 and modified 10 with change 0.8 gives 10 - 0.2
						// = 9.8, which is above 5, so the modifier is added.
						var maxSlowDown = player.MovementSpeed.BaseValue * maxSpeedChange;
						if ((player.MovementSpeed.ModifiedValue - (1f - speedChange)) > maxSlowDown)
						{
							player.MovementSpeed.AddModifier(duration, speedChange);
						}
					}
					break;

				case Enums.StatusEffectTypes.Explosive:
					// An existing ExplodeAfterAmount is kept and its profiles are left as they
					// are; only a newly added one gets them. Either way, OwnerId and UpdateValue
					// are applied below.
					statusEffect = otherGameObject.GetComponent<ExplodeAfterAmount>();
					if (statusEffect == null)
					{
						statusEffect = otherGameObject.AddComponent<ExplodeAfterAmount>();
						statusEffect.Profile = effect.Value;
						statusEffect.WeaponProfile = Profile;
					}
					break;

				default:
					// An unrecognized effect type ends the whole method, so later effects and the
					// OwnerId/UpdateValue step are skipped.
					return;
			}
		}

		if (statusEffect != null)
		{
			statusEffect.OwnerId = OwnerId;
			statusEffect.UpdateValue();
		}
	}

	public virtual void DisableLocally()
	{
		// This runs once per activation; _triggered turns repeat calls into no-ops until
		// EnableLocally clears it.
		if (_triggered)
		{
			return;
		}

		_triggered = true;
		// Stopping the body and disabling the collider prevents further hits during the half
		// second before destruction.
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		GetComponent<Rigidbody>().Sleep();
		GetComponent<Collider>().enabled = false;

		if (_destroyScript != null && _destroyScript.HasInitialized)
		{
			_destroyScript.StopTimedDestroy();
		}

		if (_lingeringEffectsParent != null)
		{
			// Lingering effects are unparented so their remaining particles stay in the world
			// after the projectile hides; EnableLocally reattaches them.
			_lingeringEffectsParent.parent = null;
			foreach(var particleSystem in _lingeringEffectsParent.GetComponentsInChildren<ParticleSystem>())
			{
				particleSystem.Stop(true);
			}
		}

		// Hide all renderers and stop all particle effects
		foreach (var rend in gameObject.GetComponentsInChildren<Renderer>())
		{
			rend.enabled = false;
		}

		foreach(var particleSystem in gameObject.GetComponentsInChildren<ParticleSystem>())
		{
			particleSystem.Stop(true);
		}

		// Destruction is deferred 0.5 s through the manager, since the timed destroy was stopped
		// above.
		GameObjectManager.Instance.DestroyGameObject(gameObject, 0.5f);
	}

	public virtual void EnableLocally()
	{
		// Toggling the object off and on runs its components' OnDisable and OnEnable before the
		// state is reset.
		gameObject.SetActive(false);
		gameObject.SetActive(true);

		_triggered = false;
		GetComponent<Collider>().enabled = true;
		_lastPosition = transform.position;

		if (_destroyScript != null && _destroyScript.HasInitialized)
		{
			// The lifetime timer is restarted only if it has already initialized.
			_destroyScript.Start();
		}

		if (_lingeringEffectsParent != null)
		{
			_lingeringEffectsParent.parent = transform;
			_lingeringEffectsParent.localPosition = Vector3.zero;
			_lingeringEffectsParent.localRotation = Quaternion.identity;
			foreach(var particleSystem in _lingeringEffectsParent.GetComponentsInChildren<ParticleSystem>())
			{
				particleSystem.Play(true);
				// Play followed by Clear restarts the lingering effects without particles left
				// over from the previous flight.
				particleSystem.Clear(true);
			}
		}

		// Show all renderers
		foreach (var rend in gameObject.GetComponentsInChildren<Renderer>())
		{
			rend.enabled = true;
		}

		if (Profile != null)
		{
			foreach(var trigger in _collisionTriggers)
			{
				// Each trigger receives the profile and this projectile's explode, damage, status
				// and disable methods; without a profile, the triggers are not reinitialized.
				trigger.Initialize(Profile, Explode, DealDamage, ProcessStatusEffect, DisableLocally);
			}

			foreach(var trigger in _triggerTriggers)
			{
				trigger.Initialize(Profile, Explode, DealDamage, ProcessStatusEffect, DisableLocally);
			}

			GetComponent<Rigidbody>().velocity = transform.forward * Profile.ProjectileSpeed;
	
            if(_piercable != null)
            {
		        // The pierce count is reset from the profile on every enable, undoing changes made
		        // during the last flight.
		        _piercable.PierceAmount = Profile.PenetrationAmount;
            }
		}
		else
		{
			GetComponent<Rigidbody>().velocity = DEFAULT_PROJECTILE_SPEED * transform.forward;
		}

		// Restart all particle effects if any
		foreach (var particleSystem in gameObject.GetComponentsInChildren<ParticleSystem>())
		{
			// Stop, Clear and Play restart each effect from an empty state.
			particleSystem.Stop(true);
			particleSystem.Clear(true);
			particleSystem.Play(true);
		}
	}
	#endregion public methods

	#region protected methods
	protected void CreateHitEffect(Vector3 spawnPosition, Quaternion spawnRotation)
	{
		if (_hitEffectPrefab != null)
		{
			Instantiate(_hitEffectPrefab, spawnPosition, spawnRotation);
		}
	}
	
	protected void Explode(bool hasPierced)
	{
		// Only the owning client spawns the explosion; every client disables the projectile unless
		// the hit pierced.
		if (IsMine && !string.IsNullOrEmpty(Profile.ExplosionPrefabName))
		{
			// We should create the explosion visual client side since it is the right thing to do.
			GameObjectManager.Instance.CreateExplosion(Profile, transform.position, OwnerId, _damage.ModifiedMultiplier, _explosionRadiusIncrease);
		}

		if (!hasPierced)
		{
			DisableLocally();
		}
	}

	#endregion protected functions

	#region event handlers
	protected override bool DealDamage(Collider other)
	{
		var dealtDamage = base.DealDamage(other);

		// Hit audio plays only when the base damage succeeded and this projectile's owner is the
		// local Photon player.
		if (dealtDamage)
		{
			var identification = IdManager.Instance.GetPlayerId(PhotonNetwork.player.ID);
			if (identification != null && OwnerId == identification.UniqueId)
			{
				AudioManager.Instance.PlayAudioClip(_hitEventSound, 1f, null);

				if (GameObjectManager.Instance.LocalPlayerComponent != null && GameObjectManager.Instance.LocalPlayerComponent.IsAlive)
				{
					GameObjectManager.Instance.LocalPlayerComponent.PlaySound(Enums.AudioEventType.Hit);
				}
			}
		}

		return dealtDamage;
	}

	protected override void OnTriggerEnter(Collider other)
	{
		// Objects carrying BlockEnemyProjectiles absorb the entry with no hit effect and no
		// triggers.
		if (other.GetComponent<BlockEnemyProjectiles>() != null)
		{
			return;
		}

		GameObject playerGameObject = null;
		// A hit on the owner's own player object is ignored.
		if (GameObjectManager.Instance.Players.TryGetValue(OwnerId, out playerGameObject) && playerGameObject != null && playerGameObject == other.gameObject)
		{
			return;
		}

		// The hit effect spawns at the closest point on the other collider's bounds.
		Vector3 spawnPosition = other.ClosestPointOnBounds(transform.position);
		CreateHitEffect(spawnPosition, Quaternion.identity);

		var pierce = false;
		if (_piercable != null)
		{
			pierce = _piercable.CanPierce(other.gameObject.layer);
		}

		// Trigger entries, including ray hits from FixedUpdate, go to _triggerTriggers, while
		// physical collisions go to _collisionTriggers.
		foreach (var trigger in _triggerTriggers)
		{
			trigger.Trigger(other.gameObject, pierce);
		}
	}

	protected virtual void OnCollisionEnter(Collision collision)
	{
		GameObject playerGameObject = null;
		if (GameObjectManager.Instance.Players.TryGetValue(OwnerId, out playerGameObject) && playerGameObject != null && playerGameObject == collision.gameObject)
		{
			return;
		}

		// The first contact gives the effect's position, and the effect faces along that contact's
		// surface normal.
		var contactPoint = collision.contacts[0];
		CreateHitEffect(contactPoint.point, Quaternion.LookRotation(contactPoint.normal));

		var pierce = false;
		if (_piercable != null)
		{
			pierce = _piercable.CanPierce(collision.gameObject.layer);
		}
		
		foreach (var trigger in _collisionTriggers)
		{
			trigger.Trigger(collision, pierce);
		}
	}
	
	#endregion event handlers
}
