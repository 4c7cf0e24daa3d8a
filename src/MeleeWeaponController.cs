using System;
using UnityEngine;

public class MeleeWeaponController : MonoBehaviour
{
    /// <summary>
    /// Profile equipped in Awake, before any other profile can be chosen.
    /// </summary>
    private const string DEFAULT_MELEE_PROFILE = "meleeWeapon";

	/// <summary>
	/// The game object associates with this weapon
	/// </summary>
	GameObject _weaponModel;
	
	/// <summary>
	/// The damage dealers on this weapon
	/// </summary>
	DamageDealer[] _damageDealers;
	
	public event Action OnFinishedMelee;

	/// <summary>
	/// Id of the player using this weapon
	/// </summary>
	int _playerId;
	public int PlayerId 
	{ 
		get
		{ 
			return _playerId; 
		}
		set
		{
			// Only a changed id is pushed to the current damage dealers.
			if(_playerId != value)
			{
				_playerId = value;
				
				if(_damageDealers != null)
				{
					foreach(DamageDealer damageDealer in _damageDealers)
					{
						if(damageDealer != null)
						{
							damageDealer.OwnerId = _playerId;	
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Indicates if the player has melee'd and is waiting for the melee anim to finish
	/// </summary>
	bool _isMeleeing = false;
	public bool IsMeleeing { get { return _isMeleeing; } }

    /// <summary>
    /// Game item id of the weapon
    /// </summary>
    public string Label { get; set; }

    /// <summary>
    /// Timestamp of the last time the player melee'd
    /// </summary>
    float _lastMeleeAttack;

	Transform _baseTransform;
    public Transform BaseTransform 
    { 
        get
        {
            return _baseTransform;
        }
        set
        {
            // On change, the model is re-parented and snapped to the new transform's origin.
            if(_baseTransform != value)
            {
                _baseTransform = value;

                if(_weaponModel != null)
                {
                    _weaponModel.transform.parent = _baseTransform;
                    _weaponModel.transform.localPosition = Vector3.zero;
                    _weaponModel.transform.localRotation = Quaternion.identity;
                }
            }
        }
    }
    public string WeaponName { get; set; }
    public float AttackDuration { get; set; }
    public float ActivationDelay { get; set; }
    public ModifiableAttribute Damage { get; set; }
    public Enums.DamageElement WeaponDamageType { get; set; }
    public Enums.AnimationType MeleeAnimationType { get; set; }

    public bool HasMeleeWeaponEquipped { get; private set; }

    private void Awake()
    {
        // Must exist before the Equip call below, which sets its base value.
        Damage = new ModifiableAttribute(0);
        HasMeleeWeaponEquipped = false;

        //Equip the default melee profile.
        Equip(ProfileManager.Instance.GetMeleeWeaponProfile(DEFAULT_MELEE_PROFILE));
    }

	/// <summary>
	/// Activates the weapon for a melee attack
	/// </summary>
	public void Use()
	{
        // Looked up by the label from the last Equip. A model is only created when none exists.
        MeleeWeaponProfile meleeWeaponProfile = ProfileManager.Instance.GetMeleeWeaponProfile(Label);

        if(_weaponModel == null && meleeWeaponProfile != null)
        {
            _weaponModel = GameObjectManager.Instance.CreateWeapon(meleeWeaponProfile);
        }

        if (_damageDealers != null)
        {
            foreach (DamageDealer damageDealer in _damageDealers)
            {
                // Refreshed on every use, so damage modifiers added after equipping take effect.
                damageDealer.Damage = Damage.ModifiedValue;
                damageDealer.OwnerId = _playerId;
                damageDealer.DamagingItemProfileLabel = Label;
            }
        }

		_lastMeleeAttack = Time.time;
		_weaponModel.SetActive(true);	
		_isMeleeing = true;
	}

	/// <summary>
    /// Equip this weapon with the given profile
	/// </summary>
    /// <param name="profile"></param>
    public bool Equip(MeleeWeaponProfile profile)
    {
        WeaponName = profile.WeaponName;
        Label = profile.GameItemId;
        AttackDuration = profile.AttackDuration;
        ActivationDelay = profile.ActivationDelay;
        Damage.BaseValue = profile.Damage;
        WeaponDamageType = profile.WeaponDamageType;
        MeleeAnimationType = profile.MeleeAnimationType;
		
		// BaseTransform may still be null, for example during Awake. The model then stays
		// unparented until the BaseTransform setter re-parents it.
		_weaponModel = GameObjectManager.Instance.CreateWeapon(profile);
        _weaponModel.transform.parent = BaseTransform;
        _weaponModel.transform.localPosition = Vector3.zero;
        _weaponModel.transform.localRotation = Quaternion.identity;

        _damageDealers = _weaponModel.GetComponents<DamageDealer>();
        if (_damageDealers.Length <= 0)
        {
            // Dealers on the root object win; children are searched only when the root has none.
            _damageDealers = _weaponModel.GetComponentsInChildren<DamageDealer>();
            if (_damageDealers.Length <= 0)
            {
                Logger.Error("MeleeWeaponController.cs, Equip(MeleeWeaponProfile): " +
					"Equipped melee weapon does not have a DamageDealer component: " + _weaponModel.name);
                // On failure, the profile fields are already overwritten with the new profile, yet
                // Equip returns false and the model stays hidden.
                _weaponModel.SetActive(false);
                HasMeleeWeaponEquipped = false;
                return false;
            }
        }

        foreach (DamageDealer damageDealer in _damageDealers)
        {
			damageDealer.Damage = Damage.ModifiedValue;
			damageDealer.OwnerId = _playerId;
            damageDealer.DamagingItemProfileLabel = Label;
        }

        // The model stays hidden until Use.
        _weaponModel.SetActive(false);

        HasMeleeWeaponEquipped = true;

        return true;
    }

    /// <summary>
    /// Unity update, called once per frame
    /// </summary>
    private void Update()
    {
        // check for melee duration end
        if(_isMeleeing && (_lastMeleeAttack + AttackDuration) < Time.time)
        {
            // player melee has ended
            _isMeleeing = false;
			// Runs on the first frame after AttackDuration has passed. Used at 10.0 with a
			// duration of 0.6, the model hides on the first frame after 10.6.
			_weaponModel.SetActive(false);

            // call the delegate
            if (OnFinishedMelee != null)
            {
                OnFinishedMelee();
            }
        }
    }
}
