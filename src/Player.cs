/*
 * Runs one player character in Unity: it wires the Health, CharacterMotor, EquipmentController and
 * camera components together, then, for the locally owned player only, turns input each frame into
 * motor movement, a PlayerStateType and lower-body animation. Death, drowning, respawn, taunts and
 * jump-pad flights run as Health event handlers and coroutines. These toggle IsControllable, swap
 * the active camera through CameraManager and may switch the game-wide first-person mode off, with
 * _changeBackToFPSOnRespawn recording that it should be switched back. The visible model is
 * instantiated per skin and perspective, and its damage handler is moved onto Health with each
 * swap. Players that are not owned get a floating name tag and are skipped by Update and
 * FixedUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity adds these three components when Player is added, so the GetComponent fallbacks in Awake
/// for Health, EquipmentController and CharacterMotor find an instance.
/// </summary>
[RequireComponent(typeof(EquipmentController))]
[RequireComponent(typeof(Health))]
[RequireComponent(typeof(CharacterMotor))]
public class Player : MonoBehaviour {
    [SerializeField]
    protected Texture _overclockSkin;
    [SerializeField]
    private Vector2 _aimingThreshold = new Vector2(-75, 75);
    [SerializeField]
    private EquipmentController _equipmentController;
    [SerializeField]
    private float _secondsUntilShootZoom = 0.6f;
    [SerializeField]
    private float _secondsUntilSprinting = 2.0f;
    [SerializeField]
    private float _respawnShieldDuration = 2.0f;
    [SerializeField]
    private CharacterMotor _characterMotor;
    [SerializeField]
    private CharacterController _characterController;
    [SerializeField]
    private KillCoinConsumableController _killCoinConsumableController;
    [SerializeField]
    private KillCoinDropper _killCoinDropper;
    [SerializeField]
    private Health _health;
    [SerializeField]
    private FirstPersonCamera _fpsCamera;
    [SerializeField]
    private ThirdPersonCamera _tpsCamera;
    [SerializeField]
    private GameObject _characterPrefab;
    [SerializeField]
    private GameObject _fpsCharacterPrefab;
    [SerializeField]
    private GameObject _gameTextPrefab;
    [SerializeField]
    private GameObject _tauntPrefab;
    /// <summary>
    /// Passed as the clip index when TauntRoutine plays the Taunt animation.
    /// </summary>
    [SerializeField]
    private int _selectedTauntIndex = 0;
	[SerializeField]
	private Material _defaultSkin = null;

    private Color _teamColor = Color.white;
    private NoClippingCamera _currentCamera;
    private SkinProfile _currentSkinProfile;
    private ChampionProfile _playerProfile;
    private CharacterModel _characterModelComponent;
    private AnimationComponent _animationComponent;
    private InputStrategyBase _inputStrategy;
    private StickyAiming _stickyAiming;
    /// <summary>
    /// Overwritten by MovementInput and UpdateUncontrollableState while alive, by UpdateDeadState
    /// while dead, and held at Taunt for the length of a taunt clip.
    /// </summary>
    private Enums.PlayerStateType _state;
    private EmoteIcon _emoteIcon;

    /// <summary>
    /// Jump-pad flight data: written by OnJumpPad and consumed by JumpPadLaunch on each physics
    /// step until a landing is hit.
    /// </summary>
    private LayerMask _jumpPadCollisionLayers;
    private Vector3 _jumpPadPower;
    private bool _isDrowning;
    private bool _launchedFromJumpPad = false;
    private bool _wasPreviouslyGrounded;
    /// <summary>
    /// Set when a death or a taunt turns first-person mode off, so that Respawn or the end of the
    /// taunt can turn it back on.
    /// </summary>
    private bool _changeBackToFPSOnRespawn;
    private float _verticalRotation;
    /// <summary>
    /// Counts down only while forward input is held; it is reset to _secondsUntilSprinting whenever
    /// the stick goes idle.
    /// </summary>
    private float _sprintingDelayTimer;
    /// <summary>
    /// Each jump-pad landing hit is appended here; within this class the list is only added to.
    /// </summary>
    private List<RaycastHit> _landingPointsFromJumpPads = new List<RaycastHit>();
    /// <summary>
    /// Length of the downward landing raycast; stays 0.1 until OnJumpPad supplies a value.
    /// </summary>
    private float _distanceToCheckBelowPlayerForCollision = 0.1f;
    private GameObject _playerHaloText;
    private GameText _playerTag;

    private const string FPS_MODEL_SUFFIX = "_fps";
    private const float DEADZONE_RADIUS = 0.2f;
    private const string RESPAWN_SHIELD_NAME = "Shield";
    /// <summary>
    /// Seconds between kill-coin awards in AwardKillCoinsOverTime.
    /// </summary>
    private const float TIME_FOR_KILLCOIN_AUGMENT = 60.0f;

    /// <summary>
    /// Subscribers go straight onto Health.OnDeath, so they receive the same DamageInfo as Dead and
    /// RewardKill; _health must already be assigned, which Awake ensures.
    /// </summary>
    public event Action<DamageInfo> OnDeathEvent {
        add { _health.OnDeath += value; }
        remove { _health.OnDeath -= value; }
    }

    public event Action TauntStart;
    public event Action TauntComplete;
    public event Action PlayerSetupComplete;
    public event Action RespawnedEvent;
    public event Action<bool> OnChangeVisible;

    /// <summary>
    /// The transform where weapons are hoarded
    /// </summary>
    public Transform WeaponTransform { get; private set; }

    public AnimationComponent PlayerAnimationComponent {
        get { return _animationComponent; }
    }

    /// <summary>
    /// Height of the player
    /// </summary>
    public float Height
    {
        // Falls back to 1.0 when there is no CharacterController.
        get { return _characterController != null ? _characterController.height : 1.0f; }
    }

    public int SelectedTauntIndex {
        get { return _selectedTauntIndex; }
        set { _selectedTauntIndex = value; }
    }

    public Transform AngleTransform {
        // Uses the player's own transform until a model with an AngleTransform exists.
        get { return _characterModelComponent != null ? _characterModelComponent.AngleTransform : transform; }
    }

    /// <summary>
    /// Component responsible for dealing with the model of the player.
    /// </summary>
    public CharacterModel CharacterModelComponent {
        get { return _characterModelComponent; }
    }

    /// <summary>
    /// Returns true if this player is visible
    /// </summary>
    public bool IsVisible
    {
        get { return _characterModelComponent != null ? _characterModelComponent.IsVisible : false;   }
    }

    public EquipmentController EquipmentControllerComponent {
        get { return _equipmentController; }
    }

    /// <summary>
    /// The current state the player is in.
    /// </summary>
    public Enums.PlayerStateType State {
        get { return _state; }
        set { _state = value; }
    }

    /// <summary>
    /// The team color of the player.
    /// </summary>
    public Color CurrentTeamColor {
        get { return _teamColor; }
        // The color is stored even if the model or tag do not exist yet; SetupCharacterModel and
        // SetupGameText read _teamColor when they create them, so an early assignment still takes
        // effect.
        set {
            _teamColor = value;
            if (_characterModelComponent != null) {
                _characterModelComponent.SetTeamColor(_teamColor);
            }
            if (_playerTag != null) {
                Debug.Log("Setting team color for text");
                _playerTag.SetColor(_teamColor);
            }
        }
    }

    /// <summary>
    /// Returns the vertical rotation of the player.
    /// </summary>
    public float AimingRotation {
        get { return _verticalRotation; }
    }

    public ChampionProfile Profile {
        get { return _playerProfile; }
    }

    public GameObject ModelPrefab {
        get { return _characterPrefab; }
    }

    public string CharacterName {
        // Empty until Populate has supplied a profile.
        get { return _playerProfile != null ? _playerProfile.IconName : string.Empty; }
    }

    public bool IsMine { get; set; }

    public float HealOnKill { get; set; }

    public int KillCoinsPerMinute { get; set; }

    public bool IsAlive {
        get { return _health != null ? _health.IsAlive : false; }
    }

    public WeaponController CurrentWeapon {
        get { return _equipmentController != null ? _equipmentController.CurrentWeapon : null; }
    }

    public float SecondsUntilShootZoom {
        get { return _secondsUntilShootZoom; }
    }

    public float CurrentHealth {
        get { return _health.CurrentHealth; }
    }

    /// <summary>
    /// The health regen that can be modified.
    /// </summary>
    public ModifiableAttribute HealthRegen
    {
        get { return _health.HealthRegen; }
    }

    /// <summary>
    /// The movement speed that can be modified.
    /// </summary>
    public ModifiableAttribute MovementSpeed
    {
        get { return _characterMotor.movement.SpeedModifier; }
    }

    /// <summary>
    /// The protection modifier that can be modified.
    /// </summary>
    public ModifiableAttribute ProtectionModifier
    {
        get { return _health.ProtectionModifier; }
    }

    /// <summary>
    /// The max amount of health that the player can have.
    /// </summary>
    public ModifiableAttribute MaxHealth
    {
        get { return _health.ModifiableHealth; }
    }
    public int Level { get; set; }

    public int OwnerId { get; set; }

    public string PlayerName { get; set; }

    public bool IsControllable { get; set; }

    public bool IsOverclocked { get; set; }

    public bool CanPerformAiming { get; set; }

    public float AimingRotationY { get; set; }

    /// <summary>
    /// When set, this replaces the stick input as the local move direction in
    /// UpdateControllableState.
    /// </summary>
    public Vector3? ForcedInputDirection { get; set; }

    #region Initializations

    private void Awake() {
        // OwnerId starts at -1; Start registers the player in GameObjectManager under whatever
        // value it holds by then.
        OwnerId = -1;
        IsMine = true;
        // Each fallback keeps a reference assigned in the inspector and only looks one up when it
        // is missing.
        _health = _health != null ? _health : GetComponent<Health>();
        _equipmentController = _equipmentController != null ? _equipmentController : GetComponent<EquipmentController>();
        _killCoinConsumableController = _killCoinConsumableController != null ? _killCoinConsumableController : GetComponent<KillCoinConsumableController>();
        _killCoinDropper = _killCoinDropper != null ? _killCoinDropper : GetComponent<KillCoinDropper>();
        _landingPointsFromJumpPads = new List<RaycastHit>();
        _characterMotor = _characterMotor != null ? _characterMotor : GetComponent<CharacterMotor>();
        // Unlike the other references, this one is always fetched and replaces any inspector
        // value.
        _characterController = GetComponent<CharacterController>();

        // Jump animations are driven by the motor's jump event, so they play for any jump the
        // motor performs, including those started by JumpCoroutine.
        _characterMotor.JumpEvent += JumpEventHandler;
        if (IsMine)
        {
            UIRespawnMenu.ModifiedRespawnSeconds = 0.0f;
        }
    }

    /// <summary>
    /// Health.OnDeath handlers run in subscription order: Dead, then RewardKill, then LocalDeath
    /// for the local player.
    /// </summary>
    void Start() {
        _inputStrategy = GetComponent<InputStrategyBase>();
        _health.OnDeath += Dead;
        _health.OnDeath += RewardKill;
        // The damage receiver takes the owner id as it stands at Start.
        _health.HealthDamageReceiver.OwnerId = OwnerId;
        _sprintingDelayTimer = _secondsUntilSprinting;
        _stickyAiming = GetComponent<StickyAiming>();
        // The player starts without control; control is granted by RespawnNextFrameRoutine or
        // ToggleControllability.
        IsControllable = false;
        CanPerformAiming = true;

        if (_inputStrategy != null) {
            _inputStrategy.UseConsumableCallback += UseConsumable;
        }

        // On a duplicate id the first registered object is kept and only an error is logged.
        if (!GameObjectManager.Instance.Players.ContainsKey(OwnerId)) {
            GameObjectManager.Instance.Players.Add(OwnerId, gameObject);
        } else {
            Logger.Error("OwnerId " + OwnerId + " already exists!");
        }

        // Only the local player gets augments, timed kill coins, health regen, the death-only
        // LocalDeath handler and cameras.
        if (IsMine) {
            GameObjectManager.Instance.LocalPlayerId = OwnerId;
            AugmentManager.Instance.ApplyAugments();
            StartCoroutine(AwardKillCoinsOverTime());
            _health.StartHealthRegenOverTime();
            _health.OnDeath += LocalDeath;
            SetupCameras();
            // The player stays invincible until SetInvincible(false) is called or a respawn shield
            // coroutine ends, which sets IsInvincible false.
            SetInvincible(true);
        }
        else {
            // Other players get a name tag above their collider instead of cameras.
            SetupGameText();
            if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.WeeklyChallenge)
            {
                StartCoroutine(WaitAndFindWeeklyChallengePartnerDeathCamera());
            }
        }

        // Raised here and again after every perspective change, so listeners must tolerate more
        // than one call.
        if (PlayerSetupComplete != null) {
            PlayerSetupComplete();
        }
    }

    /// <summary>
    /// Waits two frames after Start, then publishes this player's DeathCamera for
    /// ShowWeeklyChallengePartnerDeathCamera.
    /// </summary>
    private IEnumerator WaitAndFindWeeklyChallengePartnerDeathCamera()
    {
        yield return null;
        yield return null;

        DeathCamera deathCamera = GetComponent<DeathCamera>();

        if (deathCamera != null)
        {
            CameraManager.Instance.WeeklyChallengeDeathCamera = deathCamera.CameraComponent;
        }
    }


    /// <summary>
    /// Replaces the current model instance with a fresh one from modelPrefab and rebinds
    /// WeaponTransform, the animation component and the damage handler to it.
    /// </summary>
    private void SetupCharacterModel(GameObject modelPrefab, Material skin) {
        if (_characterModelComponent != null) {
            // The handler is unhooked before the model is destroyed, so Health never calls into a
            // destroyed model and handlers do not pile up across swaps.
            _health.OnDamage -= _characterModelComponent.OnDamageHandler;
            Destroy(_characterModelComponent.gameObject);
            _characterModelComponent = null;
        }

        GameObject characterComponent = Instantiate(modelPrefab);
        // We don't store this store in the player's character prefab, because the player's local character prefab will change based on FPS or TPS mode (same for death prefab).
        if (!IsMine) {
            _characterPrefab = modelPrefab;
        }
        
        // If the prefab has no CharacterModel the instance remains in the scene but none of the
        // model-derived fields are set.
        _characterModelComponent = characterComponent.GetComponent<CharacterModel>();
        if (_characterModelComponent != null) {
            _characterModelComponent.Populate(this);
            WeaponTransform = _characterModelComponent.HandTransform;
            _animationComponent = _characterModelComponent.CharacterAnimationComponent;
            // A handler is added on every model setup. The previous model's handler is removed
            // from _health.OnDamage before that model is destroyed.
            _health.OnDamage += _characterModelComponent.OnDamageHandler;
            _characterModelComponent.SetSkin(skin, _teamColor);
        }
    }

    /// <summary>
    /// The FPS prefab is used only for the local player in first-person mode with
    /// _fpsCharacterPrefab assigned; every other case uses _characterPrefab. The skin is remembered
    /// so perspective changes can rebuild with it.
    /// </summary>
    public void SetupCharacterModel(SkinProfile skin = null) {
        _currentSkinProfile = skin;
        bool weOwnThePlayer = BBLGameManager.Instance.FirstPersonMode && IsMine;
        GameObject characterPrefabBasedOnMode = weOwnThePlayer && _fpsCharacterPrefab != null ? _fpsCharacterPrefab : _characterPrefab;

        // A null skin profile means the inspector's _defaultSkin.
        if (skin == null)
        {
            SetupCharacterModel(characterPrefabBasedOnMode, _defaultSkin);
            return;
        }

        // The material path is Characters/Skins/<ChampionOwner>/<SkinPrefabName>; the "as" cast
        // yields null if the loaded asset is not a Material.
        Material skinMaterial = ObmeLorResources.Instance.Load("Characters/Skins/" + skin.ChampionOwner + "/" + skin.SkinPrefabName) as Material;

        SetupCharacterModel(characterPrefabBasedOnMode, skinMaterial);
    }

    /// <summary>
    /// Armor applies only when a model exists, and health is then restored to full.
    /// </summary>
    public void SetupArmor(ArmorLoadout selectedArmor) {
        if (_characterModelComponent != null) {
            _characterModelComponent.SetupArmor(selectedArmor);
            if (_health != null) {
                _health.RestoreFullHealth();
            }
        }
    }

    /// <summary>
    /// Does the initial setup for the game text.
    /// </summary>
    private void SetupGameText() {
        // The tag is created only when both the prefab and a Collider exist; it is raised by the
        // collider's height so it sits above the character.
        if (_gameTextPrefab != null && GetComponent<Collider>() != null) {
            Vector3 pos = transform.position;
            pos.y += GetComponent<Collider>().bounds.size.y;
            _playerHaloText = Instantiate(_gameTextPrefab, pos, Quaternion.identity) as GameObject;
            _playerTag = _playerHaloText.GetComponent<GameText>();
            if (_playerTag != null) {
                _playerTag.SetText(0, PlayerName);
                _playerTag.SetColor(_teamColor);
            }
            // Parenting after placing the tag keeps its world position and makes it follow the
            // player.
            _playerHaloText.transform.parent = transform;
            _emoteIcon = _playerHaloText.GetComponent<EmoteIcon>();
        }
    }

    /// <summary>
    /// Setup the vital cameras used for gameplay
    /// </summary>
    private void SetupCameras() {
        // Only the local player reaches this. Both cameras are disabled first, so exactly the one
        // chosen by mode ends up enabled, if either exists.
        DeathCamera deathCamera = GetComponent<DeathCamera>();
        _fpsCamera = _fpsCamera != null ? _fpsCamera : GetComponent<FirstPersonCamera>();
        _tpsCamera = _tpsCamera != null ? _tpsCamera : GetComponent<ThirdPersonCamera>();
        if (_fpsCamera != null) {
            _fpsCamera.enabled = false;
        }
        if (_tpsCamera != null) {
            _tpsCamera.enabled = false;
        }
        if (deathCamera != null)
        {
            CameraManager.Instance.DeathCamera = deathCamera.CameraComponent;
        }

        if (BBLGameManager.Instance.FirstPersonMode && _fpsCamera != null)
        {
            SwitchToFirstPerson();
        }
        else
        {
            SwitchToThirdPerson();
        }

        if (_currentCamera != null)
        {
            _currentCamera.Enable();
        }

        // Perspective changes after setup are routed here; OnDestroy removes the subscription.
        BBLGameManager.Instance.PerspectiveModeChanged += HandlePerspectiveChangedEvent;
    }


    /// <summary>
    /// Swaps the camera, rebuilds the model because the prefab depends on the mode, re-raises
    /// PlayerSetupComplete and lets equipment adapt only while alive.
    /// </summary>
    private void HandlePerspectiveChangedEvent()
    {
        if (BBLGameManager.Instance.FirstPersonMode && _fpsCamera != null)
        {
            SwitchToFirstPerson();
        }
        else
        {
            SwitchToThirdPerson();
        }

        SetupCharacterModel(_currentSkinProfile);

        if (PlayerSetupComplete != null)
        {
            PlayerSetupComplete();
        }

        if (IsAlive)
        {
            _equipmentController.HandlePespectiveChanged();
        }
    }

    /// <summary>
    /// Without a third-person camera this does nothing and the current camera stays as it was.
    /// </summary>
    private void SwitchToThirdPerson()
    {
        if (_tpsCamera != null)
        {
            if (_fpsCamera != null)
            {
                _fpsCamera.enabled = false;
            }

            _currentCamera = _tpsCamera;
            _currentCamera.enabled = true;
            // The chosen camera becomes both CameraManager's player camera and its current camera.
            CameraManager.Instance.PlayerCamera = _currentCamera.CameraComponent;
            CameraManager.Instance.CurrentCamera = CameraManager.Instance.PlayerCamera;
        }
    }

    private void SwitchToFirstPerson()
    {
        if (_fpsCamera != null)
        {
            if (_tpsCamera != null)
            {
                _tpsCamera.enabled = false;
            }
               
            _currentCamera = _fpsCamera;
            _currentCamera.enabled = true;
            CameraManager.Instance.PlayerCamera = _currentCamera.CameraComponent;
            CameraManager.Instance.CurrentCamera = CameraManager.Instance.PlayerCamera;
        }
    }

    #endregion Initializations

    /// <summary>
    /// Looks for a child named "TauntCamera", aims once with the current input, activates that
    /// camera and removes control.
    /// </summary>
    public void ShowTauntCamera() {  
        Transform tauntCameraTransform = transform.FindChild("TauntCamera");

        if (tauntCameraTransform == null) {
            Logger.Error("Taunt Error: There is no taunt camera attached.");
            return;
        }

        GameObject tauntCamera = tauntCameraTransform.gameObject;
        PerformAiming(_inputStrategy);
        tauntCamera.SetActive(true);
        CameraManager.Instance.CurrentCamera = tauntCamera.GetComponent<Camera>();
        IsControllable = false;
    }

    public void ShowWeeklyChallengePartnerDeathCamera()
    {
        if (CameraManager.Instance.WeeklyChallengeDeathCamera != null)
        {
            CameraManager.Instance.WeeklyChallengeDeathCamera.enabled = true;
            CameraManager.Instance.CurrentCamera = CameraManager.Instance.WeeklyChallengeDeathCamera;
        }
    }

    public void DisableCameras()
    {
        _tpsCamera.enabled = false;
        _stickyAiming.enabled = false;
        _fpsCamera.enabled = false;
    }

    /// <summary>
    /// A null profile only logs; otherwise the motor, health (max, current, regen) and kill-coin
    /// drop count are taken from the profile.
    /// </summary>
    public void Populate(ChampionProfile profile, float currentHealth) {
        if (profile == null) {
            Logger.Error("Player Profile was null when populating.");
            return;
        }

        _playerProfile = profile;

        if (_characterMotor != null) {
            _characterMotor.Populate(profile);
        }

        if (_health != null) {
            _health.Init(profile.MaxHealth, currentHealth, profile.HealthRegen);
        }

        if (_killCoinDropper != null) {
            _killCoinDropper.KillCoinsDropped = profile.KillCoinsDropped;
        }
    }

    #region Unity Callbacks

    private void OnDestroy() {
        // Removes whatever entry holds this OwnerId, which is another player's object if this one
        // lost a duplicate-id clash in Start.
        if (GameObjectManager.Instance.Players.ContainsKey(OwnerId)) {
            GameObjectManager.Instance.Players.Remove(OwnerId);
        }

        BBLGameManager.Instance.PerspectiveModeChanged -= HandlePerspectiveChangedEvent;

        if (_health != null) {
            _health.OnDeath -= Dead;
            _health.OnDeath -= RewardKill;
            // Removing a delegate that was never added is a no-op, so this is harmless for players
            // that never subscribed LocalDeath.
            _health.OnDeath -= LocalDeath;
        }

        if (IsMine) {
            AugmentManager.Instance.ResetAugments(false, true);
        }
    }

    /// <summary>
    /// Branch priority: controllable first, then dead, then alive but uncontrollable. A taunting
    /// player is skipped so the Taunt state is not reset to Idle each frame.
    /// </summary>
    void Update() {
        if (!IsMine) {
            return;
        }

        if (IsControllable) {
            UpdateControllableState();
        } else if (!_health.IsAlive) {
            UpdateDeadState();
        } else if (State != Enums.PlayerStateType.Taunt) {
            UpdateUncontrollableState();
        }
    }

    private void FixedUpdate() {
        if (!IsMine) {
            return;
        }

        // Inside FixedUpdate, Unity returns the fixed timestep from Time.deltaTime, so
        // JumpPadLaunch advances one physics step per call.
        if (_launchedFromJumpPad) {
            JumpPadLaunch();
        }
    }

    #endregion Unity Callbacks

    #region Controllable States

    /// <summary>
    /// MovementInput sets State first, and the motor's sprint flag is then read from that State
    /// within the same frame.
    /// </summary>
    private void UpdateControllableState() {
        if (_health.IsAlive) {
            // Handle the movement from input
            MovementInput();
            _characterMotor.movement.isSprinting = (State == Enums.PlayerStateType.SprintingForward);

            // Handle the movement direction
            Vector3 movementInputDirection;
            if (ForcedInputDirection.HasValue)
            {
                movementInputDirection = ForcedInputDirection.Value;
            }
            else
            {
                // Stick x/y become world-plane x/z and are rotated by the player's facing; with
                // yaw 90 degrees, stick (0,1) moves toward world +X.
                movementInputDirection = new Vector3(_inputStrategy.Movement.x, 0, _inputStrategy.Movement.y);
            }

            // While a jump pad has launched the player, JumpPadLaunch owns the motion and stick
            // input is ignored.
            if (!_launchedFromJumpPad) {
                _characterMotor.inputMoveDirection = transform.rotation * movementInputDirection;
            }

            // Handle the aiming direction of the player
            if (CanPerformAiming) {
                PerformAiming(_inputStrategy);
            }
        }
    }

    /// <summary>
    /// Ignored during jump-pad flight.
    /// </summary>
    public void Jump(float jumpHeight) {
        if (!_launchedFromJumpPad) {
            StartCoroutine(JumpCoroutine(jumpHeight));
        }
    }

    /// <summary>
    /// inputJump is held for exactly one physics step, so the motor sees a single jump press at the
    /// given height.
    /// </summary>
    private IEnumerator JumpCoroutine(float jumpHeight) {
        _characterMotor.jumping.baseHeight = jumpHeight;
        _characterMotor.inputJump = true;
        yield return new WaitForFixedUpdate();
        _characterMotor.inputJump = false;
    }

    #endregion Controllable State

    #region Non-Controllable State (No State Changes)

    /// <summary>
    /// Runs every frame while the player is alive but uncontrollable and not taunting, so input
    /// cannot build up.
    /// </summary>
    private void UpdateUncontrollableState() {
        // Change the player to idle
        State = Enums.PlayerStateType.Idle;
        PlayLowerAnimations(Enums.AnimationType.Idle);

        // Remove all inputs
        _characterMotor.inputMoveDirection = Vector3.zero;
        _characterMotor.inputJump = false;
        if (_inputStrategy != null) {
            _inputStrategy.ResetInput();
        }
    }

    #endregion Non-Controllable State (No State Changes)

    #region Dead State

    private void UpdateDeadState() {
        State = Enums.PlayerStateType.Dying;
        if (!IsControllable) {
            _characterMotor.inputMoveDirection = Vector3.zero;
            _characterMotor.inputJump = false;
            // _inputStrategy is used here without a null check, unlike in
            // UpdateUncontrollableState.
            _inputStrategy.ResetInput();
        }
    }

    /// <summary>
    /// Levels the aim, leaves first-person mode if needed, fades the weapon and plays death
    /// effects. When drowning it skips the death clip because Drown plays its own. It then informs
    /// BBLGameManager.
    /// </summary>
    private void Dead(DamageInfo info) {
        SetAngleController(0, 0.0f);

        if (IsMine && BBLGameManager.Instance.FirstPersonMode)
        {
            BBLGameManager.Instance.FirstPersonMode = false;
            _changeBackToFPSOnRespawn = true;
        }

        if (CurrentWeapon != null) {
            CurrentWeapon.FadeOutWeapon();
        }
        
        _verticalRotation = 0.0f;
        _animationComponent.Stop();

        if (!_isDrowning) {

			if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.WeeklyChallenge) {
				// In weekly challenges the model is rebuilt from _characterPrefab with the default
				// skin; the new model's animation component is stopped before the death clip
				// plays.
				SetupCharacterModel(_characterPrefab, _defaultSkin);
				_animationComponent.Stop();
			}

            _animationComponent.PlayAnimation(Enums.AnimationType.Death, Enums.AnimationListType.FullBody, -1, true);
        }

        _characterModelComponent.SetReloadActive(false);
        _characterModelComponent.PlaySound(Enums.AudioEventType.Death);

        IsControllable = false;
        BBLGameManager.Instance.DeathByPlayer(info);
    }

    /// <summary>
    /// Local-only part of death: clears temporary speed modifiers, opens the respawn menu for the
    /// attacker and clears splatter effects.
    /// </summary>
    private void LocalDeath(DamageInfo info) {
        _characterMotor.movement.SpeedModifier.ClearTemporarytModifiers();
        UIRespawnMenu.ShowRespawnMenu(info.AttackerId);
        EffectsManager.Instance.ClearSplatterEffects();
    }

    /// <summary>
    /// _isDrowning is set before the damage so that, if DoDamage raises OnDeath, Dead sees it and
    /// skips the death clip. The damage equals current health.
    /// </summary>
    public void Drown(int liquidAttackerID) {
        _isDrowning = true;
        _health.DoDamage(new DamageInfo {
            AttackerId = liquidAttackerID,
            DamageAmount = _health.CurrentHealth,
            ElementOfDamage = Enums.DamageElement.Poison,
            IsCritical = false,
            TypeOfDamage = Enums.DamageType.BySuicide
        });
        _animationComponent.PlayAnimation(Enums.AnimationType.Drown);
    }

    #endregion Dead State

    #region Respawn State

    /// <summary>
    /// First-person mode is restored before the respawn coroutine starts, so the later
    /// perspective-change handling runs with the player's own mode.
    /// </summary>
    public void Respawn() {
        if (IsMine && _changeBackToFPSOnRespawn)
        {
            BBLGameManager.Instance.FirstPersonMode = true;
            _changeBackToFPSOnRespawn = false;
        }

        StartCoroutine(RespawnNextFrameRoutine());
    }

    /// <summary>
    /// Repositions the player, waits 0.2 seconds (the DEADZONE_RADIUS value), then heals to max,
    /// clears drowning, resets equipment, returns control to the local player, adds the shield and
    /// raises RespawnedEvent.
    /// </summary>
    private IEnumerator RespawnNextFrameRoutine()
    {
        SpawningManager.Instance.Respawn(gameObject);

        yield return new WaitForSeconds(DEADZONE_RADIUS);
        _health.Heal(_health.MaxHealth, true);
        _isDrowning = false;
        _equipmentController.HandlePlayerRespawned();
        if (IsMine) {
            IsControllable = true;
        }

        CreateRespawnShield();
        if (RespawnedEvent != null)
        {
            RespawnedEvent();
        }
    }

    /// <summary>
    /// If "Events/Shield" fails to load or is not a GameObject, neither the shield nor the
    /// invincibility window is applied.
    /// </summary>
    public void CreateRespawnShield() {
        UnityEngine.Object respawnShieldPrefab = ObmeLorResources.Instance.Load("Events/Shield");
        if (respawnShieldPrefab != null) {
            GameObject respawnShield = Instantiate(respawnShieldPrefab) as GameObject;
            if (respawnShield != null) {
                respawnShield.transform.parent = transform;
                respawnShield.transform.localPosition = Vector3.zero;
                respawnShield.transform.localRotation = Quaternion.identity;
                StartCoroutine(SetHealthInvincibleForDuration(_respawnShieldDuration));
                Destroy(respawnShield, _respawnShieldDuration);
            }
        }
    }

    #endregion Respawn State

    #region Other

    public void HealthUpdated() {
        if (_health != null) {
            _health.HealthUpdated();
        }
    }

    public void Heal(float _amount) {
        if (_health != null) {
            _health.Heal(_amount);
        }
    }

    public void SetInvincible(bool state) {
        if (_health != null) {
            _health.IsInvincible = state;
        }
    }

    /// <summary>
    /// Sets IsInvincible false when the duration ends, regardless of any SetInvincible call made
    /// meanwhile.
    /// </summary>
    private IEnumerator SetHealthInvincibleForDuration(float duration) {
        _health.IsInvincible = true;
        yield return new WaitForSeconds(duration);
        _health.IsInvincible = false;
    }

    #endregion Other

    #region Movement

    /// <summary>
    /// Below a 0.2 stick magnitude the player idles and the sprint timer resets. Otherwise the x
    /// axis may set a strafe state, and the y check runs after it and overrides State; for example,
    /// stick (0.5, 0.6) ends as RunningForward. For stick (0.15, 0.15) the magnitude 0.21 passes
    /// but neither axis exceeds 0.2, so State keeps last frame's value.
    /// </summary>
    private void MovementInput() {
        if (_inputStrategy.Movement.magnitude < DEADZONE_RADIUS) {
            ResetSprintDelayTimer();
            State = Enums.PlayerStateType.Idle;
            PlayLowerAnimations(Enums.AnimationType.Idle);
        } else {

            if (_inputStrategy.Movement.x > DEADZONE_RADIUS) {
                // Strafe right
                State = Enums.PlayerStateType.StrafingRight;
                PlayLowerAnimations(Enums.AnimationType.RunRight);
            } else if (_inputStrategy.Movement.x < -DEADZONE_RADIUS) {
                // Strafe left
                State = Enums.PlayerStateType.StrafingLeft;
                PlayLowerAnimations(Enums.AnimationType.RunLeft);
            } 

            if (_inputStrategy.Movement.y > DEADZONE_RADIUS) {
                // Forwards
                MoveForward();
            } else if (_inputStrategy.Movement.y < -DEADZONE_RADIUS) {
                // Backwards
                State = Enums.PlayerStateType.RunningBackward;
                PlayLowerAnimations(Enums.AnimationType.RunBackwards);
            }
        }
    }

    /// <summary>
    /// Handles sprinting.
    /// </summary>
    private void MoveForward() {
        // Decrement player's sprinting timer
        _sprintingDelayTimer -= Time.deltaTime;

        // Runs if sprintDelay state hasn't ended or the player is firing
        if (_sprintingDelayTimer > 0 || _inputStrategy.Fire) {
            RunForward();
        } else {
            SprintForward();
        }
    }

    /// <summary>
    /// Changes the state to running forward
    /// </summary>
    private void RunForward() {
        State = Enums.PlayerStateType.RunningForward;
        PlayLowerAnimations(Enums.AnimationType.RunForward);
    }

    /// <summary>
    /// Changes the state to sprinting forward
    /// </summary>
    private void SprintForward() {
        State = Enums.PlayerStateType.SprintingForward;
        PlayLowerAnimations(Enums.AnimationType.SprintForward);
    }

    /// <summary>
    /// This allows the player to have a few seconds to run before immediately sprinting.
    /// </summary>
    public void ResetSprintDelayTimer() {
        _sprintingDelayTimer = _secondsUntilSprinting;
    }

    /// <summary>
    /// The jump clip plays at priority; SprintJump is chosen only if the player was sprinting when
    /// the motor jumped.
    /// </summary>
    private void JumpEventHandler() {
        _animationComponent.PlayAnimation(State == Enums.PlayerStateType.SprintingForward ?
            Enums.AnimationType.SprintJump : Enums.AnimationType.Jump, -1, true);
    }

    #endregion Movement

    #region Jump Pad

    /// <summary>
    /// Starts a ballistic flight carried out by JumpPadLaunch in FixedUpdate; motor input is
    /// cleared so the motor does not add its own motion.
    /// </summary>
    public void OnJumpPad(Vector3 jumpPower, float distanceToCheckBelowPlayerForCollision, LayerMask collisionLayers) {
        _launchedFromJumpPad = true;
        _distanceToCheckBelowPlayerForCollision = distanceToCheckBelowPlayerForCollision;
        _jumpPadCollisionLayers = collisionLayers;
        _jumpPadPower = jumpPower;
        _characterMotor.inputMoveDirection = Vector3.zero;
        _characterMotor.inputJump = false;
    }

    public void ToggleControllability(bool controllable) {
        // Removing control also zeroes the motor's move direction, so the player does not keep
        // drifting on the last input.
        if (!controllable && _characterMotor != null) {
            _characterMotor.inputMoveDirection = Vector3.zero;
        }

        IsControllable = controllable;
    }

    /// <summary>
    /// Gravity is subtracted from the vertical speed before each move. With power (0,10,5), gravity
    /// 20 and a 0.02 s step, y becomes 9.6 and the move is (0, 0.192, 0.1). Flight ends when a
    /// downward ray from the player's position hits collisionLayers.
    /// </summary>
    private void JumpPadLaunch() {
        _jumpPadPower.y -= _characterMotor.movement.gravity * Time.deltaTime;
        _characterController.Move(_jumpPadPower * Time.deltaTime);
        RaycastHit jumpPadHit;
        bool jumpPadCollision = Physics.Raycast(transform.position, -transform.up, out jumpPadHit, _distanceToCheckBelowPlayerForCollision, _jumpPadCollisionLayers);
        if (jumpPadCollision) {
            _landingPointsFromJumpPads.Add(jumpPadHit);
            _jumpPadPower = Vector3.zero;
            _launchedFromJumpPad = false;
        }
    }

    #endregion Jump Pad

    #region Rotations

    /// <summary>
    /// Pitch builds up from aim input and is clamped; for example, 70 plus an input of 10 gives 80,
    /// clamped to 75. The body yaws by aim x, and with a sticky target the angle transform turns
    /// toward it by a signed angle.
    /// </summary>
    private void PerformAiming(InputStrategyBase strategy) {
        if (_currentCamera != null && _currentCamera.CameraTransform != null) {
            Vector2 aimDirection = strategy.Aiming * Time.deltaTime * _currentCamera.ZoomSensitivity;
            _verticalRotation += aimDirection.y;
            _verticalRotation = Mathf.Clamp(_verticalRotation, _aimingThreshold.x, _aimingThreshold.y);
            if (_currentCamera.Boom != null) {
                _currentCamera.Boom.localEulerAngles = new Vector3(-_verticalRotation, 0, 0);
            }

            float targetRotationY = 0.0f;
            if (_stickyAiming != null && _stickyAiming.CurrentTargetGameObject != null) {

                Vector3 forward = transform.forward;
                forward.y = 0;

                Vector3 toTarget = _stickyAiming.CurrentTargetGameObject.transform.position - transform.position;
                toTarget.y = 0;

                // The signed angle comes from Angle plus the sign of Cross.y: forward (0,0,1) to
                // target (1,0,1) gives 45, and Cross.y = 1 > 0, so the result is +45 (target to
                // the right).
                targetRotationY = Vector3.Angle(forward, toTarget);
                Vector3 cross = Vector3.Cross(forward, toTarget);
                if (cross.y < 0.0f) {
                    targetRotationY *= -1;
                }
            }

            // Lerp or go directly to the new rotation
            if (!BBLGameManager.Instance.FirstPersonMode) {
                // In third person the yaw offset eases toward the target at a rate of 5 per
                // second; in first person it is always zero.
                AimingRotationY = Mathf.Lerp(AimingRotationY, targetRotationY, Time.deltaTime * 5f);
            } else {
                AimingRotationY = 0.0f;
            }

            SetAngleController(_verticalRotation, AimingRotationY);

            transform.localEulerAngles += new Vector3(0, aimDirection.x, 0);
        }
    }

    /// <summary>
    /// Pitch is negated so that positive aiming means looking up; Dead passes (0, 0) to level the
    /// model.
    /// </summary>
    public void SetAngleController(float aimingRotation, float yAngle) {
        if (AngleTransform != null) {
            AngleTransform.localEulerAngles = new Vector3(-aimingRotation, yAngle, 0);
        }
    }

    #endregion Rotations

    #region Equipment

    public void Equip(WeaponProfile profile) {
        if (_equipmentController != null) {
            _equipmentController.Equip(profile);
        }
    }

    public void Pickup(WeaponProfile profile) {
        if (_equipmentController != null) {
            _equipmentController.PickUp(profile);
        }
    }

    public void Pickup(MeleeWeaponProfile profile) {
        if (_equipmentController != null) {
            _equipmentController.PickUp(profile);
        }
    }

    #endregion Equipment

    #region Animation

    /// <summary>
    /// Returns null when no animation component exists yet, such as before a model has been set up.
    /// </summary>
    public AnimationClip PlayAnimation(Enums.AnimationType animType, Enums.AnimationListType animationListType, int index = 0, bool priority = false) {
        if (_animationComponent != null) {
            return _animationComponent.PlayAnimation(animType, animationListType, index, priority);
        }

        return null;
    }

    /// <summary>
    /// If the player is grounded now but was airborne on the previous call, a landing clip replaces
    /// the requested one once; while airborne a jump clip is played instead. _wasPreviouslyGrounded
    /// is updated last so the landing case fires only on the first grounded call.
    /// </summary>
    private void PlayLowerAnimations(Enums.AnimationType animationType) {
        if (_characterMotor.grounded) {
            if (!_wasPreviouslyGrounded) {
                _animationComponent.PlayAnimation(animationType == Enums.AnimationType.SprintForward ?
                    Enums.AnimationType.SprintLand : Enums.AnimationType.Landing, 
                    Enums.AnimationListType.LowerBody);
            } else {
                _animationComponent.PlayAnimation(animationType, 
                    Enums.AnimationListType.LowerBody);
            }
        } else {
            _animationComponent.PlayAnimation(animationType == Enums.AnimationType.SprintForward ?
                    Enums.AnimationType.SprintJump : Enums.AnimationType.Jump,
                Enums.AnimationListType.LowerBody);
        }

        _wasPreviouslyGrounded = _characterMotor.grounded;
    }

    #endregion Animation

    #region Taunt

    public void Taunt() {

        if (_animationComponent == null) {
            Logger.Error("Taunt Error: No animation component found.");
            return;
        }

        StartCoroutine(TauntRoutine());
        // The achievement check runs immediately, even if TauntRoutine later exits early.
        AchievementManager.Instance.CheckTauntAchievement();
    }

    /// <summary>
    /// Camera, control and perspective changes apply only to the local player; tauntCamera stays
    /// null for other players and is only touched inside IsMine branches.
    /// </summary>
    private IEnumerator TauntRoutine() {
        Camera currentCamera = null;
        TauntCamera tauntCamera = null; 

        if(IsMine) {
            PlayerInfoManager.Instance.LocalPlayerStats.TauntedCount++;

            if (BBLGameManager.Instance.FirstPersonMode) {
                BBLGameManager.Instance.FirstPersonMode = false;
                _changeBackToFPSOnRespawn = true;
            }

            tauntCamera = GetComponent<TauntCamera>();

            if (tauntCamera == null) {
                Logger.Error("Taunt Error: There is no taunt camera attached.");
                yield break;
            }

            // The camera's preset pitch is applied through PerformAiming, which also adds the
            // current aim input once.
            _verticalRotation = tauntCamera.AimingRotation;
            PerformAiming(_inputStrategy);
            currentCamera = CameraManager.Instance.CurrentCamera;
            CameraManager.Instance.CurrentCamera = tauntCamera.CameraComponent;
            IsControllable = false;
        }

        SetReloadActive(false);
        ShowEmoteIcon(Enums.EmoteIcons.Taunt);
        PlaySound(Enums.AudioEventType.Taunt);
        _animationComponent.Stop();
        AnimationClip tauntAnimation = _animationComponent.PlayAnimation(Enums.AnimationType.Taunt, _selectedTauntIndex, true);

        // Exits early if no clip is found, first restoring control and camera for a local player.
        if (tauntAnimation == null) {
            Logger.Error("Taunt Error: No Taunt animation found.");
            if (IsMine) {
                IsControllable = true;
                tauntCamera.Disable();
                CameraManager.Instance.CurrentCamera = currentCamera;
                if (_changeBackToFPSOnRespawn) {
                    BBLGameManager.Instance.FirstPersonMode = true;
                }
                _changeBackToFPSOnRespawn = false;
            }
            yield break;
        }

        // Clears input and sets Idle; State is then set to Taunt so that Update skips the
        // uncontrollable branch for the length of the clip.
        UpdateUncontrollableState();
        State = Enums.PlayerStateType.Taunt;

        if (TauntStart != null) {
            TauntStart();
        }

        if (CurrentWeapon != null) {
            CurrentWeapon.FadeOutWeapon();
        }

        if (_tauntPrefab != null) {
            Instantiate(_tauntPrefab, transform.position, transform.rotation);
        }

        // The routine waits exactly the clip length; the weapon fades back in and control returns
        // after that.
        yield return new WaitForSeconds(tauntAnimation.length);

        if (CurrentWeapon != null) {
            CurrentWeapon.FadeInWeapon();
        }

        if(IsMine) {
            IsControllable = true;
            tauntCamera.Disable();
            CameraManager.Instance.CurrentCamera = currentCamera;

            if (_changeBackToFPSOnRespawn)
            {
                BBLGameManager.Instance.FirstPersonMode = true;
            }
        }

        State = Enums.PlayerStateType.Idle;

        if (TauntComplete != null) {
            TauntComplete();
        }

        // The flag is cleared here whether or not first-person mode was restored.
        _changeBackToFPSOnRespawn = false;
    }

    #endregion Taunt

    #region Backpack

    public void SetBackpackActive(bool setActive) {
        if (_characterModelComponent != null) {
            _characterModelComponent.SetBackpackActive(setActive);
        }
    }

    #endregion Backpack

    public InputStrategyBase GetInputStrategy() {
        return _inputStrategy;
    }

    /// <summary>
    /// Runs on the victim. It acts only when the local player is the attacker and the victim is not
    /// local: the local player plays the kill sound, heals by HealOnKill if positive, and gains the
    /// victim profile's KillCoinsAwarded.
    /// </summary>
    private void RewardKill(DamageInfo info) {
        if (info.AttackerId == GameObjectManager.Instance.LocalPlayerId &&
            OwnerId != GameObjectManager.Instance.LocalPlayerId) {
            GameObjectManager.Instance.LocalPlayerComponent.PlaySound(Enums.AudioEventType.Kill);
            if (GameObjectManager.Instance.LocalPlayerComponent.HealOnKill > 0) {
                GameObjectManager.Instance.LocalPlayerComponent.Heal(GameObjectManager.Instance.LocalPlayerComponent.HealOnKill);
            }
            if (_playerProfile != null) {
                BBLGameManager.Instance.ChangeKillCoins(_playerProfile.KillCoinsAwarded);
            }
        }
    }

    /// <summary>
    /// Visibility is applied to the model, health and name tag, then announced through
    /// OnChangeVisible.
    /// </summary>
    public void MakeVisible(bool state) {
        if (_characterModelComponent != null) {
            _characterModelComponent.MakeVisible(state);
        }
        if (_health != null) {
            _health.MakeVisible(state);
        }
        if (_playerHaloText != null) {
            _playerHaloText.TrySetActive(state);
        }

        if (OnChangeVisible != null) {
            OnChangeVisible(state);
        }
    }

    public void UseConsumable(int killCoinIndex) {
        if(_killCoinConsumableController != null) {
        }
    }

    /// <summary>
    /// Waits for the match to start and then one more second. KillCoinsPerMinute is checked once at
    /// that point, so a value of zero or less stops the routine for good. Otherwise coins are added
    /// every 60 s; with 3 per minute, the first 3 arrive about 61 s after the match starts.
    /// </summary>
    private IEnumerator AwardKillCoinsOverTime() {
        while (!BBLGameManager.Instance.MatchHasStarted) {
            yield return null;
        }

        // Delay a moment so players don't have an instant handful of kill coins.
        yield return new WaitForSeconds(1);

        if (KillCoinsPerMinute <= 0) {
            yield break;
        }

        while (true) {
            yield return new WaitForSeconds(TIME_FOR_KILLCOIN_AUGMENT);
            BBLGameManager.Instance.ChangeKillCoins(KillCoinsPerMinute);
        }
    }

    public void PlayKillCoinParticle(bool isRealCoin) {
        if(_killCoinDropper != null) {
            _killCoinDropper.ActivateSpawnKillCoinParticle(isRealCoin);
        }
    }

    public void PlaySound(Enums.AudioEventType audioEvent) {
        if (_characterModelComponent != null) {
            _characterModelComponent.PlaySound(audioEvent);
        }
    }

    public void PlaySound(string audioClipName, float volumeScale = 1.0f) {
        if (_characterModelComponent != null) {
            // The clip plays through the AudioSource on the model, so it stops working once the
            // model is replaced.
            AudioManager.Instance.PlayResourceAudioClip(audioClipName, volumeScale, _characterModelComponent.GetComponent<AudioSource>());
        }
    }

    public void ShowEmoteIcon(Enums.EmoteIcons icon) {
        if (_emoteIcon != null) {
            _emoteIcon.ShowIcon(icon);
        }
    }

    /// <summary>
    /// Sets whether the reload icon is active or not
    /// </summary>
    public void SetReloadActive(bool active) {
        if (_characterModelComponent != null) {
            _characterModelComponent.SetReloadActive(active);
        }
    }
}
