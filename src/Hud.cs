/*
 * Builds and drives a player's heads-up display. A static factory loads a HUD prefab, spawns it on
 * the main canvas and calls ConstructHUD. ConstructHUD records the player, tints team graphics and
 * starts a coroutine that, one frame later, wires up controls, loadout, health, game-mode events,
 * the saved layout and the team announcement. After that the display reacts to events from the
 * player, its weapon, its health, the input strategy and the game manager. It fades its child
 * panels out and in through HideHud and ShowHud, which share the _isEnabled flag so that a death
 * can keep the HUD hidden until respawn. Touch controls register buttons and hot-spot rectangles
 * with the touch input strategy, and element positions can be saved to and read from JSON as
 * fractions of the screen size.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Action = System.Action;

/// <summary>
/// Exposes elements in Unity Script access
/// Unity Elements that dont need moving due to save/loads are also implented here
/// </summary>
public class Hud : MonoBehaviour
{
   

    private const float DYNAMIC_MOVEMENTBOX_X_POSITION = 0.0f;
    private const float DYNAMIC_MOVEMENTBOX_Y_POSITION = 0.0f;
    private const float DYNAMIC_MOVEMENTBOX_X_SIZE = 0.5f;
    private const float DYNAMIC_MOVEMENTBOX_Y_SIZE = 0.5f;
    /// <summary>
    /// Both prefab names are appended to "GUI/" in CreateHUD, so "HUD" resolves to "GUI/HUD".
    /// </summary>
    private const string HUD_PREFAB_NAME = "HUD";
    private const string TUTORIAL_HUD_PREFAB_NAME = "TutorialHUD";
    /// <summary>
    /// These three property names are written by SaveJson and matched by ReadJson, so renaming one
    /// makes previously saved layouts unreadable for that property.
    /// </summary>
    private const string NAME_PROPERTY = "name";
    private const string X_PROPERTY = "x";
    private const string Y_PROPERTY = "y";
    /// <summary>
    /// The path to the layout file
    /// </summary>
    private const string LAYOUT_PATH = "Layouts/HudLayout";
    private const string CURRENCY_FORMAT = "{0:000}";
    /// <summary>
    /// Also reused by SwitchWeaponIcons as the length of each half of the weapon icon swap tween.
    /// </summary>
    private const float COIN_ANIMATION_DURATION = 0.25f;
    /// <summary>
    /// The {0} placeholder receives BLUE_TEAM, RED_TEAM or SPECTATOR_TEAM in DelayedSetup, giving
    /// for example "You are on Team Red".
    /// </summary>
    private const string TEAM_ANNOUNCEMENT = "You are on Team {0}";
    private const string BLUE_TEAM = "Blue";
    private const string RED_TEAM = "Red";
    private const string SPECTATOR_TEAM = "Spectator";
    private const string CHALLENGE_START_TEXT = "Enter arena to start challenge";
    /// <summary>
    /// Applied as the local position of a tutorial HUD right after it is spawned, pushing it along
    /// z only.
    /// </summary>
    private readonly static Vector3 TUTORIAL_HUD_POSITION = new Vector3(0f, 0f, -100f);
    private Player _playerComponent;
    private GameObject _playerGameObject;
    private WeaponController _playerWeapon;
    /// <summary>
    /// Screen size captured once in Awake; SaveJson divides positions by these values, while
    /// ReadJson multiplies by the live Screen size.
    /// </summary>
    private int _screenWidth = 0;
    private int _screenHeight = 0;
    /// <summary>
    /// Blocks a second options menu while one is open; cleared by OptionsClosed and by the death
    /// handler.
    /// </summary>
    private bool _isOptionsOpen = false;

    /// <summary>
    /// Root panel faded alongside every child panel by HideHud and ShowHud.
    /// </summary>
    [SerializeField]
    private UIBaseComponentController _panel;
    /// <summary>
    /// Stores the duration of the fade applied to all elements
    /// </summary>
    [SerializeField]
    private float _fadeDuration = .5f;
    [SerializeField]
    private JoyStick _moveStick;
    [SerializeField]
    private AmmoDisplayer _ammoBar;
    [SerializeField]
    private UIButton _fireButton;
    [SerializeField]
    private UIElement _fireButtonDimmer;
    [SerializeField]
    private HudHealth _healthBar;
    [SerializeField]
    private UIIcon _reticleIcon;
    [SerializeField]
    private UICutoffBar _reticleReload;
    [SerializeField]
    private ScoreDisplayer _score;
    [SerializeField]
    private Announcement _timeAnnouncement;    
    [SerializeField]
    private CooldownButton _abilitySlot1Button;
    [SerializeField]
    private CooldownButton _abilitySlot2Button;
    [SerializeField]
    private CooldownButton _abilitySlot3Button;
    [SerializeField]
    private CooldownButton _jumpButton;
    [SerializeField]
    private CommunicatonButton _communicationButton;
    /// <summary>
    /// General message queue; fed by game manager announcements and achievement awards, and given
    /// the team announcement during setup.
    /// </summary>
    [SerializeField]
    private Announcement _announcement;
    [SerializeField]
    private WaypointController _waypoint;
    [SerializeField]
    private UIIcon _characterIcon;

    [SerializeField]
    private UIButton _settingsButton;
    [SerializeField]
    private List<UnityEngine.UI.Graphic> _coloredList;

    /// <summary>
    /// The value to which the reticle reload bar is initially and should reset to.
    /// </summary>
    [SerializeField]
    private float _reticleReloadBarInitialValue = 0f;

    /// <summary>
    /// When false, HideHud and ShowHud both return at once; DisableHud clears it on death and
    /// EnableHud sets it again on respawn.
    /// </summary>
    private bool _isEnabled;

    /// <summary>
    /// The options menu prefab.
    /// </summary>
    [SerializeField]
    private GameObject _optionsMenuPrefab;

    /// <summary>
    /// Stores the initial screen coin size.
    /// </summary>
    private Vector3 _coinScale;
    /// <summary>
    /// Stores the i tween event used to animate mission coins.
    /// </summary>
    [SerializeField]
    private iTweenEvent _coiniTweenEvent;
    /// <summary>
    /// A list of all the children panels.
    /// </summary>
    private List<UIBaseComponentController> _children;
    /// <summary>
    /// Assigned only by SetupTouchScreen, so under WASD it stays null and HideHud and ShowHud skip
    /// the input toggles.
    /// </summary>
    private InputStrategyTouchScreen _touchInput;
    /// <summary>
    /// Maps the three ability slots and the jump slot to their buttons; every slot lookup elsewhere
    /// in this class goes through it.
    /// </summary>
    private Dictionary<Enums.AbilitySlot, CooldownButton> _cooldownButtonsByAbilitySlot;
    /// <summary>
    /// Both default positions are captured in SetupTouchScreen before any aim or movement input can
    /// move the controls.
    /// </summary>
    private Vector2 _fireButtonDefaultPosition;
    private Vector2 _moveStickDefaultPosition;
    /// <summary>
    /// The hit marker image
    /// </summary>
    [SerializeField]
    private Image _hitMarker = null;
    /// <summary>
    /// Whether or not the fire button is an image or just a larger tap area.
    /// </summary>
    private PersistentBool _useFireButtonAreaInsteadOfImage;
    /// <summary>
    /// Whether the joystick resets after interactions end.
    /// </summary>
    private PersistentBool _movementJoystickDynamicallyRelocates;
    /// <summary>
    /// The timer used to query the hit marker visibility state.
    /// </summary>
    private float _hitMarkerTimer;
    /// <summary>
    /// The duration that the hit marker is displayed.
    /// </summary>
    private const float HIT_MARKER_DURATION = .07f;
    /// <summary> 
    /// Stores whether the hit marker is active; 
    /// </summary>
    private bool _hitMarkerActive;
    /// <summary>
    /// The switch weapon button
    /// </summary>
    [SerializeField]
    private Button _switchWeaponButton;
    /// <summary>
    /// The transform of the middle point to where the weapon icons animate to.
    /// </summary>
    [SerializeField]
    private RectTransform _weaponSwitchMiddle;
    /// <summary>
    /// The primary weapon image.
    /// </summary>
    [SerializeField]
    private Image _primaryWeaponIcon;
    /// <summary>
    /// The secondary weapon image.
    /// </summary>
    [SerializeField]
    private Image _secondaryWeaponIcon;


    /// <summary>
    /// Awake runs before ConstructHUD, so the slot map and both settings exist before any setup
    /// code reads them.
    /// </summary>
    private void Awake()
    {
        // Persistent flags stored under the keys "FireButton" (default true) and "DynamicJoystick"
        // (default false); while the first is true, SetupTouchScreen leaves the fire button out of
        // the touch button list.
        _useFireButtonAreaInsteadOfImage = new PersistentBool("FireButton", true);
        _movementJoystickDynamicallyRelocates = new PersistentBool("DynamicJoystick", false);

        // These cached sizes become the denominators of SaveJson, so a save after a resolution
        // change still divides by the size seen here.
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
        _isEnabled = true;

        _cooldownButtonsByAbilitySlot = new Dictionary<Enums.AbilitySlot, CooldownButton>();
        _cooldownButtonsByAbilitySlot.Add(Enums.AbilitySlot.Slot1, _abilitySlot1Button);
        _cooldownButtonsByAbilitySlot.Add(Enums.AbilitySlot.Slot2, _abilitySlot2Button);
        _cooldownButtonsByAbilitySlot.Add(Enums.AbilitySlot.Slot3, _abilitySlot3Button);
        _cooldownButtonsByAbilitySlot.Add(Enums.AbilitySlot.Jump, _jumpButton);

        // The challenge subscription is made only in Challenge mode; OnDestroy repeats the same
        // test, so the removal matches the subscription while the mode stays unchanged.
        if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.Challenge)
        {
            ChallengeMode.ChallengeProgressUpdatedEvent += OnChallengeProgressChanged;
        }

        BBLGameManager.Instance.PerspectiveModeChanged += PerspectiveModeChanged;
    }

    void OnDestroy()
    {
        if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.Challenge)
        {
            ChallengeMode.ChallengeProgressUpdatedEvent -= OnChallengeProgressChanged;
        }

        BBLGameManager.Instance.PerspectiveModeChanged -= PerspectiveModeChanged;

        // The announcement handler is attached in SetupGameModeEvents and is removed here rather
        // than in OnDisable.
        if (_announcement != null)
        {
            BBLGameManager.Instance.Announcement -= _announcement.QueueMessage;
        }
    }

    /// <summary>
    /// Puts the reticle reload bar back to its configured starting value each time the game manager
    /// reports a perspective change.
    /// </summary>
    private void PerspectiveModeChanged()
    {
        _reticleReload.SetToPercent(_reticleReloadBarInitialValue);
    }

    #region Loading
    /// <summary>
    /// Spawns the standard HUD prefab for the given player; returns null, with an error logged, if
    /// the prefab cannot be loaded.
    /// </summary>
    public static Hud CreateHUD(GameObject playerGameObject, Enums.InputStrategyType inputStrategyType)
    {
        return Hud.CreateHUD(HUD_PREFAB_NAME, playerGameObject, inputStrategyType);
    }

    /// <summary>
    /// Same as the standard factory but with the tutorial prefab, moved to TUTORIAL_HUD_POSITION
    /// only when spawning succeeded.
    /// </summary>
    public static Hud CreateTutorialHUD(GameObject playerGameObject, Enums.InputStrategyType inputStrategyType)
    {
        Hud hud = Hud.CreateHUD(TUTORIAL_HUD_PREFAB_NAME, playerGameObject, inputStrategyType);
        if (hud != null)
        {
            hud.gameObject.transform.localPosition = Hud.TUTORIAL_HUD_POSITION;
        }
        return hud;
    }

    /// <summary>
    /// Loads "GUI/" plus the prefab name, spawns it rendered on top of the Main canvas, and
    /// constructs it for PlayerOne in every case. The spawned object must carry a Hud component,
    /// because the result of GetComponent is used without a check.
    /// </summary>
    private static Hud CreateHUD(string hudPrefabName, GameObject playerGameObject, Enums.InputStrategyType inputStrategyType)
    {
        GameObject headsUpDisplay = ObmeLorResources.Instance.Load("GUI/" + hudPrefabName) as GameObject;
        if (headsUpDisplay == null)
        {
            Logger.Error("Could not spawn player HUD, HUD Prefab is null: " + hudPrefabName);
            return null;
        }

        GameObject spawnedHUD = UIElementSpawner.CreateElementRenderedOnTop(headsUpDisplay, UICanvasType.Main, string.Empty, null);
        Hud spawnedHUDScript = spawnedHUD.GetComponent<Hud>();
        spawnedHUDScript.ConstructHUD(playerGameObject, inputStrategyType, Enums.LocalPlayerType.PlayerOne);

        return spawnedHUDScript;
    }
    
    /// <summary>
    /// Registers with HudManager and caches the player references that all later setup uses. The
    /// player must carry Player and EquipmentController components. The weapon is read once here,
    /// so every weapon subscription made later attaches to this instance. Children are gathered
    /// before the delayed setup starts because HideHud and ShowHud iterate that list.
    /// </summary>
    public void ConstructHUD(GameObject player, Enums.InputStrategyType inputType, Enums.LocalPlayerType hudOwner)
    {
        HudManager.Instance.AddHud(this, hudOwner);
        _playerGameObject = player;
        _playerComponent = player.GetComponent<Player>();
        _playerWeapon = player.GetComponent<EquipmentController>().CurrentWeapon;
        
        GetChildrenPanels();
        StartCoroutine(DelayedSetup(inputType));

        Color teamColor = _playerComponent.CurrentTeamColor;
        foreach (UnityEngine.UI.Graphic colored in _coloredList)
        {
            colored.color = teamColor;
        }
    }

    /// <summary>
    /// Yielding null postpones all wiring by one frame; after that the order is loadout, player
    /// info, game mode, default objects, input, layout, team announcement, activation and finally
    /// the fade in.
    /// </summary>
    private IEnumerator DelayedSetup(Enums.InputStrategyType inputType)
    {
        yield return null;

        //These functions need to be called after everything is set up because other code that might run in Start()
        //calls things like PlayerSpawned() and that causes a bunch of HUD methods to be called very early and cause errors
        SetupLoadoutObjects();
        SetupPlayerInfo();
        SetupGameMode();
        SetupDefaultObjects();

        // Subscribed here and removed in OnDisable, so each later change of input strategy reruns
        // SetupInputElements with the new type.
        InputStrategyManager.Instance.OnChangedInputStrategy += SetupInputElements;

        //if we navigated away from the arena while loading, Strategy will be null
        if (InputStrategyManager.Instance.Strategy != null)
        {
            SetupInputElements(inputType);
        }

        // Resolves to "GUI/Layouts/HudLayout"; the layout is applied only when it loads as a
        // TextAsset, and it is applied after input setup so that the hot spots it refreshes match
        // the repositioned elements.
        UnityEngine.Object layoutTextFile = ObmeLorResources.Instance.Load("GUI/" + Hud.LAYOUT_PATH);
        if (layoutTextFile != null && layoutTextFile is TextAsset)
        {
            this.ReadJson(layoutTextFile as TextAsset);
        }

        // The team message is skipped in Training mode and offline. TeamId 0 gives Blue, 1 gives
        // Red, and a missing view, a missing team or any other id leaves Spectator.
        if (_announcement != null && BBLGameManager.Instance.CurrentGameModeType != Enums.GameModeType.Training && !PhotonNetwork.offlineMode)
        {
            string teamString = SPECTATOR_TEAM;
            PhotonView playerView = PhotonView.Find(_playerComponent.OwnerId);
            if (playerView != null)
            {
                Team team = BBLGameManager.Instance.GetPlayerTeam(playerView.ownerId);
                if (team != null)
                {
                    if (team.TeamId == 0)
                    {
                        teamString = BLUE_TEAM;
                    }
                    else if (team.TeamId == 1)
                    {
                        teamString = RED_TEAM;
                    }
                }
            }

            _announcement.QueueMessage(string.Format(TEAM_ANNOUNCEMENT, teamString));
        }

        // Activation comes before ShowHud, so the fade coroutines it starts can run on this
        // object.
        gameObject.SetActive(true);

        ShowHud();
    }

    /// <summary>
    /// Passing true includes inactive children, so panels that start hidden still take part in
    /// every fade.
    /// </summary>
    private void GetChildrenPanels()
    {
        _children = new List<UIBaseComponentController>(this.GetComponentsInChildren<UIBaseComponentController>(true));
    }

    #endregion

    #region Hotspot Setup

    /// <summary>
    /// Touchscreen and Moga share the on-screen control setup, WASD hides those controls, and other
    /// strategy types leave the controls as they are. The communication button is hidden offline
    /// whichever branch ran.
    /// </summary>
    private void SetupInputElements(Enums.InputStrategyType inputType)
    {
        switch (inputType)
        {
            case Enums.InputStrategyType.Touchscreen:
            case Enums.InputStrategyType.Moga:
                SetupTouchScreen();
                break;
            case Enums.InputStrategyType.WASD:
                SetupWASD();
                break;
        }

        if (PhotonNetwork.offlineMode && _communicationButton != null)
        {
            _communicationButton.gameObject.TrySetActive(false);
        }
    }

    /// <summary>
    /// Requires an InputStrategyTouchScreen component on the player; without one it logs an error
    /// and returns before registering anything.
    /// </summary>
    private void SetupTouchScreen()
    {
        _touchInput = _playerGameObject.GetComponent<InputStrategyTouchScreen>();
        if (_touchInput == null)
        {
            Logger.Error("Hud SetupTouchScreen: touch input is null");
            return;
        }

        //move stick events
        _touchInput.MoveJoystickEvent += _moveStick.UpdateNub;
        _touchInput.MovementJoystickPlacement += _moveStick.PlaceJoystick;
        // Stored so the stick can later be placed back at this screen position.
        _moveStickDefaultPosition = _moveStick.ScreenPosition;

        //fire button events
        _fireButton.gameObject.TrySetActive(true);
        _fireButton.Action = InputStrategyBase.Actions.Fire;
        // The aim joystick moves the fire button and its dimmer under the finger in screen
        // coordinates, and ending aim restores this anchored position.
        _fireButtonDefaultPosition = _fireButton.AnchoredPosition;
        _touchInput.AimJoystickEvent += MoveFireButtonToPosition;
        _touchInput.AimingEnded += ResetFireButtonPosition;
        // With the default setting of true the fire button is not added to the touch button list;
        // its rectangle is still handed over as FireBox by UpdateHotSpots while it is active.
        if (!_useFireButtonAreaInsteadOfImage.Value)
        {
            _touchInput.Buttons.Add(_fireButton);
        }

        //cooldown buttons
        _cooldownButtonsByAbilitySlot[Enums.AbilitySlot.Slot1].Action = InputStrategyBase.Actions.AbilitySlot1;
        _touchInput.Buttons.Add(_cooldownButtonsByAbilitySlot[Enums.AbilitySlot.Slot1]);
        _cooldownButtonsByAbilitySlot[Enums.AbilitySlot.Slot2].Action = InputStrategyBase.Actions.AbilitySlot2;
        _touchInput.Buttons.Add(_cooldownButtonsByAbilitySlot[Enums.AbilitySlot.Slot2]);
        _cooldownButtonsByAbilitySlot[Enums.AbilitySlot.Slot3].Action = InputStrategyBase.Actions.AbilitySlot3;
        _touchInput.Buttons.Add(_cooldownButtonsByAbilitySlot[Enums.AbilitySlot.Slot3]);
        _cooldownButtonsByAbilitySlot[Enums.AbilitySlot.Jump].Action = InputStrategyBase.Actions.Jump;
        _touchInput.Buttons.Add(_cooldownButtonsByAbilitySlot[Enums.AbilitySlot.Jump]);

        //ammo button
        _ammoBar.Action = InputStrategyBase.Actions.Reload;
        _touchInput.Buttons.Add(_ammoBar);

        //settings button from the game hud
        if (_settingsButton != null)
        {
            _settingsButton.Action = InputStrategyBase.Actions.Pause;
            _settingsButton.ButtonClickedEvent += this.HandleSettingsButtonButtonClickedEvent;
            _touchInput.Buttons.Add(_settingsButton);
        }

        if (_switchWeaponButton != null)
        {
            // Removing before adding keeps exactly one HandleSwitchWeapons listener even when this
            // setup runs more than once.
            _switchWeaponButton.onClick.RemoveListener(HandleSwitchWeapons);
            _switchWeaponButton.onClick.AddListener(HandleSwitchWeapons);
        }

        // Runs after the fire button is activated above, because UpdateHotSpots passes on FireBox
        // only for a button that is active in the hierarchy.
        this.UpdateHotSpots(_touchInput);

        _touchInput.DisableAllInput = false;
    }

    /// <summary>
    /// The fire button and its dimmer are moved together, so the dimmer stays over the button
    /// wherever aiming places it.
    /// </summary>
    private void MoveFireButtonToPosition(Vector2 screenPosition)
    {
        _fireButton.ScreenPosition = screenPosition;
        _fireButtonDimmer.ScreenPosition = screenPosition;
    }

    private void ResetFireButtonPosition()
    {
        _fireButton.AnchoredPosition = _fireButtonDefaultPosition;
        _fireButtonDimmer.AnchoredPosition = _fireButtonDefaultPosition;
    }

    /// <summary>
    /// For keyboard input the on-screen stick, fire button and communication button are hidden.
    /// Ability use is forwarded to ActivateAbilityButton so that each slot button still shows its
    /// press.
    /// </summary>
    private void SetupWASD()
    {
        InputStrategyWASD wasd = _playerGameObject.GetComponent<InputStrategyWASD>();
        if (wasd == null)
        {
            Logger.Error("wasd input is null");
            return;
        }

        EquipmentController _equipmentController = _playerGameObject.GetComponent<EquipmentController>();
        if (_equipmentController != null)
        {
            _equipmentController.AbilityController.AbilityUsed += ActivateAbilityButton;
        }

        _moveStick.TrySetGameObjectActive(false);
        _fireButton.TrySetGameObjectActive(false);

        _communicationButton.TrySetGameObjectActive(false);
    }

    #endregion

    /// <summary>
    /// Reticle wiring needs both a reticle icon and a weapon. The reload bar drains on reload start
    /// and resume, and stops on pause, completion and weapon equip. It starts at its configured
    /// value.
    /// </summary>
    private void SetupLoadoutObjects()
    {
        if(_ammoBar != null)
        {
            _ammoBar.Initialize(_playerGameObject);
        }

        SetupWeaponIcons();

        if (_reticleIcon != null && _playerWeapon != null)
        {
            _playerWeapon.OnReticleToggle += this._reticleIcon.ToggleIcon;
            _playerWeapon.Reticle = this._reticleIcon;
            
            if (_reticleReload != null)
            {
                _playerWeapon.OnWeaponReloadStart += _reticleReload.DrainBar;
                _playerWeapon.OnWeaponReloadPause += _reticleReload.StopInterpolation;
                _playerWeapon.OnWeaponReloadComplete += _reticleReload.StopInterpolation;
                _playerWeapon.OnWeaponReloadResume += _reticleReload.DrainBar;
                _playerWeapon.OnWeaponEquip += _reticleReload.StopInterpolation;

                _reticleReload.SetToPercent(_reticleReloadBarInitialValue);
            }

            // Sticky aiming, when the player has it, draws onto the same reticle icon as the
            // weapon.
            StickyAiming stickyAiming = _playerGameObject.GetComponent<StickyAiming>();
            if (stickyAiming != null)
            {
                stickyAiming.Reticle = _reticleIcon;
            }
        }

        SetupAbilityButtons();
    }

    /// <summary>
    /// Both weapon slots must return a profile, since a null profile throws as soon as its icon
    /// path is read.
    /// </summary>
    private void SetupWeaponIcons()
    {
        WeaponProfile primary = LoadoutManager.Instance.GetEquippedWeapon(Enums.WeaponSlots.Primary);
        WeaponProfile secondary = LoadoutManager.Instance.GetEquippedWeapon(Enums.WeaponSlots.Secondary);

        _primaryWeaponIcon.sprite = ObmeLorResources.Instance.Load<Sprite>(primary.GetIconPath());
        _secondaryWeaponIcon.sprite = ObmeLorResources.Instance.Load<Sprite>(secondary.GetIconPath());
    }

    /// <summary>
    /// For every slot, an equipped ability sets that button's icon and, when the ability lists a
    /// cooldown, the button's duration; a slot with no ability hides both the button and its
    /// background.
    /// </summary>
    private void SetupAbilityButtons()
    {
        foreach (KeyValuePair<Enums.AbilitySlot, CooldownButton> buttonEntry in _cooldownButtonsByAbilitySlot)
        {
            AbilityProfile ability = LoadoutManager.Instance.GetEquippedAbility(buttonEntry.Key);
            if (ability != null)
            {
                if (ability.PropertyValues.ContainsKey(Enums.GameItemAttributeTypes.Cooldown))
                {
                    // Parsed with the invariant culture, so "2.5" means 2.5 seconds on every
                    // device locale; text that is not a number makes float.Parse throw
                    // FormatException.
                    buttonEntry.Value.CooldownDuration = float.Parse(ability.PropertyValues[Enums.GameItemAttributeTypes.Cooldown], CultureInfo.InvariantCulture);
                }

                buttonEntry.Value.ChangeIcon(ability.GetIconPath());
            }
            //no ability so hide the ability button
            else
            {
                buttonEntry.Value.ButtonBackground.TrySetActive(false);
                buttonEntry.Value.gameObject.TrySetActive(false);
            }
        }
    }

    /// <summary>
    /// Overrides a slot's cooldown length at runtime; a slot missing from the map is ignored.
    /// </summary>
    public void SetAbilityCooldown(Enums.AbilitySlot slot, float cooldownSeconds)
    {
        if (_cooldownButtonsByAbilitySlot.ContainsKey(slot))
        {
            _cooldownButtonsByAbilitySlot[slot].CooldownDuration = cooldownSeconds;
        }
    }

    /// <summary>
    /// OnWeaponEquip is subscribed and also called once at once, so lock-on wiring applies to the
    /// weapon already held. Taunts hide and restore the HUD, and respawn re-enables it. The
    /// character icon path is "GUI/Icons/Champions/" followed by the character name.
    /// </summary>
    private void SetupPlayerInfo()
    {
        if(_playerWeapon != null)
        {
            _playerWeapon.OnWeaponEquip += OnWeaponEquip;
            OnWeaponEquip();
        }

        if (_playerComponent != null)
        {
            _playerComponent.TauntStart += HideHud;
            _playerComponent.TauntComplete += ShowHud;

            _playerComponent.RespawnedEvent += this.EnableHud;

            _characterIcon.CreateIcon("GUI/Icons/Champions/" + _playerComponent.CharacterName, 1f);
        }

        // When a health bar exists, the player must have a Health component. Heal, regeneration,
        // damage and generic changes all refresh the bar, and the direct UpdateHealth call syncs
        // it with the current value before any event fires.
        if (_playerGameObject != null && _healthBar != null)
        {
            Health health = _playerGameObject.GetComponent<Health>();
            health.OnHeal += this._healthBar.UpdateHealth;
            health.OnRegen += this._healthBar.UpdateHealth;
            health.OnDeath += this._healthBar.PlayerKilled;
            health.OnDamage += this._healthBar.UpdateHealth;
            health.HealthChanged += _healthBar.UpdateHealth;

            health.OnDeath += HandlePlayerHealthOnDeath;
            _healthBar.UpdateHealth(health);
        }
    }

    #region GameMode Specific
    
    /// <summary>
    /// The time display is hidden until the game manager pushes a time; waypoint display and
    /// direction come from the game manager, and a match end hides the HUD.
    /// </summary>
    private void SetupGameModeEvents()
    {
        if (_timeAnnouncement != null)
        {
            _timeAnnouncement.Hide();
            BBLGameManager.Instance.UpdateGameTime += _timeAnnouncement.ShowTimeLeft;
            BBLGameManager.Instance.DisplayTimeAnnouncement += _timeAnnouncement.DisplayForDuration;
        }

        if (_announcement != null)
        {
            BBLGameManager.Instance.Announcement += _announcement.QueueMessage;
        }

        if (_waypoint != null)
        {
            BBLGameManager.Instance.ShowWaypoint += _waypoint.DisplayWaypoint;
            BBLGameManager.Instance.PointWaypoint += _waypoint.PointInDirection;
        }

        BBLGameManager.Instance.OnMatchEnded += HandleMatchEnded;
    }
    /// <summary>
    /// Score and timer are switched off first and then back on per mode: Challenge shows only the
    /// timer, the four competitive modes show both, and any other mode, Training included, shows
    /// neither. Event wiring follows regardless of mode.
    /// </summary>
    private void SetupGameMode()
    {
        this._score.TrySetGameObjectActive(false);
        this._timeAnnouncement.TrySetGameObjectActive(false);
        
        switch (BBLGameManager.Instance.CurrentGameModeType)
        {
            case Enums.GameModeType.Challenge:
                this._timeAnnouncement.TrySetGameObjectActive(true);
                break;

            case Enums.GameModeType.DeathMatch:
            case Enums.GameModeType.CaptureTheFlag:
            case Enums.GameModeType.FreeForAll:
                this._score.TrySetGameObjectActive(true);
                this._timeAnnouncement.TrySetGameObjectActive(true);
                break;

            case Enums.GameModeType.WeeklyChallenge:
                this._score.TrySetGameObjectActive(true);
                this._timeAnnouncement.TrySetGameObjectActive(true);
                break;
        }

        SetupGameModeEvents();
    }
    #endregion

    #region DefaultObjects
    /// <summary>
    /// Achievements feed the announcement queue, and the waypoint starts hidden. The score handler
    /// is attached before UpdateCurrentScore is called, so any UpdateScore raised by that call
    /// already reaches the display.
    /// </summary>
    private void SetupDefaultObjects()
    {
        if (_announcement != null)
        {
            AchievementManager.Instance.OnAchievementAwarded += _announcement.QueueMessage;
        }

        if (_waypoint != null)
        {
            _waypoint.DisplayWaypoint(false);
            _waypoint.gameObject.SetActive(false);
        }

        if (_score != null)
        {
            BBLGameManager.Instance.UpdateScore += _score.UpdateScore;
            _score.Initialize(BBLGameManager.Instance.CurrentGameModeType);
            BBLGameManager.Instance.UpdateCurrentScore();
        }
    }
    #endregion

    /// <summary>
    /// The stick's rectangle serves as both the movement box and the stick bounds. FireBox is set
    /// only while the fire button is active in the hierarchy; otherwise the strategy keeps whatever
    /// FireBox it had.
    /// </summary>
    public void UpdateHotSpots(InputStrategyTouchScreen touchStrategy)
    {
        if (_moveStick != null)
        {
            touchStrategy.MovementBox = _moveStick.ElementTransform;
            touchStrategy.MovementStickBounds = _moveStick.ElementTransform;
        }

        if (_fireButton != null && _fireButton.gameObject.activeInHierarchy)
        {
            touchStrategy.FireBox = _fireButton.ElementTransform;
        }
    }

    private void ResetMoveStickToDefaultPosition()
    {
        _moveStick.PlaceJoystick(_moveStickDefaultPosition, false);
    }

    #region Settings
    /// <summary>
    /// The menu opens only when no menu is open, the player and prefab exist, and reload is not
    /// disabled. The player loses control and the HUD fades out; the popup spawns on the Popup
    /// canvas, and its SettingsClosed event leads to OptionsClosed, which reverses these steps.
    /// </summary>
    public void HandleSettingsButtonButtonClickedEvent(UIButton button)
    {
        if (!_isOptionsOpen && _playerComponent != null && _optionsMenuPrefab != null)
        {
            if (!_playerComponent.EquipmentControllerComponent.ReloadDisabled)
            {
                _isOptionsOpen = true;
                _playerComponent.ToggleControllability(false);
                HideHud();
                GameObject settingsMenu = UIElementSpawner.CreateElementRenderedOnTop(_optionsMenuPrefab, UICanvasType.Popup, string.Empty, null);
                if (settingsMenu != null)
                {
                    UIInGameSettings settingsScript = settingsMenu.GetComponent<UIInGameSettings>();
                    if (settingsScript != null)
                    {
                        settingsScript.SettingsClosed += OptionsClosed;
                    }
                }
            }
        }
    }
    #endregion

    #region Weapon Switching
    /// <summary>
    /// The icon swap animation runs only when the equipment controller reports that the switch
    /// happened.
    /// </summary>
    public void HandleSwitchWeapons()
    {
        if(_playerComponent.EquipmentControllerComponent.SwitchWeapon())
        {
            StartCoroutine(SwitchWeaponIcons());
        }
    }

    /// <summary>
    /// Both icons glide to the middle point and shrink to zero over 0.25 s. After a 0.26 s wait
    /// (0.25 + 0.01) they tween back to their saved positions and scales. The sprites are exchanged
    /// while the icons are still at zero scale, so the exchange cannot be seen.
    /// </summary>
    private IEnumerator SwitchWeaponIcons()
    {
        float tweenDuration = COIN_ANIMATION_DURATION;
        Vector3 scaleTo = new Vector3(.2f, .2f, .2f);
        Vector3 originalPrimaryPosition = _primaryWeaponIcon.rectTransform.position;
        Vector3 originalSecondaryPosition = _secondaryWeaponIcon.rectTransform.position;
        Vector3 originalPrimaryScale = _primaryWeaponIcon.transform.localScale;
        Vector3 originalSecondaryScale = _secondaryWeaponIcon.transform.localScale;

        iTween.MoveTo(_primaryWeaponIcon.gameObject, _weaponSwitchMiddle.position, tweenDuration);
        iTween.ScaleTo(_primaryWeaponIcon.gameObject, Vector3.zero, tweenDuration);

        iTween.MoveTo(_secondaryWeaponIcon.gameObject, _weaponSwitchMiddle.position, tweenDuration);
        iTween.ScaleTo(_secondaryWeaponIcon.gameObject, Vector3.zero, tweenDuration);

        yield return new WaitForSeconds(tweenDuration + .01f);

        iTween.MoveTo(_primaryWeaponIcon.gameObject, originalPrimaryPosition, tweenDuration);
        iTween.ScaleTo(_primaryWeaponIcon.gameObject, originalPrimaryScale, tweenDuration);

        iTween.MoveTo(_secondaryWeaponIcon.gameObject, originalSecondaryPosition, tweenDuration);
        iTween.ScaleTo(_secondaryWeaponIcon.gameObject, originalSecondaryScale, tweenDuration);

        Sprite primarySprite = _primaryWeaponIcon.sprite;
        _primaryWeaponIcon.sprite = _secondaryWeaponIcon.sprite;
        _secondaryWeaponIcon.sprite = primarySprite;
    }
    #endregion

    /// <summary>
    /// Mirrors the settings opening in reverse: the flag clears, the HUD fades in and control
    /// returns to the player.
    /// </summary>
    private void OptionsClosed()
    {
        _isOptionsOpen = false;
        ShowHud();
        _playerComponent.ToggleControllability(true);
    }

    /// <summary>
    /// In WeeklyChallenge the layout switches to the death-cam set of elements; otherwise
    /// DisableHud hides the HUD and keeps it hidden until the respawn event calls EnableHud. The
    /// hit marker is cleared in both cases.
    /// </summary>
    private void HandlePlayerHealthOnDeath(DamageInfo info)
    {
        _isOptionsOpen = false;

        if (BBLGameManager.Instance.CurrentGameModeType == Enums.GameModeType.WeeklyChallenge)
        {
            SwitchToDeathCamHud();
        }
        else
        {
            DisableHud();
        }

        _hitMarker.enabled = false;
        _hitMarkerActive = false;
    }

    /// <summary>
    /// Activates the ability button.
    /// </summary>
    /// <param name="slot">Slot.</param>
    private void ActivateAbilityButton(Enums.AbilitySlot slot)
    {
        if (_cooldownButtonsByAbilitySlot.ContainsKey(slot))
        {
            // Raises a release at the button's own screen position, so a keyboard-triggered
            // ability shows the same button response as a tap.
            _cooldownButtonsByAbilitySlot[slot].RaiseButtonReleased(_cooldownButtonsByAbilitySlot[slot].ScreenPosition);
        }
    }

    /// <summary>
    /// Runs on every equip of the weapon cached in ConstructHUD and links sticky aiming lock events
    /// to the reticle's lock-on display. Only a positive TargetDuration replaces the lock-on
    /// interpolation time; zero or less keeps the current value.
    /// </summary>
    private void OnWeaponEquip()
    {
        StickyAiming stickyAiming = _playerGameObject.GetComponent<StickyAiming>();

        if (_reticleIcon != null)
        {
            HudLockOn hudLockOn = _reticleIcon.GetComponent<HudLockOn>();
            if(stickyAiming != null && hudLockOn != null)
            { 
                stickyAiming.OnSetLock += hudLockOn.SetLock;
                if(_playerWeapon.Profile.TargetDuration > 0f)
                {
                    hudLockOn.InterpolationDuration = _playerWeapon.Profile.TargetDuration;
                }
            }
        }
    }

    /// <summary>
    /// The winning team is ignored; any match end simply fades the HUD out.
    /// </summary>
    private void HandleMatchEnded(Enums.TeamNumbers winningTeam)
    {
        HideHud();
    }

    /// <summary>
    /// Does nothing while disabled. StopAllCoroutines ends any fade in progress and also every
    /// other coroutine on this behaviour, such as the hit marker and the weapon icon swap. Every
    /// child and the root panel then fade to zero over _fadeDuration (0.5 s by default), and touch
    /// buttons, firing and the joystick are blocked.
    /// </summary>
    public void HideHud()
    {
        if (!_isEnabled)
        {
            return;
        }

        //make sure we don't have any fade in coroutines already running
        StopAllCoroutines();

        foreach (var child in _children)
        {
            StartCoroutine(child.FadeTo(0.0f, _fadeDuration));
        }

        if (_touchInput != null)
        {
            _touchInput.DisableAllButtonInput = true;
            _touchInput.DisableFiring = true;
            _touchInput.DisableJoystick = true;
        }

        StartCoroutine(_panel.FadeTo(0.0f, _fadeDuration));
    }

    /// <summary>
    /// Shows a hit marker depending on whether the player hit a critical
    /// location on the target.
    /// </summary>
    /// <param name="critical">True if the player was hit in the critical location, false otherwise.</param>
    public void ShowHitMarker(bool critical)
    {
        // Resetting the timer while the marker is already showing restarts its 0.07 s window
        // without starting a second coroutine; only the colour changes, red for critical hits and
        // white otherwise.
        _hitMarkerTimer = 0f;

        if (_hitMarker != null)
        {
            if(critical)
            {
                _hitMarker.color = Color.red;
            }
            else
            {
                _hitMarker.color = Color.white;
            }

            if(!_hitMarkerActive)
            {
                StartCoroutine(DisplayHitMarker(critical));
            }
        }
        else
        {
            Debug.LogWarning("Hit marker is null.");
        }
    }

    /// <summary>
    /// Adds the frame time until the total passes 0.07 s. At 60 fps (about 0.0167 s a frame), four
    /// frames give 0.067, which is still within the window, and the fifth gives 0.083, which ends
    /// it, so the marker lasts about five frames.
    /// </summary>
    private IEnumerator DisplayHitMarker(bool critical)
    {
        _hitMarkerActive = true;
        _hitMarker.enabled = true;

        while (_hitMarkerTimer <= HIT_MARKER_DURATION)
        {
            _hitMarkerTimer += Time.deltaTime;
            yield return null;
        }

        _hitMarkerActive = false;
        _hitMarker.enabled = false;
    }

    /// <summary>
    /// Disables the HUD.
    /// </summary>
    private void DisableHud()
    {
        // HideHud runs before the flag is cleared, because HideHud returns early once _isEnabled
        // is false.
        this.HideHud();
        _isEnabled = false;
    }

    /// <summary>
    /// Shows the HUD.
    /// </summary>
    public void ShowHud()
    {
        // Refuses to show while disabled or after the game has ended; otherwise it reverses
        // HideHud, fading everything to full opacity and unblocking touch input.
        if (!_isEnabled || BBLGameManager.Instance.GameEnded)
        {
            return;
        }

        //make sure not to stack fade in coroutines
        StopAllCoroutines();

        foreach (var child in _children)
        {
            StartCoroutine(child.FadeTo(1.0f, _fadeDuration));
        }

        if (_touchInput != null)
        {
            _touchInput.DisableAllButtonInput = false;
            _touchInput.DisableFiring = false;
            _touchInput.DisableJoystick = false;
        }

        StartCoroutine(_panel.FadeTo(1.0f, _fadeDuration));
    }

    /// <summary>
    /// Called on respawn; the flag must be set first, or ShowHud would return without doing
    /// anything.
    /// </summary>
    private void EnableHud()
    {
        _isEnabled = true;
        ShowHud();
    }

    /// <summary>
    /// Leaves only the score, a permanently shown timer and the settings button visible, hiding
    /// every control, status and message element.
    /// </summary>
    public void SwitchToDeathCamHud()
    {
        _moveStick.TrySetGameObjectActive(false);
        _ammoBar.TrySetGameObjectActive(false);
        _fireButton.TrySetGameObjectActive(false);
        _healthBar.TrySetGameObjectActive(false);
        _reticleIcon.TrySetGameObjectActive(false);
        _reticleReload.TrySetGameObjectActive(false);
        _score.TrySetGameObjectActive(true);

        _timeAnnouncement.TrySetGameObjectActive(true);
        _timeAnnouncement.DisplayPermanently();

        _abilitySlot1Button.TrySetGameObjectActive(false);
        _abilitySlot2Button.TrySetGameObjectActive(false);
        _abilitySlot3Button.TrySetGameObjectActive(false);
        _jumpButton.TrySetGameObjectActive(false);
        _communicationButton.TrySetGameObjectActive(false);
        _announcement.TrySetGameObjectActive(false);
        _waypoint.TrySetGameObjectActive(false);
        _characterIcon.TrySetGameObjectActive(false);
        _settingsButton.TrySetGameObjectActive(true);
    }

    #region Saving/Loading
    /// <summary>
    /// Detaches the handlers attached during setup and empties the touch strategy's button list, so
    /// a later setup registers buttons into an empty list. The announcement handler on the game
    /// manager is removed in OnDestroy instead.
    /// </summary>
    void OnDisable()
    {
        InputStrategyManager.Instance.OnChangedInputStrategy -= SetupInputElements;

        if (_playerComponent != null)
        {
            _playerComponent.TauntStart -= HideHud;
            _playerComponent.TauntComplete -= ShowHud;

            _playerComponent.RespawnedEvent -= this.EnableHud;

            EquipmentController _equipmentController = _playerComponent.GetComponent<EquipmentController>();
            if (_equipmentController != null)
            {
                _equipmentController.AbilityController.AbilityUsed -= ActivateAbilityButton;
            }            
        }

        if (_touchInput != null)
        {
            _touchInput.Buttons.Clear();
            _touchInput.CloseExtendedButtonsCallback -= _communicationButton.CloseSubButton;
        }

        if (_playerGameObject != null)
        {
            if (_healthBar != null)
            {
                Health health = _playerGameObject.GetComponent<Health>();
                health.OnDamage -= this._healthBar.UpdateHealth;
                health.OnDeath -= this._healthBar.PlayerKilled;
                health.OnDeath -= HandlePlayerHealthOnDeath;
                health.OnHeal -= this._healthBar.UpdateHealth;
                health.OnRegen -= this._healthBar.UpdateHealth;
                health.HealthChanged -= _healthBar.UpdateHealth;
            }

            if (_playerWeapon != null && _reticleReload != null)
            {
                _playerWeapon.OnWeaponReloadStart -= _reticleReload.DrainBar;
                _playerWeapon.OnWeaponReloadPause -= _reticleReload.StopInterpolation;
                _playerWeapon.OnWeaponReloadComplete -= _reticleReload.StopInterpolation;
                _playerWeapon.OnWeaponReloadResume -= _reticleReload.DrainBar;
                _playerWeapon.OnWeaponEquip -= _reticleReload.StopInterpolation;
            }
        }

        BBLGameManager.Instance.OnMatchEnded -= HandleMatchEnded;

        if (_score != null)
        {
            BBLGameManager.Instance.UpdateScore -= _score.UpdateScore;
        }

        if (_timeAnnouncement != null)
        {
            BBLGameManager.Instance.UpdateGameTime -= _timeAnnouncement.ShowTimeLeft;
            BBLGameManager.Instance.DisplayTimeAnnouncement -= _timeAnnouncement.DisplayForDuration;
        }

        if (_waypoint != null)
        {
            BBLGameManager.Instance.ShowWaypoint -= _waypoint.DisplayWaypoint;
            BBLGameManager.Instance.PointWaypoint -= _waypoint.PointInDirection;
        }

        if (_announcement != null)
        {
            AchievementManager.Instance.OnAchievementAwarded -= _announcement.QueueMessage;
        }
    }

    /// <summary>
    /// Walks a flat token stream. A "name" property selects the first direct child with that name,
    /// or no child if none matches. The "x" and "y" values that follow are screen fractions applied
    /// to that child; on a 1920-pixel-wide screen, x 0.25 becomes 480. Values for an unmatched name
    /// are skipped, and unknown properties log a warning.
    /// </summary>
    private void ReadJson(TextAsset file)
    {
        if (file == null)
        {
            Logger.Error("file is null");
        }

        ObmeLor.Common.JsonParser.JsonReader reader = new ObmeLor.Common.JsonParser.JsonReader(file.text);
        if(!reader.Read())
        {
            Logger.Warning("end of json");
        }

        UIElement uiElement = null;
        while (!reader.EndOfJson)
        {
            if (reader.Token == ObmeLor.Common.JsonParser.JsonToken.PropertyName)
            {
                string value = (string)reader.Value;
                if (value == NAME_PROPERTY)
                {
                    uiElement = null;
                    if (reader.Read())
                    {
                        for (int i = 0; i < this.transform.childCount; ++i)
                        {
                            if (this.transform.GetChild(i).name == (string)reader.Value)
                            {
                                uiElement = this.transform.GetChild(i).GetComponent<UIElement>();
                                break;
                            }
                        }
                    }
                }
                else if (value == X_PROPERTY)
                {
                    if (uiElement != null && reader.Read())
                    {
                        float? parsedX = ObmeLor.Common.Parsers.ParseFloat(reader.Value);
                        if (parsedX != null)
                        {
                            uiElement.ScreenPosition = new Vector2(parsedX.Value * Screen.width, uiElement.ScreenPosition.y);
                        }
                    }
                }
                else if (value == Y_PROPERTY)
                {
                    if (uiElement != null && reader.Read())
                    {
                        float? parsedY = ObmeLor.Common.Parsers.ParseFloat(reader.Value);
                        if (parsedY != null)
                        {
                            uiElement.ScreenPosition = new Vector2(uiElement.ScreenPosition.x, parsedY.Value * Screen.height);
                        }
                    }
                }
                else
                {
                    Logger.Warning("unknown property: " + value);
                }
            }
            // Advances one token per loop pass; a property handler that has already read its value
            // leaves this call to step past that value.
            reader.Read();
        }
        
        // Hot spots are refreshed only for a touchscreen strategy, so touch areas follow the moved
        // elements.
        InputStrategyBase inputStrategy = _playerGameObject.GetComponent<InputStrategyBase>();
        if (inputStrategy != null)
        {
            if (inputStrategy.InputType == Enums.InputStrategyType.Touchscreen)
            {
                this.UpdateHotSpots((InputStrategyTouchScreen)inputStrategy);
            }
        }
    }

    /// <summary>
    /// Writes one object holding a repeated name, x and y triple for each direct child with a
    /// UIElement, dividing by the sizes captured in Awake; 480 on a 1920-pixel-wide screen is saved
    /// as 0.25. ReadJson depends on each name coming before its x and y, which this order keeps.
    /// </summary>
    public void SaveJson(string filePath)
    {
        ObmeLor.Common.JsonParser.JsonWriter writer = new ObmeLor.Common.JsonParser.JsonWriter(new StreamWriter(filePath));

        UIElement uiElement = null;
        writer.WriteObjectStart();
        for (int i = 0; i < this.transform.childCount; ++i)
        {
            uiElement = this.transform.GetChild(i).GetComponent<UIElement>();
            if (uiElement != null)
            {
                writer.WritePropertyName(NAME_PROPERTY);
                writer.Write(uiElement.name);
                writer.WritePropertyName(X_PROPERTY);
                writer.Write((double)(uiElement.ScreenPosition.x / _screenWidth));
                writer.WritePropertyName(Y_PROPERTY);
                writer.Write((double)(uiElement.ScreenPosition.y / _screenHeight));
            }
        }
        writer.WriteObjectEnd();
        // Flushing before Close makes sure the buffered JSON reaches the file.
        writer.TextWriter.Flush();
        writer.TextWriter.Close();
    }
    #endregion // Saving/Loading

    private void HandleOnBackButtonPressed()
    {
        this.HandleSettingsButtonButtonClickedEvent(null);
    }

    /// <summary>
    /// Starts the slot's cooldown display with a null argument; a slot missing from the map is
    /// ignored.
    /// </summary>
    public void StartAbilityCooldownButton(Enums.AbilitySlot slot)
    {
        if (_cooldownButtonsByAbilitySlot.ContainsKey(slot))
        {
            _cooldownButtonsByAbilitySlot[slot].StartCooldown(null);            
        }
    }

    private void OnChallengeProgressChanged()
    {
    }
}
