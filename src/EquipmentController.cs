/*
 * Drives a networked player's ranged weapon, melee weapon and abilities each frame from input, and
 * keeps a list of picked-up weapons with saved ammo and reload progress for each slot. Pick-up,
 * equip and melee actions run locally and are also sent to other clients as Photon RPCs of the
 * same names, so each client reaches the same weapon setup. Update calls MainControl, which routes
 * taunt, weapon and ability input while no melee attack is in progress. A switch saves the current
 * slot, advances the index and re-equips, and WeaponController's equip event restores that slot's
 * saved state and animations. Weapon input stays disabled from Awake until Player reports setup
 * complete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///   Script to control the player's weaponry.
/// </summary>
[RequireComponent(typeof (Health))]
[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(Player))]
public class EquipmentController : MonoBehaviour
{
    /// <summary>
    /// Minimum seconds between two successful SwitchWeapon calls, compared against
    /// _lastWeaponSwitchTime using Time.time.
    /// </summary>
    public const float WEAPON_SWAP_WAIT = 0.5f;
    /// <summary>
    /// LoadCurrentWeaponState replays the looping reload animation only when more than this many
    /// seconds of reload remain; otherwise it just cross-fades to the reload-out clip.
    /// </summary>
    public const float MIN_RELOAD_TIME = 1.25f;

    /// <summary>
    /// Name of the RPC called when a player tries to equip a weapon
    /// </summary>
    private const string EQUIP_WEAPON_RPC = "EquipWeaponRPC";

    /// <summary>
    /// Name of the RPC called when a player tries to pickup a weapon
    /// </summary>
    private const string PICKUP_WEAPON_RPC = "PickUpWeaponRPC";

    /// <summary>
    /// Name of the RPC called when a player tries to pickup a melee weapon
    /// </summary>
    private const string PICKUP_MELEE_RPC = "PickUpMeleeWeaponRPC";

    /// <summary>
    /// Name of the RPC called when a player attack with a melee weapon.
    /// </summary>
    private const string USE_MELEE_WEAPON_RPC = "UseMeleeWeaponRPC";

    /// <summary>
    /// Name of the RPC called when a player use the team speak item.
    /// </summary>
    private const string TEAM_SPEAK_RPC = "TeamSpeakRPC";

    /// <summary>
    /// Name of the ability controller prefab
    /// </summary>
    private const string ABILITY_CONTROLLER_PREFAB = "AbilityController";

    /// <summary>
    /// Can be set in the inspector; Awake falls back to a WeaponController on the same object when
    /// it is left empty.
    /// </summary>
    [SerializeField]
    private WeaponController _weaponController;

    /// <summary>
    /// Overwritten in Awake by CreateAbilityController, which instantiates a new controller from a
    /// loaded prefab.
    /// </summary>
    [SerializeField]
    private AbilityController _abilityController;
    /// <summary>
    /// Added as a new component in Awake rather than assigned in the inspector.
    /// </summary>
    private MeleeWeaponController _meleeWeaponController;

    /// <summary>
    /// Event called when the player switches weapons.
    /// </summary>
    public event Action OnWeaponSwitch;

    /// <summary>
    /// Taken from the Player once setup completes and null before that, which is why the animation
    /// helpers below check it before use.
    /// </summary>
    private AnimationComponent _animationComponent;

    /// <summary>
    /// Resolved in Start; while it is null, Update skips all input and only releases the trigger.
    /// </summary>
    private InputStrategyBase _inputStrategy;

    private PhotonView _photonView;

    private Health _health;

    private Player _player;

    /// <summary>
    /// ID of the player this script is managing
    /// </summary>
    public int PlayerId { get; set; }

    /// <summary>
    /// Current weapon state
    /// </summary>
    public Enums.WeaponStateType State { get; set; }

    /// <summary>
    /// Property to block the melee attack
    /// </summary>
    public bool MeleeDisabled { get; set; }

    /// <summary>
    /// Property to block the main weapon attack
    /// </summary>
    public bool WeaponDisabled { get; set; }

    /// <summary>
    /// Sets whether or not to disable abilities
    /// </summary>
    public bool AbilitiesDisabled { get; set; }

    /// <summary>
    /// Sets whether or not to disable reloading of the currently equipped weapon
    /// </summary>
    public bool ReloadDisabled { get; set; }

    /// <summary>
    /// Sets whether or not to disable switching to a different weapon
    /// </summary>
    public bool SwitchWeaponDisabled { get; set; }

    /// <summary>
    /// List of weapons that the player has picked up
    /// </summary>
    private List<WeaponProfile> _weaponInventory = new List<WeaponProfile>();

    /// <summary>
    /// Index of the weapon in _weaponInventory that is currently being used
    /// </summary>
    private int _weaponIndex;

    /// <summary>
    /// Time.time of the last EquipWeapon() call, used with WEAPON_SWAP_WAIT to throttle switching.
    /// </summary>
    private float _lastWeaponSwitchTime;

    /// <summary>
    /// Snapshot of one weapon slot taken when leaving it, so ammo and partial reload progress
    /// survive a switch or a melee attack.
    /// </summary>
    private class EquipmentSaveState
    {
        public int CurrentAmmo { get; set; }
        public Enums.WeaponStateType CurrentWeaponState { get; set; }
        /// <summary>
        /// Seconds of reload already done when the state was saved; LoadCurrentWeaponState
        /// subtracts it from ReloadTime to get the time left.
        /// </summary>
        public float ReloadOffSetTime { get; set; }
        public bool AmmoIsFull { get; set; }
    }

    /// <summary>
    /// Keyed by index in _weaponInventory, not by weapon; replaced with an empty dictionary on
    /// death.
    /// </summary>
    private Dictionary<int, EquipmentSaveState> _equipmentSaveStates;

    /// <summary>
    /// Current runtime <see cref="WeaponController"/> component.
    /// </summary>
    public WeaponController CurrentWeapon { get { return _weaponController; } }

    /// <summary>
    /// Current runtime <see cref="MeleeWeaponController"/> component.
    /// </summary>
    public MeleeWeaponController CurrentMeleeWeapon { get { return _meleeWeaponController; } }

    public AbilityController AbilityController { get { return _abilityController; } }

    #region weapon
    /// <summary>
    ///   Pick Up a weapon that the player has.
    /// </summary>
    public void PickUp(WeaponProfile weaponProfile)
    {
        // A null profile is ignored without logging.
        if (weaponProfile != null)
        {
            // Other clients receive the same pick-up by item id, while the direct call below
            // applies it here at once instead of waiting for the network.
            PhotonNetwork.RPC(_photonView, PICKUP_WEAPON_RPC, PhotonTargets.Others, false, weaponProfile.GameItemId);
            PickUpWeaponRPC(weaponProfile.GameItemId);
        }
    }

    public void PickUp(MeleeWeaponProfile equipment)
    {
        if (equipment != null)
        {
            // Same pattern as the ranged pick-up; a melee pick-up equips the melee controller and
            // leaves _weaponInventory unchanged.
            PhotonNetwork.RPC(_photonView, PICKUP_MELEE_RPC, PhotonTargets.Others, false, equipment.GameItemId);
            PickUpMeleeWeaponRPC(equipment.GameItemId);
        }
    }

    /// <summary>
    /// Adds and equips the weapon on this client only, without sending an RPC.
    /// </summary>
    public void PickUpLocal(WeaponProfile weaponProfile)
    {
        if (weaponProfile != null)
        {
            PickUpWeaponRPC(weaponProfile.GameItemId);
        }
    }

    /// <summary>
    ///   Equip the player with said equipment.
    /// </summary>
    public void Equip(string weaponProfileName)
    {
        // Lookup by name; an unknown name is logged and nothing is equipped.
        WeaponProfile weaponProfile = ProfileManager.Instance.GetWeaponProfile(weaponProfileName);
        if (weaponProfile != null)
        {
            EquipWeapon(weaponProfile);
        }
        else
        {
            Logger.Error("Invalid weapon label: " + weaponProfileName);
        }
    }

    /// <summary>
    /// Re-equips the current weapon through WeaponController.
    /// </summary>
    public void HandlePespectiveChanged()
    {
        _weaponController.ReEquipWeapon();
    }

    /// <summary>
    ///   Does some logic to reset state on first and third person weapon on player respawn.
    /// </summary>
    public void HandlePlayerRespawned()
    {
       // WeaponController resets first, then the weapon at _weaponIndex is equipped again through
       // Equip, which requires it to be in the inventory.
       _weaponController.HandlePlayerRespawned();
        if(_weaponIndex >= _weaponInventory.Count)
        {
            Logger.Error("Weapon index for inventory was out of range");
        }
        else
        {
            var currentWeapon = _weaponInventory[_weaponIndex];
            if(currentWeapon == null)
            {
                Logger.Error("Weapon profile from inventory was null");
            }
            else
            {
                Equip(currentWeapon);
            }
        }
    }

    /// <summary>
    /// Only weapons already in _weaponInventory can be equipped; the match is by GameItemId, and
    /// the passed profile rather than the found one is what gets equipped.
    /// </summary>
    public void Equip(WeaponProfile equipment)
    {
        WeaponProfile weapon = _weaponInventory.Find(a => (a.GameItemId == equipment.GameItemId));
        if (weapon != null)
        {
            EquipWeapon(equipment);
        }
        else
        {
            Logger.Error("EquipmentController.cs, Equip(EntityProfile, EntityType): equipment not found in _weaponInventory. Perhaps you forgot to run it through PickUp?: " + equipment.GameItemId);
        }
    }
   
    public void UnEquipCurrentWeapon()
    {
        // The last remaining weapon cannot be dropped, so this method never empties the inventory.
        if (_weaponInventory.Count >= 2)
        {
            _weaponController.UnEquip();

            _weaponInventory.RemoveAt(_weaponIndex);
            // Save states are keyed by inventory index, not by weapon, so after RemoveAt the
            // saved states past the removed slot are shifted down along with their weapons.
            _equipmentSaveStates.Remove(_weaponIndex);
            var shiftedStates = new Dictionary<int, EquipmentSaveState>();
            foreach (var pair in _equipmentSaveStates)
            {
                // For example, removing slot 1 from saved states {0, 1, 2} deletes key 1 and moves
                // key 2 down to 1, leaving {0, 1}.
                shiftedStates.Add(pair.Key > _weaponIndex ? pair.Key - 1 : pair.Key, pair.Value);
            }
            _equipmentSaveStates = shiftedStates;

            // After a drop the last weapon in the list becomes the current index, but nothing is
            // equipped here.
            _weaponIndex = _weaponInventory.Count - 1;
        }
        else
        {
            Debug.LogWarning("Can't drop current weapon because it's de only available");
        }
    }

    /// <summary>
    ///   Equip a weapon for the player.
    /// </summary>
    private void EquipWeapon(WeaponProfile profile)
    {
        // Only the owning client broadcasts the equip; on remote copies the weapon is equipped
        // locally only.
        if (_photonView != null && _photonView.isMine)
        {
            PhotonNetwork.RPC(_photonView, EQUIP_WEAPON_RPC, PhotonTargets.Others, false, profile.GameItemId);
        }

        CurrentWeapon.Equip(profile);
    }


    /// <summary>
    /// Subscribed in Start to the connection manager; sends only to the new player so its copy of
    /// this character shows the weapon currently held.
    /// </summary>
    private void OtherPhotonPlayerConnected(PhotonPlayer other)
    {
        //send the currently equipped weapon to the newly joined player.
        if (_photonView != null && _photonView.isMine)
        {
            PhotonNetwork.RPC(_photonView, EQUIP_WEAPON_RPC, other, false, CurrentWeapon.Profile.GameItemId);
        }
    }

    /// <summary>
    /// Raised by the melee controller when an attack ends; re-equips the inventory weapon at the
    /// current index and re-enables weapon input, undoing what UseMeleeWeaponRPC disabled.
    /// </summary>
    private void FinishedMeleeAttack()
    {
        if (_weaponInventory.Count > 0)
        {
            Equip(_weaponInventory[Mathf.Clamp(_weaponIndex, 0, _weaponInventory.Count)]);
        }
        WeaponDisabled = false;
    }
    #endregion

    #region monoBehaviour
    /// <summary>
    /// Resolves components, creates the melee and ability controllers and keeps weapon input
    /// disabled until Player reports setup complete.
    /// </summary>
    private void Awake()
    {
        _photonView = _photonView ?? GetComponent<PhotonView>();
        _health = _health ?? GetComponent<Health>();
        _player = _player ?? GetComponent<Player>();
        _weaponController = _weaponController != null ? _weaponController : GetComponent<WeaponController>();

        _meleeWeaponController = gameObject.AddComponent<MeleeWeaponController>();

        // Setup completion re-enables weapons and assigns the animation component and weapon
        // transforms, so this handler has to be attached before Player raises the event.
        _player.PlayerSetupComplete += HandlePlayerSetupComplete;
        _weaponController.OnWeaponEquip += OnWeaponEquipHandler;
        _weaponController.OnWeaponFire += WeaponFiredEventHandler;

        _equipmentSaveStates = new Dictionary<int, EquipmentSaveState>();

        WeaponDisabled = true;
        CreateAbilityController();
    }

    private void CreateAbilityController()
    {
        // Loaded by path and parented under this player, so the ability controller is destroyed
        // along with it.
        GameObject abilityPrefab = ObmeLorResources.Instance.Load<GameObject>("Abilities/AbilityController");
        GameObject abilityController = Instantiate(abilityPrefab);
        abilityController.transform.SetParent(transform);
        _abilityController = abilityController.GetComponent<AbilityController>();
    }

    private void HandlePlayerSetupComplete()
    {

        WeaponDisabled = false;
        _animationComponent = _player.PlayerAnimationComponent;
        _weaponController.BaseTransform = _player.WeaponTransform;
        _meleeWeaponController.BaseTransform = _player.WeaponTransform;
        // Runs the equip handler once now that animations exist, since any equip before this point
        // found _animationComponent null and skipped it.
        OnWeaponEquipHandler();
    }

    /// <summary>
    /// Wires events that depend on other components being resolved; missing ones are logged as
    /// warnings.
    /// </summary>
    private void Start ()
    {
        _inputStrategy = _inputStrategy ?? GetComponent<InputStrategyBase>();

        if (_weaponController != null)
        {
            _weaponController.OnChangeState += WeaponStateChange;
            // Both weapon controllers are tagged with the Player's owner id.
            _weaponController.PlayerId = _player.OwnerId;
        }
        else
        {
            Logger.Warning("No WeaponController found.");
        }

        if (_meleeWeaponController != null)
        {
            _meleeWeaponController.OnFinishedMelee += FinishedMeleeAttack;
            if (_photonView != null)
            {
                _meleeWeaponController.PlayerId = _player.OwnerId;
            }
        }
        else
        {
            Logger.Warning("No MeleeWeaponController found.");
        }

        if (_inputStrategy != null)
        {
            _inputStrategy.UseTeamSpeakCallback += HandleUseTeamSpeak;
        }
        else
        {
            Logger.Warning("No InputStrategyBase found on " + gameObject.name + ".");
        }

        if (_health == null)
        {
            Logger.Warning("No Health found on " + gameObject.name + ".");
        }

        if (_player == null)
        {
            Logger.Warning("No Player script found on " + gameObject.name + ".");
        }

        // Death clears saved slot states; a newly connected Photon player gets the current weapon.
        _player.OnDeathEvent += HandleOnDeath;
        PhotonConnectionManager.Instance.OnPhotonPlayerConnectedEvent += OtherPhotonPlayerConnected;
    }

    private void HandleUseTeamSpeak(int id)
    {
        if (_photonView != null)
        {
            // PhotonTargets.All includes this client, so the local player handles team speak
            // through the same RPC as everyone else.
            _photonView.RPC(TEAM_SPEAK_RPC, PhotonTargets.All, id);
        }
    }

    /// <summary>
    /// Dropping every saved slot state means LoadCurrentWeaponState finds nothing to restore after
    /// respawn, and the current weapon's ammo is reset.
    /// </summary>
    private void HandleOnDeath(DamageInfo healthInfo)
    {
        _equipmentSaveStates = new Dictionary<int, EquipmentSaveState>();
        _weaponController.ResetAmmo();
    }

    private void OnDestroy()
    {
        if(_player != null)
        {
            _player.OnDeathEvent -= HandleOnDeath;
        }
        
        // Detaches from the connection manager so it stops calling into a destroyed component.
        PhotonConnectionManager.Instance.OnPhotonPlayerConnectedEvent -= OtherPhotonPlayerConnected;
    }

    /// <summary>
    /// Mirrors the weapon's state into State and picks an upper-body animation: activation plays
    /// with priority, firing plays nothing here, reloading plays the reload sequence, and any other
    /// state returns to the pose for the movement state.
    /// </summary>
    private void WeaponStateChange(Enums.WeaponStateType state)
    {
        State = state;
        switch (State)
        {
            case Enums.WeaponStateType.Activating:
                PlayUpperBodyAnimation(Enums.AnimationType.AttackActivation, 0, true);
                break;
            case Enums.WeaponStateType.Firing:
                break;
            case Enums.WeaponStateType.Reloading:
                AnimateReload();
                break;
            default:
                AnimateUpperBody();
                break;
        }
    }

    private void PlayUpperBodyAnimation(Enums.AnimationType animEvent, int index = 0, bool priority = false)
    {
        if (_animationComponent != null)
        {
            _animationComponent.PlayAnimation(animEvent, Enums.AnimationListType.UpperBody, index, priority);
        }
    }

    private void AnimateReload()
    {
        // Plays start, loop and out clips stretched over the weapon's ReloadTime, but only when
        // the weapon does not already report IsReloading.
        if (_animationComponent != null && !(CurrentWeapon.IsReloading))
        {
            _animationComponent.StringLoopingAnimationOverTime(CurrentWeapon.ReloadTime,
                Enums.AnimationListType.UpperBody,
                Enums.AnimationType.ReloadStart,
                Enums.AnimationType.ReloadLoop,
                Enums.AnimationType.ReloadOut,
                true);
        }
    }

    /// <summary>
    /// With animate set, the attack clip is stopped and replayed with priority, then sampled;
    /// otherwise sprint is stopped and the movement pose restored. In both cases the sprint delay
    /// timer restarts.
    /// </summary>
    private void WeaponFiredEventHandler(bool animate)
    {
        if (_animationComponent != null)
        {
            if (animate)
            {
                _animationComponent.StopAnimation(Enums.AnimationType.Attack, Enums.AnimationListType.UpperBody, 0);
                _animationComponent.PlayAnimation(Enums.AnimationType.Attack, Enums.AnimationListType.UpperBody, 0,
                    true);
                _animationComponent.Sample();
            }
            else
            {
                _animationComponent.StopAnimation(Enums.AnimationType.SprintForward,
                    Enums.AnimationListType.UpperBody, 0);
                AnimateUpperBody();
            }
        }

        _player.ResetSprintDelayTimer();
    }

    private void AnimateUpperBody()
    {
        // Dying and any state not listed leave the upper body untouched; strafing and running
        // backward share the run-forward clip.
        switch (_player.State)
        {
            case Enums.PlayerStateType.Dying:
                break;
            case Enums.PlayerStateType.Idle:
            case Enums.PlayerStateType.Jumping:
                PlayUpperBodyAnimation(Enums.AnimationType.Idle);
                break;
            case Enums.PlayerStateType.RunningForward:
            case Enums.PlayerStateType.StrafingLeft:
            case Enums.PlayerStateType.StrafingRight:
            case Enums.PlayerStateType.RunningBackward:
                PlayUpperBodyAnimation(Enums.AnimationType.RunForward);
                break;
            case Enums.PlayerStateType.SprintingForward:
                PlayUpperBodyAnimation(Enums.AnimationType.SprintForward);
                break;
        }
    }

    /// <summary>
    /// Runs on each WeaponController equip and once after setup; it needs the animation component
    /// and a weapon with an animation label, otherwise it does nothing.
    /// </summary>
    private void OnWeaponEquipHandler()
    {
        if (_animationComponent != null && CurrentWeapon != null && !String.IsNullOrEmpty(CurrentWeapon.WeaponAnimationLabel))
        {
            _animationComponent.PopulateAnimations(CurrentWeapon.WeaponAnimationLabel);
            _player.CharacterModelComponent.FadeInWeapon();
            // Restores ammo and reload progress saved for the slot now at _weaponIndex, without
            // the integration fade effect.
            LoadCurrentWeaponState(false, false);
            _weaponController.ResetWeaponScale();
        }
    }

    /// <summary>
    ///   Handle the weapon input.
    /// </summary>
    private void WeaponInput()
    {
        if (!WeaponDisabled)
        {
            // AutoFiring keeps the trigger held without input; the normal release passes false,
            // while the disabled branch below passes true.
            if (_inputStrategy.Fire || _weaponController.AutoFiring)
            {
                CurrentWeapon.TriggerPressed();
            }
            else
            {
                CurrentWeapon.TriggerReleased(false);
            }

            // Reload input is honoured only while weapons are enabled and ReloadDisabled is false.
            if (_inputStrategy.Reload && !ReloadDisabled)
            {
                CurrentWeapon.StartReloading();
            }
        }
        else
        {
            CurrentWeapon.TriggerReleased(true);
        }
    }

    /// <summary>
    ///   Handle the melee input.
    /// </summary>
    public void MeleeInput()
    {
        // Ignored while an attack is running or melee is disabled. The melee label is sent so
        // other clients can equip the same melee weapon before swinging.
        if (!CurrentMeleeWeapon.IsMeleeing && !MeleeDisabled)
        {
            PhotonNetwork.RPC(_photonView, USE_MELEE_WEAPON_RPC, PhotonTargets.Others, false, CurrentMeleeWeapon.Label, CurrentWeapon.Label);
            UseMeleeWeaponRPC(CurrentMeleeWeapon.Label, CurrentWeapon.Label);
        }
    }

    /// <summary>
    ///   Handle the taunt input.
    /// </summary>
    private bool TauntInput()
    {
        // Returns true when a taunt was started so the caller can skip the rest of the frame's
        // input.
        if (_inputStrategy.Taunt)
        {
            _player.Taunt();
            return true;
        }
        return false;
    }

    /// <summary>
    ///   This function is the main equipment controller. It determines which items need to be used.
    /// </summary>
    private void MainControl()
    {
        //check to see if we're meleeing and if we are don't do not set wep firing to true.
        if (!CurrentMeleeWeapon.IsMeleeing)
        {
            // A taunt consumes the frame: no weapon or ability input is processed when it fires.
            if (TauntInput())
            {
                return;
            }

            WeaponInput();
            AbilityInput();
        }
    }

    /// <summary>
    ///   Handles ability input.
    /// </summary>
    private void AbilityInput()
    {
        // Each slot is checked separately, so several abilities can fire in the same frame; jump
        // is also routed through the ability controller.
        if (!AbilitiesDisabled)
        {
            if (_inputStrategy.AbilitySlot1)
            {
                _abilityController.UseAbility(Enums.AbilitySlot.Slot1);
            }

            if (_inputStrategy.AbilitySlot2)
            {
                _abilityController.UseAbility(Enums.AbilitySlot.Slot2);
            }

            if (_inputStrategy.AbilitySlot3)
            {
                _abilityController.UseAbility(Enums.AbilitySlot.Slot3);
            }

            if (_inputStrategy.Jump)
            {
                _abilityController.UseAbility(Enums.AbilitySlot.Jump);
            }
        }
    }

    public bool SwitchWeapon()
    {
        // Needs weapons enabled, switching allowed, more than WEAPON_SWAP_WAIT seconds since the
        // last switch and at least two weapons.
        if (WeaponDisabled == false
            && SwitchWeaponDisabled == false
            && _lastWeaponSwitchTime + WEAPON_SWAP_WAIT < Time.time
            && _weaponInventory.Count > 1)
        {
            SaveCurrentWeaponState();
            // Cycles forward and wraps: with three weapons, index 2 becomes 3 % 3 = 0.
            _weaponIndex = ++_weaponIndex % _weaponInventory.Count;
            // Weapon input is off during the swap and turned back on by EquipWeapon().
            WeaponDisabled = true;

            EquipWeapon();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Stamps the switch time, clears damage modifiers, equips the slot at _weaponIndex, resets
    /// augments, re-enables weapons and then raises OnWeaponSwitch.
    /// </summary>
    private void EquipWeapon()
    {
        _lastWeaponSwitchTime = Time.time;
        _weaponController.Damage.ClearModifiers();
        Equip(_weaponInventory[_weaponIndex]);
        AugmentManager.Instance.ResetAugments(false, false);
        WeaponDisabled = false;

        if(OnWeaponSwitch != null)
        {
            OnWeaponSwitch();
        }
    }

    ///This is to restore the integration effect when we pickup a upload a weapon in one 'sec'
    public void LoadCurrentWeaponState(bool useIntegrationFadeEffect = true, bool forceEnable = false)
    {
        EquipmentSaveState saveState;
        // Restores only when the slot has a saved state; otherwise the weapon keeps the values
        // Equip gave it.
        if (_equipmentSaveStates.TryGetValue(_weaponIndex, out saveState))
        {
            CurrentWeapon.CurrentAmmo = saveState.CurrentAmmo;
            CurrentWeapon.AmmoIsFull = saveState.AmmoIsFull;

            // A saved Waiting state resumes a paused reload. With ReloadTime 3 s and offset 1 s, 2
            // s remain, above MIN_RELOAD_TIME, so the weapon fades out and the loop plays for 2 s;
            // with offset 2.5 s only 0.5 s remain, so it just cross-fades to reload-out.
            if (saveState.CurrentWeaponState == Enums.WeaponStateType.Waiting)
            {
                CurrentWeapon.ReloadOffSetTime = saveState.ReloadOffSetTime;
                if (_animationComponent != null)
                {
                    if (EquipmentController.MIN_RELOAD_TIME < CurrentWeapon.ReloadTime - CurrentWeapon.ReloadOffSetTime)
                    {
                        _player.CharacterModelComponent.FadeOutWeaponWithOption(true, true);
                        _animationComponent.StringLoopingAnimationOverTime(CurrentWeapon.ReloadTime - CurrentWeapon.ReloadOffSetTime,
                            Enums.AnimationListType.UpperBody,
                            Enums.AnimationType.ReloadLoop,
                            Enums.AnimationType.ReloadLoop,
                            Enums.AnimationType.ReloadOut,
                            false);
                    }
                    else
                    {
                        _animationComponent.CrossFade(Enums.AnimationType.ReloadOut, Enums.AnimationListType.UpperBody, 0.2f, PlayMode.StopAll);
                    }
                }
                // The reload resumes on the weapon whether or not the animation component is
                // available.
                CurrentWeapon.ResumeReload();
            }
            else
            {
                // Outside a paused reload the weapon fades in only for a visible player, and the
                // stored reload offset is cleared.
                if (_player.IsVisible)
                {
                    _player.CharacterModelComponent.FadeInWeaponWithOption(useIntegrationFadeEffect, forceEnable);
                }
                CurrentWeapon.ReloadOffSetTime = 0;
            }
        }
    }

    public void SaveCurrentWeaponState(bool shouldFadeOutWeapon = false, bool useDisintegrateEffectWhenFading = true)
    {
        // Pauses the reload before the snapshot, then records ammo, state and reload offset under
        // the current index, creating the entry on first save.
        CurrentWeapon.PauseReload();

        // A reload in progress either cross-fades to reload-out or, when the weapon is to be faded
        // out, stops all animation.
        if (CurrentWeapon.IsReloading && _animationComponent != null)
        {
            if (!shouldFadeOutWeapon)
            {
                _animationComponent.CrossFade(Enums.AnimationType.ReloadOut, Enums.AnimationListType.UpperBody, 0.2f, PlayMode.StopAll);
            }
            else
            {
                _animationComponent.Stop();
            }
        }

        EquipmentSaveState saveState;
        if (!_equipmentSaveStates.TryGetValue(_weaponIndex, out saveState))
        {
            saveState = new EquipmentSaveState();
            _equipmentSaveStates.Add(_weaponIndex, saveState);
        }

        saveState.AmmoIsFull = CurrentWeapon.AmmoIsFull;
        // For weapons with a special ammo type the special ammo count is stored here, and
        // LoadCurrentWeaponState writes it back into CurrentAmmo.
        saveState.CurrentAmmo = (CurrentWeapon.AmmoType == Enums.AmmoTypes.None) ? CurrentWeapon.CurrentAmmo : CurrentWeapon.SpecialAmmo;
        saveState.CurrentWeaponState = CurrentWeapon.State;
        saveState.ReloadOffSetTime = CurrentWeapon.ReloadOffSetTime;

        if(shouldFadeOutWeapon)
        {
            CurrentWeapon.FadeOutWeapon(useDisintegrateEffectWhenFading);
        }
    }

    public void TryCancelReload()
    {

        // Only acts while reloading: stops animations, fades the weapon back in and cancels the
        // reload on the weapon.
        if (CurrentWeapon.IsReloading)
        {
            _animationComponent.Stop();
            _player.CharacterModelComponent.FadeInWeaponWithOption(true, true);
            CurrentWeapon.CancelReload();
        }
    }

    private void Update ()
	{
	    // Input runs only for a living, controllable player with an input strategy; otherwise the
	    // trigger is released every frame.
	    if (_inputStrategy != null && _health.IsAlive  && _player.IsControllable)
	    {
	        MainControl();
	    }
	    else
	    {
	        CurrentWeapon.TriggerReleased(false);
	    }
	}
    #endregion

    #region RPCs
    /// <summary>
    /// Remote side of EquipWeapon: looks the weapon up by label and equips it without touching the
    /// inventory; a failed lookup or equip is only logged.
    /// </summary>
    [PunRPC]
    private void EquipWeaponRPC(string weaponLabel)
    {
        bool success = false;
        WeaponProfile profile = ProfileManager.Instance.GetWeaponProfile(weaponLabel);
        if (profile != null)
        {
            success = _weaponController.Equip(profile);
        }

        if (!success)
        {
            Logger.Warning("Unable to equip weapon.");
        }
    }


    [PunRPC]
    private void PickUpMeleeWeaponRPC(string weaponLabel)
    {
        bool success = false;
        // Equips the melee controller by label; an unknown label or a failed equip is only logged.
        MeleeWeaponProfile profile = ProfileManager.Instance.GetMeleeWeaponProfile(weaponLabel);
        if (profile != null)
        {
            success = CurrentMeleeWeapon.Equip(profile);
        }

        if (!success)
        {
            Logger.Warning("Unable to equip melee weapon, label: " + weaponLabel);
        }
    }

    /// <summary>
    /// Contains keeps the profile from being added twice; the index then points at it and it is
    /// equipped, so picking up a profile already in the list switches to it.
    /// </summary>
    [PunRPC]
    private void PickUpWeaponRPC(string weaponLabel)
    {
        bool success = false;
        WeaponProfile profile = ProfileManager.Instance.GetWeaponProfile(weaponLabel);
        if (profile != null)
        {
            if (!_weaponInventory.Contains(profile))
            {
                _weaponInventory.Add(profile);
            }

            _weaponIndex = _weaponInventory.IndexOf(profile);

            success = CurrentWeapon.Equip(profile);
        }

        if (!success)
        {
            Logger.Warning("Unable to equip weapon, label: " + weaponLabel);
        }
    }

    [PunRPC]
    private void UseMeleeWeaponRPC(string meleeWeaponLabel, string weaponLabel)
    {
        // A different non-empty melee label is picked up first, so every client swings the same
        // melee weapon as the sender.
        if (!String.IsNullOrEmpty(meleeWeaponLabel) && meleeWeaponLabel != _meleeWeaponController.Label)
        {
            PickUpMeleeWeaponRPC(meleeWeaponLabel);
        }

        if (_meleeWeaponController.HasMeleeWeaponEquipped)
        {
            // The ranged weapon is disabled, snapshotted and unequipped for the attack;
            // FinishedMeleeAttack re-equips it and re-enables input afterwards.
            WeaponDisabled = true;
            SaveCurrentWeaponState();
            CurrentWeapon.UnEquip();

            _player.SetReloadActive(false);
            if (_animationComponent != null)
            {
                _animationComponent.PlayAnimation(CurrentMeleeWeapon.MeleeAnimationType, Enums.AnimationListType.UpperBody, 0, true);
            }
            _meleeWeaponController.PlayerId = _player.OwnerId;
            _meleeWeaponController.Use();
            _player.PlaySound(Enums.AudioEventType.Attack);
        }
    }

    [PunRPC]
    private void UseAbilityRPC(string profileLabel, string abilitySlot)
    {
        // The slot arrives as its enum name and is parsed back with Enum.Parse, which throws for a
        // name the enum does not define.
        _abilityController.UseAbilityRPC((Enums.AbilitySlot) System.Enum.Parse(typeof (Enums.AbilitySlot), abilitySlot), profileLabel);
    }

    [PunRPC]
    private void ComponentEventRPC(int index, string key, string profileLabel, string abilitySlot)
    {
        // Same slot parsing as UseAbilityRPC, forwarding the component index, key and profile
        // label to the ability controller.
        _abilityController.ComponentEventRPC((Enums.AbilitySlot) System.Enum.Parse(typeof (Enums.AbilitySlot), abilitySlot), index, key, profileLabel);
    }

    #endregion
}
