/*
 * Runs a trap that emerges on first player contact and idles once its animation ends. It bites a
 * player who stays inside while it is idle, and hides after idling for _timeUntilHide seconds. The
 * _emerged and _idle flags carry this state between Update and the trigger callbacks.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Huggabones : MonoBehaviour {
	[SerializeField]	private AudioComponent		_audioComponent;
	[SerializeField]	private AnimationComponent	_animationComponent;
	
	private const int ATTACKER_ID = -1;
	
	[SerializeField]	private float _damage = 25;
	[SerializeField]	private float _timeUntilHide = 5;
	
	private Collider	_lastCollidedPlayer;
	private bool		_emerged;
	private bool		_idle;
	private float 		_timeIdleBegan;
	
	private void Start() {
		_animationComponent = _animationComponent != null ? _animationComponent : GetComponentInChildren<AnimationComponent>();
		_audioComponent = _audioComponent != null ? _audioComponent : GetComponentInChildren<AudioComponent>();
	}
	
	private void Update() {
		// Idle is requested on every frame the animation component reports nothing playing, but
		// the start time is stamped only on the first such frame.
		if(_animationComponent.IsPlaying == false && _emerged) {
			PlayAnimation(Enums.AnimationType.Idle);
			if(_idle == false) {
				_timeIdleBegan = Time.time;	
				_idle = true;
			}
		}
		
		// Example: idle began at 10 s with the default 5, so the first frame after 15 s plays
		// Death and clears both flags.
		if(_idle && Time.time > (_timeIdleBegan + _timeUntilHide)) {
			PlayAnimation(Enums.AnimationType.Death);
			PlaySound(Enums.AudioEventType.Death);
			_idle = false;
			_emerged = false;
		}
	}
	
	private void OnTriggerEnter(Collider other) {
		Player player = other.GetComponent<Player>();
		
		if(player != null) {
			_lastCollidedPlayer = other;

			if (_emerged) {
				PlayAnimation(Enums.AnimationType.Attack);
				PlaySound(Enums.AudioEventType.Attack);
				DamageOther(other.gameObject);
				// Clearing _idle makes Update re-stamp the idle time once the attack animation
				// ends, which restarts the hide countdown.
				_idle = false;
			}
			else {
				_idle = false;
				_emerged = true;
				PlayAnimation(Enums.AnimationType.Spawn);
				PlaySound(Enums.AudioEventType.Activate);
			}
		}
	}
	
	private void DamageOther(GameObject other) {
		DamageReceiver receiver = other.GetComponent<DamageReceiver>();
		if(receiver != null) {
			DamageInfo info = new DamageInfo() {
				AttackerId = ATTACKER_ID,
				DamageAmount = _damage,
				ElementOfDamage = Enums.DamageElement.Physical,
				IsCritical = false,
				DamagingGameItemLabel = string.Empty
			};
			receiver.TakeDamage(info);
		}
	}
	
	private void OnTriggerStay(Collider other) {
		// Only the collider that last entered can be attacked here, and only while idle.
		if(other == _lastCollidedPlayer && _idle) {
			PlayAnimation(Enums.AnimationType.Attack);
			PlaySound(Enums.AudioEventType.Attack);
			DamageOther(other.gameObject);
			_idle = false;
		}
	}
	
	private void PlayAnimation(Enums.AnimationType animationEvent) {
		if(_animationComponent != null) {
			_animationComponent.PlayAnimation(animationEvent, ATTACKER_ID);
		}
	}
	
	private void PlaySound(Enums.AudioEventType audioEvent) {
		if(_audioComponent != null) {
			_audioComponent.PlaySound(audioEvent, ATTACKER_ID);
		}
	}
}
