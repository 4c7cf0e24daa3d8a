using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Kill feed plate module.
/// </summary>
public class KillFeedPlate : MonoBehaviour {
	
	[SerializeField] private Image _background;				// Plate's background image
	[SerializeField] private Text _killerText;				// Plate's killer's name
	[SerializeField] private Text _victimText;				// Plate's victim's name
	[SerializeField] private Image _deathTypeImage;			// Plate's image corresponding to the weapon used to kill the victim
	[SerializeField] private float _fadeInDuration = 0.2f;	// Duration that it takes the plate to completely fade in
	[SerializeField] private float _fadeOutDuration = 0.3f;	// Duration that it takes the plate to completely fade out
	[SerializeField] private Sprite _suicideSprite;			// Sprite that is used when a enemy kills the player

	[SerializeField] private float _duration = 3.0f;		// Duration that the plate is shown on screen for
	private float _timer;									// Timer used to internally determine plate activation states
	private System.Action _onDisableCallback;				// Callback to be used when plate is disabled

	/// <summary>
	/// Gets the last information that was updated to the plate
	/// </summary>
	/// <value>The information.</value>
	public DamageInfo Info { get; private set; }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="KillFeedPlate"/> is active.
	/// </summary>
	/// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
	public bool IsActive { get; private set; }

	/// <summary>
	/// Initializes the specified onDisableCallback to be used when the plate is deactivated.
	/// </summary>
	/// <param name="onDisableCallback">On disable callback.</param>
	public void Init(System.Action onDisableCallback) {
		_onDisableCallback = onDisableCallback;
	}
	
	/// <summary>
	/// Populates the plate with new information.
	/// </summary>
	/// <param name="info">Damage info associated with the new kill.</param>
	public void Populate(DamageInfo info) {
		// Resetting the timer restarts the visible time, so each new kill gets the full _duration.
		_timer = 0; 
		Info = info;
		Identification attackerId = IdManager.Instance.GetId(info.AttackerId);
		Identification victimId = IdManager.Instance.GetId(info.VictimId);

		// Any damage type outside these four throws before the fade starts, so the plate stays
		// hidden.
		switch(info.TypeOfDamage) {
		case Enums.DamageType.ByAbility:
			if(victimId != null && attackerId != null) {
				_killerText.text = attackerId.Name;
				_victimText.text = victimId.Name;

				// Lookup the sprite to use based on the label
				AbilityProfile abilityProfile = ProfileManager.Instance.GetAbilityProfile(info.DamagingGameItemLabel);
				// With no matching profile the icon keeps its previous sprite.
				if(abilityProfile != null) {
					_deathTypeImage.sprite = ObmeLorResources.Instance.Load<Sprite>(abilityProfile.GetIconPath());
				}
			}
			break;
		case Enums.DamageType.ByWeapon:
			if (victimId != null && attackerId != null) {
				_killerText.text = attackerId.Name;
				_victimText.text = victimId.Name;

				// Lookup the sprite to use based on the label
				WeaponProfile weaponProfile = ProfileManager.Instance.GetWeaponProfile(info.DamagingGameItemLabel);
				if(weaponProfile != null) {
					_deathTypeImage.sprite = ObmeLorResources.Instance.Load<Sprite>(weaponProfile.GetIconPath());
				}
			}
			break;
		case Enums.DamageType.BySuicide:
			// Suicide checks only the attacker and shows the fixed suicide sprite with an empty
			// victim name.
			if(attackerId != null) {
				_killerText.text = attackerId.Name;
				_victimText.text = string.Empty;
				_deathTypeImage.sprite = _suicideSprite;
			}
			break;
		case Enums.DamageType.ByMeleeWeapon:
			if (victimId != null && attackerId != null) {
				_killerText.text = attackerId.Name;
				_victimText.text = victimId.Name;

				// Lookup the sprite to use based on the label
				MeleeWeaponProfile weaponProfile = ProfileManager.Instance.GetMeleeWeaponProfile(info.DamagingGameItemLabel);
				if (weaponProfile != null) {
					_deathTypeImage.sprite = ObmeLorResources.Instance.Load<Sprite>(weaponProfile.GetIconPath());
				}
			}
			break;
		default:
			throw new System.NotImplementedException("Type not implemented: " + info.TypeOfDamage);
		}
		StopAllCoroutines();
		StartCoroutine(ShowFadeEffect());
	}

	/// <summary>
	/// Fades out the plate and deactivates it.
	/// </summary>
	/// <param name="duration">Duration that the user wants to wait before the fade presses.</param>
	public void FadeOut(float duration = 0) {
		// IsActive drops at once while the visuals are still fading, so KillFeed may reuse the
		// plate during the fade.
		IsActive = false;
		// The fade-out follows Time.timeScale, whereas the fade-in ignores it.
		_background.CrossFadeAlpha(0.0f, _fadeOutDuration, false);
		_killerText.CrossFadeAlpha(0.0f, _fadeOutDuration, false);
		_victimText.CrossFadeAlpha(0.0f, _fadeOutDuration, false);
		_deathTypeImage.CrossFadeAlpha(0.0f, _fadeOutDuration, false);
	}

	/// <summary>
	/// Unity awake
	/// </summary>
	private void Awake() {

		// By default the plate is invisible and inactive
		FadeOut();
	}
	
	/// <summary>
	/// Abstracts the fade effect sequence of showing the plate.
	/// </summary>
	/// <returns>The fade effect.</returns>
	private IEnumerator ShowFadeEffect() {
		IsActive = true;
		// The background stops at 0.6 alpha so it stays partly see-through behind the names.
		_background.CrossFadeAlpha(0.6f, _fadeInDuration, true);
		_killerText.CrossFadeAlpha(1.0f, _fadeInDuration, true);
		_victimText.CrossFadeAlpha(1.0f, _fadeInDuration, true);
		_deathTypeImage.CrossFadeAlpha(1.0f, _fadeInDuration, true);

		// Wait for duration
		while(_timer < _duration) {
			// Uses scaled deltaTime, so the shown time stretches when Time.timeScale is below 1.
			_timer += Time.deltaTime;
			yield return null;
		}

		// Fade out
		FadeOut(_fadeOutDuration);

		// Invoke on disable callback
		if(_onDisableCallback != null) {
			// Runs after FadeOut so IsActive is already false when KillFeed reorganizes; swapping
			// the order would leave both plates looking active.
			_onDisableCallback();
		}
	}
}
