using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Monitors a character's helth and provides events.
/// </summary>
[RequireComponent(typeof(DamageReceiver))]
public class Health : MonoBehaviour
{
	/// <summary>
	/// Fired when health changes for any reason
	/// </summary>
	public event Action<Health> HealthChanged;

	/// <summary>
	/// Fired when health is increased
	/// </summary>
	public event Action<Health> OnHeal;
    
	/// <summary>
	/// Fired when regen amount is increased
	/// </summary>
	public event Action<Health> OnRegen;

	/// <summary>
	/// Fired when health is 0 or less
	/// </summary>
	public event Action<DamageInfo> OnDeath;

	/// <summary>
	/// Fired when health is remotely damaged
	/// </summary>
	public event Action<Health, float, bool> OnDamage;

	/// <summary>
    /// The health bar prefab.
    /// </summary>
	[SerializeField] GameObject _healthBarPrefab;

    /// <summary>
    /// Null until Init runs, and MaxHealth, CurrentHealth and IsAlive all read it, so none of them
    /// can be used before Init.
    /// </summary>
    public ModifiableAttribute ModifiableHealth{get; private set;}

	/// <summary>
	/// Current health.
	/// </summary>
	[SerializeField] float _currentHealth = 100;

	/// <summary>
	/// Current health.
	/// </summary>
	public float CurrentHealth
	{
		get
		{
            // The read writes the clamped value back, so lowering max health also lowers stored
            // current health the next time it is read.
            _currentHealth = Mathf.Min(_currentHealth, MaxHealth);

			return _currentHealth;
		}
		private set
		{
            // Clamped to MaxHealth only, not to zero. Reaching full health wipes the attacker and
            // damage history, so kill credit resets after a full recovery.
            _currentHealth = Mathf.Min(value, MaxHealth);

            if (_currentHealth >= MaxHealth)
            {
                _attackerHistory.Clear();
                _damageHistory.Clear();
            }
		}
	}

	/// <summary>
	/// Initial health.
	/// </summary>
	[SerializeField] float _maxHealth = 100;

	/// <summary>
	/// Max health.
	/// </summary>
	public float MaxHealth
	{
		get 
		{
			return ModifiableHealth.ModifiedValue;
		}
		private set
		{
			ModifiableHealth.BaseValue = value;
		}
	}
	/// <summary>
	/// <c>true</c> if is alive; otherwise, <c>false</c>.
	/// </summary>
	public bool IsAlive
	{
		get 
		{
			return CurrentHealth > 0;
		}
	}
	private bool _isInvincible;
	/// <summary>
	/// If true, will not take any damage
	/// </summary>
	/// <value><c>true</c> if is invincible; otherwise, <c>false</c>.</value>
	public bool IsInvincible
	{
		get
		{
			return _isInvincible;
		}
		set
		{
			_isInvincible = value;
		}
	}

	/// <summary>
    /// The player health bar.
    /// </summary>
    HealthBar _healthBar;

	/// <summary>
    /// The damage receiver.
    /// </summary>
    [SerializeField] DamageReceiver _damageReceiver;

	/// <summary>
    /// Indicates if this object has died yet or not.
    /// </summary>
    bool _hasDied = false;
	public DamageReceiver HealthDamageReceiver { get { return _damageReceiver; } }

	/// <summary>
	/// The photon view.
	/// </summary>
	[SerializeField] PhotonView _photonView;

    /// <summary>
    /// Incoming damage is multiplied by its modified value. A value of 0.5 turns a 40 damage hit
    /// into 20.
    /// </summary>
    ModifiableAttribute _protectionModifier;

    /// <summary>
    /// True while applying damage already reduced by the owner's protection
    /// </summary>
    bool _skipProtection = false;
	/// <summary>
	/// 1-0 damage percentage to apply to damage on this player
	/// </summary>
    public ModifiableAttribute ProtectionModifier { get { return _protectionModifier; } }

	/// <summary>
	/// List of DamageTypes this object is immune to
	/// </summary>
	public Dictionary<Enums.DamageElement, int> DamageTypeImmunities { get; set; }

	/// <summary>
	/// UpdateRemoteHealth casts the received int back to this enum, so the numeric values must stay
	/// the same on every peer.
	/// </summary>
	enum HealthOperation
	{
		Heal = 0,
		Damage,
        SetHealth
	}

    /// <summary>
    /// The clip to play when this character receives a kill.
    /// </summary>
    [SerializeField] AudioClip _recieveKillCoins;

    public ModifiableAttribute HealthRegen{get;set;}

    /// <summary>
    /// Seconds between each health regen tick
    /// </summary>
    const float SECONDS_BETWEEN_HEALTH_REGEN = .5f;

    /// <summary>
    /// Ordered oldest to newest with no duplicates. The last entry gets the kill credit.
    /// </summary>
    List<int> _attackerHistory;
    /// <summary>
    /// Total damage dealt per attacker id since the last time health was full.
    /// </summary>
    Dictionary<int, float> _damageHistory;

    /// <summary>
    /// The name of the rpc to use for handling death remotely
    /// </summary>
    private const string ON_DEATH_RPC = "OnDeathRPC";
	
	/// <summary>
	/// distance to offset damage text of this collider
	/// </summary>
	float _damageTextYOffset = 0f;
	/// <summary>
	/// The name of the prefab to use for combat text
	/// </summary>
	private const string DAMAGE_TEXT_PREFAB_NAME = "GUI/Prefabs/DamageText";

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
        HealthRegen = new ModifiableAttribute(0);
        _attackerHistory = new List<int>();
        _damageHistory = new Dictionary<int, float>();
		// An inspector reference wins; otherwise the component on this object is used.
		// RequireComponent keeps the subscription below from dereferencing null.
		_damageReceiver = _damageReceiver != null ? _damageReceiver : GetComponent<DamageReceiver>();
		_photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();
        _protectionModifier = new ModifiableAttribute(0);
       
		_damageReceiver.OnDamage += DoDamage;

		if(_damageReceiver != null && _damageReceiver.GetComponent<Collider>() != null)
		{
			// Collider height, used to lift damage text above the object.
			_damageTextYOffset = _damageReceiver.GetComponent<Collider>().bounds.size.y;
		}

		DamageTypeImmunities = new Dictionary<Enums.DamageElement, int>();

		// Must run after the PhotonView lookup, because SetupHealthBar reads isMine.
		SetupHealthBar();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		Enums.DamageElement[] elementTypes = (Enums.DamageElement[])Enum.GetValues(typeof(Enums.DamageElement));

		foreach(Enums.DamageElement damageElement in elementTypes)
		{
			// Every element starts at 0, meaning not immune. Add throws on an existing key, so
			// nothing may add entries before Start.
			DamageTypeImmunities.Add(damageElement, 0);
		}
	}

	/// <summary>
	/// Setups the health bar.
	/// </summary>
	void SetupHealthBar()
	{
		// Floating bars are only made for objects not owned by this client and that have a
		// collider.
		if(_healthBarPrefab != null && GetComponent<Collider>() != null && !_photonView.isMine)
		{
			//Creates an instance of the player health bar prefab.
			Vector3 healthBarSpawnPosition = transform.position;
            healthBarSpawnPosition.y += GetComponent<Collider>().bounds.size.y;
            GameObject healthBarObject = Instantiate(_healthBarPrefab, healthBarSpawnPosition, Quaternion.identity) as GameObject;
			healthBarObject.transform.parent = transform;

			HealthBar healthBar = healthBarObject.GetComponent<HealthBar>();
			
			if(healthBar != null)
			{
				_healthBar = healthBar;
			}
		}
	}

    public void MakeVisible(bool state)
    {
        if(_healthBar != null)
        {
            _healthBar.MakeVisible( state);
        }
    }

    /// <summary>
    /// Heals the object by the given amount.
    /// </summary>
    /// <param name="healAmount">Heal amount.</param>
    public void Heal(float healAmount, bool canRevive = false)
    {
        // Does nothing at full health, and does nothing on a dead object unless canRevive is set.
        if (CurrentHealth >= MaxHealth || (!IsAlive && !canRevive))
        {
            return;
        }

        // The stored value is capped, but the full requested amount is still broadcast. Healing 25
        // at 90 of 100 stores 100 and sends 25, which the receiver caps as well.
        CurrentHealth += healAmount;

        if (OnHeal != null)
        {
            OnHeal(this);
        }

        if (IsAlive)
        {
			// Re-arms the death event only when health is back above zero.
			_hasDied = false;
        }

        UpdateHealth(HealthOperation.Heal, new Hashtable { { 0, healAmount } });
    }
    public void Init( float maxHealth, float currentHealth, float regen = 0)
	{
	    // Init is allowed only once; a second call logs a warning and changes nothing.
	    if (ModifiableHealth == null)
	    {
	        ModifiableHealth = new ModifiableAttribute(0);
	        ModifiableHealth.BaseValue = _maxHealth;

	        // The max must be set before current health, because the setter clamps against
	        // MaxHealth.
	        MaxHealth = maxHealth;
	        CurrentHealth = currentHealth;
	        HealthRegen.BaseValue = regen;
	    }
	    else
	    {
	        Debug.LogWarning("Initializing health twice. this is not allowed");
	    }
	}

    /// <summary>
    /// Updates the value remotely and modifies the healthbar.
    /// </summary>
    /// <param name="operation"></param>
    /// <param name="parameters"></param>
    [PunRPC]
    void UpdateRemoteHealth(int operation, Hashtable parameters)
    {
        HealthOperation healthOperation = (HealthOperation)operation;

        switch (healthOperation)
        {
            case HealthOperation.Heal:
                Heal((float)parameters[0], true);
                break;
            case HealthOperation.Damage:
                // Damage from the owner has already been reduced by protection, so the flag stops
                // it being reduced twice.
                _skipProtection = true;
                // These keys and casts must match the Hashtable built in DoDamage. Enum values
                // travel as ints.
                DoDamage((int)parameters[0], (int)parameters[1], (float)parameters[2], (Enums.DamageElement)(int)parameters[3], (bool)parameters[4], (Enums.DamageType)(int)parameters[5], (string)parameters[6]);
                _skipProtection = false;
                break;
            case HealthOperation.SetHealth:
                // Max is applied before current, so current health is clamped against the new max.
                MaxHealth = (float)parameters[0];
                CurrentHealth = (float)parameters[1];
                break;
            default:
                Logger.Debug("Unknown operation type: " + operation + " type: " + healthOperation);
                break;
        }

        if(_healthBar != null)
        {
            _healthBar.UpdateHealthBar(CurrentHealth, MaxHealth);
        }
    }

    /// <summary>
    /// Updates the health locally and across the network.
    /// </summary>
    /// <param name="operation"></param>
    void UpdateHealth(HealthOperation operation, Hashtable parameters)
    {
        // Only the owner broadcasts. Receivers are not owners, so replaying an operation never
        // sends it on again.
        if (_photonView != null && _photonView.isMine)
        {
            _photonView.RPC("UpdateRemoteHealth", PhotonTargets.Others, operation, parameters);
        }

        if (_healthBar != null)
        {
            _healthBar.UpdateHealthBar(CurrentHealth, MaxHealth);
        }
    }

    /// <summary>
    /// Updates the health locally and across the network.
    /// </summary>
    public void UpdateHealth()
    {
        if (_photonView != null && _photonView.isMine)
        {
            _photonView.RPC("UpdateRemoteHealth", PhotonTargets.Others, HealthOperation.SetHealth, new Hashtable { { 0, MaxHealth }, { 1, CurrentHealth } });
        }
    }

	public void HealthUpdated()
	{
		if(HealthChanged != null)
		{
			HealthChanged(this);
		}
	}

    public float GetDamageHistory(int attackerId)
    {
        float damageTotal = 0.0f;
        // Returns 0 for an attacker with no recorded damage.
        _damageHistory.TryGetValue(attackerId, out damageTotal);
        return damageTotal;
    }

    /// <summary>
    /// Damage handler used when called by the DamageReceiver
    /// </summary>
    /// <param name="victimId"></param>
    /// <param name="attackerId"></param>
    /// <param name="damage"></param>
    /// <param name="damageElement"></param>
    /// <param name="isCrit"></param>
    /// <param name="damageType"></param>
    void DoDamage(int victimId, int attackerId, float damage, Enums.DamageElement damageElement, bool isCrit, Enums.DamageType damageType, string weaponLabel)
    {
        DoDamage(new DamageInfo()
        {
            AttackerId = attackerId,
            VictimId = victimId,
            DamageAmount = damage,
            ElementOfDamage = damageElement,
            IsCritical = isCrit,
            DamagingGameItemLabel = weaponLabel,
            TypeOfDamage = damageType
        });
    }

    /// <summary>
    /// The damage function
    /// </summary>
    /// <param name="info"></param>
    public void DoDamage(DamageInfo info)
    {
        // Suicide damage ignores invincibility.
        if (IsInvincible && info.TypeOfDamage != Enums.DamageType.BySuicide)
        {
            Logger.Debug(gameObject.name + " is invincible");
            return;
        }

        // An element blocks damage while its counter is above zero.
        if (DamageTypeImmunities.ContainsKey(info.ElementOfDamage) && DamageTypeImmunities[info.ElementOfDamage] > 0)
        {
            Logger.Debug(gameObject.name + " is immune to damage type: " + info.ElementOfDamage);
            return;
        }

        if (!_skipProtection)
        {
            info.DamageAmount *= _protectionModifier.ModifiedValue;
        }

        // A dead object takes no damage and sends nothing, but still reaches the death check
        // below.
        if (IsAlive)
        {
            var localPlayerId = GameObjectManager.Instance.LocalPlayerComponent != null ? GameObjectManager.Instance.LocalPlayerComponent.OwnerId : -1;
            // Hits from this client's local player, and attackers without a network id above -1,
            // are not recorded.
            if (info.AttackerId != localPlayerId)
            {
                if (IdManager.Instance.GetPlayerNetworkId(info.AttackerId) > -1)
                {
                    if (_attackerHistory.Contains(info.AttackerId))
                    {
                        // Moving the attacker to the end keeps the most recent attacker last.
                        _attackerHistory.Remove(info.AttackerId);
                    }
                    _attackerHistory.Add(info.AttackerId);

                    if (!_damageHistory.ContainsKey(info.AttackerId))
                    {
                        _damageHistory.Add(info.AttackerId, 0.0f);
                    }
                    _damageHistory[info.AttackerId] += info.DamageAmount;
                }
            }

            // Writes the field directly, skipping the setter's clamp and history reset. Health can
            // go below zero until death sets it to 0.
            _currentHealth -= info.DamageAmount;

            // The hit marker shows only when the local player dealt the hit and this is not the
            // local player's own object.
            bool isVictimButNotOwner = (GameObjectManager.Instance.LocalPlayerId != _damageReceiver.OwnerId) || (gameObject != GameObjectManager.Instance.LocalPlayer);
            bool isAttacker = (info.AttackerId == GameObjectManager.Instance.LocalPlayerId);
            if (isVictimButNotOwner && isAttacker)
            {
                HudManager.Instance.ShowHitMarker(Enums.LocalPlayerType.PlayerOne, info.IsCritical);
            }

            // Sends the amount after protection, which is why the receiving side skips protection.
            UpdateHealth(HealthOperation.Damage, new Hashtable {
            { 0, info.VictimId },
            { 1, info.AttackerId },
            { 2, info.DamageAmount },
            { 3, info.ElementOfDamage },
			{ 4, info.IsCritical },
            { 5, info.TypeOfDamage },
            { 6, info.DamagingGameItemLabel } }
            );

            if (OnDamage != null)
            {
                OnDamage(this, info.DamageAmount, info.IsCritical);
            }
        }

        // _hasDied ensures death is handled once per life. Heal, Regen and RestoreFullHealth clear
        // it.
        if (!IsAlive && !_hasDied)
        {
            _hasDied = true;
            _currentHealth = 0;
			// Death clears all immunities and invincibility.
			ResetDamageTypeImmunities();
			_isInvincible = false;

            if (GameObjectManager.Instance.LocalPlayerId == info.AttackerId && _recieveKillCoins != null)
            {
                // play audio if you are the attacker
                AudioManager.Instance.PlayAudioClip(_recieveKillCoins, 1f);
            }
            
            // If gameObject has a photon view, call OnDeathRPC remotely
            if (_photonView != null)
            {
                // Only the owner announces death. Copies on other clients wait for this RPC
                // instead of raising OnDeath from their own damage replay.
                if (_photonView.isMine)
                {
                    if (_attackerHistory.Count > 0)
                    {
                        // Kill credit goes to the most recent recorded attacker, which may differ
                        // from whoever dealt the final hit.
                        info.AttackerId = _attackerHistory[_attackerHistory.Count - 1];
                    }
                    _photonView.RPC(ON_DEATH_RPC, PhotonTargets.Others, info.VictimId, info.AttackerId, (int)info.ElementOfDamage, (int)info.TypeOfDamage, info.DamagingGameItemLabel);
                    // Invoked directly as well, because PhotonTargets.Others excludes the sender.
                    OnDeathRPC(info.VictimId, info.AttackerId, (int)info.ElementOfDamage, (int)info.TypeOfDamage, info.DamagingGameItemLabel);
                }
            }
            // Otherwise, call OnDeathRPC locally
            else
            {
                if(_attackerHistory.Count > 0)
                {
                    info.AttackerId = _attackerHistory[_attackerHistory.Count - 1];
                }
                OnDeathRPC(info.VictimId, info.AttackerId, (int)info.ElementOfDamage, (int)info.TypeOfDamage, info.DamagingGameItemLabel);
            }
        }
    }

	void ResetDamageTypeImmunities()
	{
		// Keys are copied first so the dictionary is not changed while its live key collection is
		// being enumerated.
		var keys = DamageTypeImmunities.Keys.ToList();

		foreach(Enums.DamageElement damageElement in keys)
		{
			DamageTypeImmunities[damageElement] = 0;
		}
	}

    /// <summary>
    /// Starts the coroutine that regenerates health over time
    /// </summary>
    public void StartHealthRegenOverTime()
    {
        StartCoroutine(HealthRegenOverTimeRoutine());
    }

    /// <summary>
    /// Coroutine to regenerate health
    /// </summary>
    /// <returns></returns>
    IEnumerator HealthRegenOverTimeRoutine()
    {
        // Regen waits for the match to start, then another second.
        while (!BBLGameManager.Instance.MatchHasStarted)
        {
            yield return null;
        }
       
		//If the health regen modified value is 0 or less, break out of the method so we aren't wasting cycles.
        yield return new WaitForSeconds(1.0f);
		
        // The rate is checked only once. If it is raised from 0 later, this routine has already
        // ended. Each StartHealthRegenOverTime call starts another routine.
        if (HealthRegen.ModifiedValue <= 0)
        {
            yield break;
        }

        while (true) 
		{  
            yield return new WaitForSeconds(SECONDS_BETWEEN_HEALTH_REGEN);
            // Per-tick amount is the rate per second times the tick length. A rate of 4 gives 2
            // health every 0.5 s.
            Regen(HealthRegen.ModifiedValue * SECONDS_BETWEEN_HEALTH_REGEN);
		}
    }

    /// <summary>
    /// Regenerates health by the given amount
    /// </summary>
    /// <param name="regenAmount"></param>
    void Regen(float regenAmount)
    {
        // Regen never revives a dead object.
        if (CurrentHealth >= MaxHealth || !IsAlive)
        {
            return;
        }

        CurrentHealth += regenAmount;
        if (OnRegen != null)
        {
            OnRegen(this);
        }

        if (IsAlive)
        {
            _hasDied = false;
        }

        // Broadcast as a Heal operation, which receivers apply with canRevive set.
        UpdateHealth(HealthOperation.Heal, new Hashtable { { 0, regenAmount } });
    }
    
    /// <summary>
    /// Restores to full health locally and across the network
    /// </summary>
    public void RestoreFullHealth()
    {
        // Going through the setter also clears the attacker and damage history.
        CurrentHealth = MaxHealth;

        if (IsAlive)
        {
            _hasDied = false;
        }

        UpdateHealth();
    }

	/// <summary>
	/// Runs on every peer: locally on the owner, and through the RPC elsewhere.
	/// </summary>
	[PunRPC]
	void OnDeathRPC(int victimId, int attackerId, int element, int damageType, string gameItemId)
	{
		if(OnDeath != null)
		{
			OnDeath(new DamageInfo(){VictimId = victimId, AttackerId = attackerId, ElementOfDamage = (Enums.DamageElement) element, DamagingGameItemLabel = gameItemId, TypeOfDamage = (Enums.DamageType) damageType});
		}
	}
}
