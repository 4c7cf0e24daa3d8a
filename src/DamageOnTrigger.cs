/*
 * Builds one DamageInfo from the serialized settings when a collider with a DamageReceiver enters
 * this trigger, and passes it to that receiver's TakeDamage. Objects without a receiver are
 * ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
/// <summary>
/// <si>
/// Causes the given amount of damage to any player that collides with this game object.
/// </si>
/// </summary>
public class DamageOnTrigger : MonoBehaviour {
	
	/// <summary>
	/// Attacker id used when the entering object has no Player component.
	/// </summary>
	private const int ENVIRONMENT_ID = -1;

	[SerializeField]	private float			_damageDealt = 0.0f;
	[SerializeField]	private Enums.DamageElement		_damageElement;
	[SerializeField]	private bool			_isCriticalDamage;
	[SerializeField]	private Enums.DamageType			_damageType;
	
	private void OnTriggerEnter(Collider other) {
		DamageReceiver receiver = other.gameObject.GetComponent<DamageReceiver>();
		
		if(receiver != null) {
			Player player = other.gameObject.GetComponent<Player>();
			
			// AttackerId is the OwnerId of a Player on the same entering object, otherwise -1. The
			// item label is left empty.
			DamageInfo info = new DamageInfo() {
				VictimId = receiver.OwnerId,
				AttackerId = player != null ? player.OwnerId : ENVIRONMENT_ID,
				DamageAmount = _damageDealt,
				ElementOfDamage = _damageElement,
				IsCritical = _isCriticalDamage,
				DamagingGameItemLabel = string.Empty,
				TypeOfDamage =_damageType
			};
			receiver.TakeDamage(info);
		}
	}
}
