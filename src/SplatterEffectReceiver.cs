using UnityEngine;
using Enums;

public class SplatterEffectReceiver : MonoBehaviour {
	private const string LEFT_DIRECTION = "Left";
	private const string RIGHT_DIRECTION = "Right";
	private const string FRONT_DIRECTION = "Front";
	private const string BACK_DIRECTION = "Back";

	[SerializeField] private bool _directionalSplatter;
	/// <summary>
	/// Shows screen splatter only for the locally owned player. Blood shows on damage, heal
	/// splatter on healing.
	/// </summary>
	private Health _playerHealth;
	private DamageReceiver _damageReceiver;
	private PhotonView _photonView;
	private float _lastEffectTime;
	[SerializeField] private float _splatterFadeFromOpacity = 1.0f;
	[SerializeField] private float _splatterDuration = 0.5f;
	
	// Use this for initialization
	private void Start () {
		_damageReceiver = GetComponent<DamageReceiver>();
		_playerHealth = GetComponent<Health>();
		_photonView = GetComponent<PhotonView>();
		
		if (_damageReceiver != null) {
			_damageReceiver.OnDamage += HandleOnDamage;
		}
		
		// Returning here skips only the heal subscription. The damage subscription above is
		// already in place.
		if (_playerHealth == null) {
			Logger.Warning("Health component is null.");
			return;
		} 
		
		_playerHealth.OnHeal += HandleOnHeal;
	}
	
	private void HandleOnDamage(DamageInfo info) {
		// Only the owning client shows its own screen effect. Copies of this player on other
		// clients stay quiet.
		if (_photonView != null && _photonView.isMine) {
			if (_playerHealth != null && _playerHealth.IsAlive) {
				ShowSplatterBasedOnDamageType(info.ElementOfDamage, info.AttackerId);
			}
		}
	}
	
	private void HandleOnHeal(Health health) {
		if (_photonView != null && _photonView.isMine) {
			// Heals give no splatter while the player is invincible.
			if (_playerHealth != null && _playerHealth.IsAlive && !_playerHealth.IsInvincible) {
				EffectsManager.Instance.ShowSplatterEffect(SplatterEffectType.Heal, _splatterFadeFromOpacity, _splatterDuration);
			}
		}
	}
	
	private void ShowSplatterBasedOnDamageType(DamageElement damageType, int attackerId) {
		// At most one splatter per _splatterDuration. With 0.5, hits at 1.0, 1.3 and 1.6 seconds
		// show at 1.0 and 1.6 only. Heal splatter is not limited.
		if (_lastEffectTime + _splatterDuration < Time.time) {
			_lastEffectTime = Time.time;
			
			if (_directionalSplatter) {
				//Make sure that the attacker id is valid before trying to calculate a directional splatter.  If the
				//id is not found, display a normal splatter of damage type.
				Identification damagingObject = IdManager.Instance.GetId(attackerId);
				if (damagingObject != null && damagingObject.OwnerGameObject != null) {
					//First, get a vector from this player to the attacking object.  We need to calculate the player
					//position and rotation because our damaging object could be another player.  To do that, we 
					//calculate the difference between positions, and zero the y.
					Vector3 playerToDamagingObject = damagingObject.OwnerGameObject.transform.position - transform.position;
					// Flattening removes height, so an attacker above or below counts by
					// horizontal position only.
					playerToDamagingObject.y = 0f;
					
					//Now calculate two directions - vertical and horizontal polarity.  Use the cross vector to determine
					//which axis is dominant.  To get horizontal polarity, we use our forward vector dotted with our vector
					//to the damaging object.  To get vertical polarity, we do the same, but otho to our right vector.  An
					//extra step is added to ortho the vectors to create a more even splatter.
					Vector3 verticalPolarity = Vector3.Cross(playerToDamagingObject, transform.right);
					// With no rotation, vertical y equals the attacker's z offset and horizontal y
					// equals minus its x offset. An attacker at (3, 0, 1) gives 1 and -3, so the
					// horizontal side wins and reads Right.
					Vector3 horizontalPolarity = Vector3.Cross(playerToDamagingObject, transform.forward);
					EffectsManager.Instance.ShowDirectionalSplatterEffect(SplatterEffectType.Blood, _splatterFadeFromOpacity, _splatterDuration, FindAttackSide(verticalPolarity, horizontalPolarity));
				}
				else {
					EffectsManager.Instance.ShowSplatterEffect(SplatterEffectType.Blood, _splatterFadeFromOpacity, _splatterDuration);
				}
			}
			else {
				EffectsManager.Instance.ShowSplatterEffect(SplatterEffectType.Blood, _splatterFadeFromOpacity, _splatterDuration);
			}
		}
	}
	
	private string FindAttackSide(Vector3 verticalPolarity, Vector3 horizontalPolarity) {
		
		bool horizontalDirection = horizontalPolarity.y > 0.0f;
		bool verticalDirection = verticalPolarity.y > 0.0f;
		// On equal magnitudes the horizontal side wins.
		bool verticalDomination = Mathf.Abs(verticalPolarity.y) > Mathf.Abs(horizontalPolarity.y);

		//String compare isn't great in the networking area, but we should check to see if this breaks anything.
		string attackSide = string.Empty;
		if (verticalDomination) {
			if (verticalDirection) {
				attackSide = FRONT_DIRECTION;
			}
			else {
				attackSide = BACK_DIRECTION;
			}
		}
		else if (horizontalDirection) {
			attackSide = LEFT_DIRECTION;
		}
		else {
			attackSide = RIGHT_DIRECTION;
		}
		
		return attackSide;
	}
	
	/// <summary>
	/// Unsubscribing keeps these components from calling into this object after it is destroyed.
	/// </summary>
	private void OnDestroy() {
		if (_damageReceiver != null) {
			_damageReceiver.OnDamage -= HandleOnDamage;
		}
		
		if (_playerHealth != null) {
			_playerHealth.OnHeal -= HandleOnHeal;
		}
	}
}
