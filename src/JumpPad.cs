using UnityEngine;

/// <summary>
/// <si>
/// Component used to launch players when the player enters the attached trigger handlers.
/// </si>
/// <usage>
/// Attach a mesh, collider, and any number of trigger handlers to this component.  When a player enters the triggers,
/// they will be launched using the provided jump power.
/// </usage>
/// </summary>
public class JumpPad : MonoBehaviour {
	[SerializeField]	private AudioComponent 		_audioComponent;
	[SerializeField]	private ParticleSystem		_idleParticleEffect;
	[SerializeField]	private ParticleSystem		_activeParticleEffect;
	[SerializeField]	private LayerMask			_collisionLayers;
	[SerializeField]	private TriggerHandler[] 	_triggerHandlers;
	/// <summary>
	/// Local-space launch vector. The default (0, 20, 0) plus forward gives (0, 20, 1) before it is
	/// rotated into world space.
	/// </summary>
	[SerializeField]	private Vector3				_jumpPower = new Vector3(0.0f, 20.0f, 0.0f);
	[SerializeField]	private float				_distanceToCheckBelowPlayerForCollision = 0.1f;
	[SerializeField]	private float				_jumpPadVertOffset = 1.0f;
	
	protected void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(transform.position,
		                transform.position + transform.TransformDirection(transform.forward + _jumpPower));
	}
	
	private void Awake() {

		PlayParticleEffect(_idleParticleEffect);
		InitializeTriggers();
		_audioComponent = _audioComponent != null ? _audioComponent : GetComponent<AudioComponent>();	
		
		// A mask value of 0 selects no layers.
		if (_collisionLayers.value == 0) {
			Logger.Warning("No collision layers set! This may cause players to continue moving once they land after being launched from a jump pad.");
		}
	}
	
	private void InitializeTriggers() {
		foreach(TriggerHandler triggerHandler in _triggerHandlers) {
			// Every handler routes to the same entry logic, so a player touching two handlers
			// launches twice.
			triggerHandler.TriggerEnter += OnTriggerEnter;
		}
	}
	
	private void OnTriggerEnter(Collider other) {
		Player player = other.GetComponent<Player>();
		
		if(player == null) {
			return;
		}
		
		LaunchPlayer(player);
		PlayActivationSound();
		PlayParticleEffect(_activeParticleEffect);
	}
	
	private void LaunchPlayer(Player player) {
		Vector3 directedJumpPower = transform.TransformDirection(Vector3.forward + _jumpPower);
		
		//Make sure player is in line with this object
		Vector3 position = transform.position;
		// The player is moved to the pad's centre, raised by _jumpPadVertOffset. Where they
		// touched the trigger is ignored, so every launch starts from the same point.
		position.y += _jumpPadVertOffset;
		player.transform.position = position;
		
		// The player carries on with the launch. The distance and layers tell it when it has
		// landed.
		player.OnJumpPad(directedJumpPower,
		                 _distanceToCheckBelowPlayerForCollision,
		                 _collisionLayers);
	}
	
	private void PlayActivationSound() {
		if(_audioComponent != null) {
			_audioComponent.PlaySound(Enums.AudioEventType.Activate);
		}
	}
	
	private void PlayParticleEffect(ParticleSystem particleSystem) {
		// Only restarts a system that has finished. Entering again while it still plays leaves it
		// running.
		if(particleSystem != null && !particleSystem.IsAlive()) {
			particleSystem.Stop();
			particleSystem.Clear();
			
			particleSystem.Play();
		}
	}
}
