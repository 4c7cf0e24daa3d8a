/*
 * Owns one ability slot. Setup reads an ability profile's attributes, stores the timing values,
 * and adds one AbilityBase component per effect, numbered by list position. UseAbility enforces
 * the cooldown, runs every component locally, sends the same call to other clients by RPC, blocks
 * reload, ability use and weapon switching for the cast duration, and starts the HUD cooldown. A
 * receiver rebuilds its components from the profile label when it holds a different profile, so
 * component lists and indices match on both sides. Components report follow-up events through
 * ComponentEvent, which is forwarded in the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class AbilitySlotController : MonoBehaviour 
{
    /// <summary>
    /// The method names the RPCs are sent to; they must match the receiving methods' names.
    /// </summary>
    private const string USE_ABILITY_RPC_NAME       = "UseAbilityRPC";
    private const string COMPONENT_EVENT_RPC_NAME   = "ComponentEventRPC";

    [SerializeField]
    private PhotonView _photonView;
    [SerializeField]
    private Player _player;
    /// <summary>
    /// Identifies this slot for the loadout lookup, the HUD call and the RPC arguments, where it is
    /// sent as its enum name string.
    /// </summary>
    [SerializeField]
    private Enums.AbilitySlot _slot;

    /// <summary>
    /// The profile the components were last built from; its GameItemId is compared with incoming
    /// labels to decide whether to rebuild.
    /// </summary>
    private AbilityProfile _profile;
    /// <summary>
    /// A component's position in this list is its Index, which is how ComponentEventRPC addresses a
    /// single component.
    /// </summary>
    private List<AbilityBase> _abilityComponents;

    /// <summary>
    /// Raw profile values in seconds; AbilityDuration and AbilityCooldown apply the
    /// player-controlled modifiers when they are read.
    /// </summary>
    private float _abilityDuration;
    private float _abilityCooldown;
    /// <summary>
    /// Holds the time at which the cooldown ends, not the time of the last use; the starting value
    /// of zero lets the first use pass.
    /// </summary>
    private float _lastAbilityTime;
    private float _abilityCastDuration;

    // Ability multipliers that can be controlled by the player
    public float AbilityPotencyMultiplier
    {
        get;
        set;
    }

    /// <summary>
    /// Durations use this value live in AbilityDuration, but Setup bakes it into component timings,
    /// so a change reaches those components only when Setup runs again. AbilityPotencyMultiplier
    /// works the same way for strength values.
    /// </summary>
    public float AbilityDurationMultiplier
    {
        get;
        set;
    }

    /// <summary>
    /// Seconds subtracted from the profile cooldown: a 10 second cooldown with an offset of 2 gives
    /// 8.
    /// </summary>
    public float AbilityCooldownOffSet
    {
        get;
        set;
    }

    public float AbilityCooldown
    {
        get
        {
            return _abilityCooldown - AbilityCooldownOffSet;
        }
    }

    public float AbilityDuration
    {
        get
        {
            return _abilityDuration * AbilityDurationMultiplier;
        }
    }

    public AbilityProfile Profile
    {
        get
        {
            return _profile;
        }
    }

    /// <summary>
    /// Compares against the end time set by UseAbility: after a use at 100 with an 8 second
    /// cooldown this stays true until 108.
    /// </summary>
    public bool OnCooldown
    {
        get
        {
            return Time.time < _lastAbilityTime;
        }
    }

    private void Start()
    {
        // An empty or destroyed serialized reference falls back to the root object's component.
        _photonView = _photonView != null ? _photonView : transform.root.GetComponent<PhotonView>();
        _player     = _player != null ? _player : transform.root.GetComponent<Player>();

        // Defaults used when a profile lacks AbilityDuration, CastDuration or Cooldown. Setup
        // never restores them, so a later profile without one of these attributes keeps the
        // previous profile's value.
        _abilityDuration            = 4f;
        _abilityCooldown            = 10f;
        _abilityCastDuration        = 1f;
        AbilityDurationMultiplier   = 1f;
        AbilityPotencyMultiplier    = 1f;
        _lastAbilityTime            = 0f;

        // Subscribed here and removed in OnDestroy; each perspective change rebuilds the slot from
        // the equipped loadout.
        BBLGameManager.Instance.PerspectiveModeChanged  += PerspectiveModeChanged;
        // Requires the LoadoutManager and ProfileManager instances to exist when Start runs.
        Setup( LoadoutManager.Instance.GetEquippedAbility( _slot ) );
    }

    private void PerspectiveModeChanged()
    {
        Setup( LoadoutManager.Instance.GetEquippedAbility( _slot ) );
    }

    /// <summary>
    /// Resolves a label through ProfileManager. If the lookup yields null, the overload below logs
    /// a warning and keeps the old components.
    /// </summary>
    public void Setup( string profileLabel )
    {
        AbilityProfile profile = ProfileManager.Instance.GetAbilityProfile( profileLabel );
        Setup( profile );
    }

    public void Setup( AbilityProfile profile )
    {
        _profile = profile;

        // A null profile still clears _profile, so UseAbility then refuses to fire, but the
        // previous components stay attached.
        if( profile == null )
        {
            Logger.Warning( "Ability Profile is null!" );
            return;
        }

        // Removes the previous profile's components before new ones are added, so a rebuild does
        // not stack effects.
        if( _abilityComponents != null )
        {
            foreach( var abilityComponent in _abilityComponents )
            {
                Destroy( abilityComponent );
            }
        }

        // Reset passive modifications for weapon
        AugmentManager.Instance.ResetAugments( true, false );

        // Filled in the order of _profile.Properties, and one attribute can add several
        // components, so indices follow that order rather than the attribute count.
        _abilityComponents = new List<AbilityBase>();

        // Floats are parsed with the invariant culture. A malformed number or bool throws out of
        // Setup before the Index loop runs, which leaves _abilityComponents partly filled.
        foreach( GameItemAttribute attribute in _profile.Properties )
        {
            switch( attribute.GameItemAttributeType )
            {
                case Enums.GameItemAttributeTypes.AbilityDuration:
                    {
                        // The duration multiplier is applied in AbilityDuration, not here.
                        _abilityDuration = float.Parse( attribute.Value, CultureInfo.InvariantCulture );
                    }
                    break;
                case Enums.GameItemAttributeTypes.CastDuration:
                    {
                        _abilityCastDuration = float.Parse( attribute.Value, CultureInfo.InvariantCulture );
                    }
                    break;
                case Enums.GameItemAttributeTypes.Cooldown:
                    {
                        _abilityCooldown = float.Parse( attribute.Value, CultureInfo.InvariantCulture );
                    }
                    break;
                // Value is "delay,duration": "0.5,3" with a duration multiplier of 2 gives Delay
                // 0.5 and AutoFireDuration 6. With fewer than two fields the component is still
                // added, with its timings unset.
                case Enums.GameItemAttributeTypes.AutoFire:
                    {
                        AutoFireAbility ability = gameObject.AddComponent<AutoFireAbility>();
                        string[] autoFireTimeStrings = attribute.Value.Split(',' );

                        if( autoFireTimeStrings.Length >= 2 )
                        {
                            ability.Delay               = float.Parse( autoFireTimeStrings[0], CultureInfo.InvariantCulture );
                            ability.AutoFireDuration    = float.Parse( autoFireTimeStrings[1], CultureInfo.InvariantCulture ) * AbilityDurationMultiplier;
                        }

                        _abilityComponents.Add( ability );
                    }
                    break;
                // Scaled by potency: 20 with a potency of 1.5 gives 30.
                case Enums.GameItemAttributeTypes.ModifyMovementSpeed:
                    {
                        ModifySpeedAbility ability      = gameObject.AddComponent<ModifySpeedAbility>();
                        ability.MovementModifierPercent = float.Parse( attribute.Value, CultureInfo.InvariantCulture ) * AbilityPotencyMultiplier;
                        _abilityComponents.Add( ability );
                    }
                    break;
                // Value is "index,event". The index uses int.Parse with the current culture. Only
                // the FullBody list separates this case from PlayUpperAnimationEvent, which is
                // otherwise identical.
                case Enums.GameItemAttributeTypes.PlayAnimationEvent:
                    {
                        PlayAnimationEventAbility ability   = gameObject.AddComponent<PlayAnimationEventAbility>();
                        string[] animationStrings           = attribute.Value.Split( ',' );

                        if( animationStrings.Length >= 2 )
                        {
                            ability.AnimationIndex = int.Parse( animationStrings[0] );
                            ability.AnimationList = Enums.AnimationListType.FullBody;
                            ability.ParseStringToAnimationEvent( animationStrings[1] );
                        }

                        _abilityComponents.Add( ability );
                    }
                    break;
                case Enums.GameItemAttributeTypes.PlayUpperAnimationEvent:
                    {
                        PlayAnimationEventAbility ability   = gameObject.AddComponent<PlayAnimationEventAbility>();
                        string[] animationStrings           = attribute.Value.Split( ',' );

                        if( animationStrings.Length >= 2 )
                        {
                            ability.AnimationIndex  = int.Parse( animationStrings[0] );
                            ability.AnimationList   = Enums.AnimationListType.UpperBody;
                            ability.ParseStringToAnimationEvent( animationStrings[1] );
                        }

                        _abilityComponents.Add( ability );
                    }
                    break;
                // The first field is always parsed as a bool, so a value with no bool there
                // throws. The vanish prefab name is optional.
                case Enums.GameItemAttributeTypes.Cloak:
                    {
                        CloakingAbility ability     = gameObject.AddComponent<CloakingAbility>();
                        string[] abilitySettings    = attribute.Value.Split(',');

                        ability.CloakWhileMoving                = bool.Parse( abilitySettings[0] );

                        if( abilitySettings.Length >= 2 )
                        {
                            ability.VanishEffectPrefabName      = abilitySettings[1];
                        }
                        
                        _abilityComponents.Add( ability );
                    }
                    break;
                // Like the other strength values, the parsed value is multiplied by potency.
                case Enums.GameItemAttributeTypes.ModifyMaxHealth:
                    {
                        ModifyMaxHealthAbility ability  = gameObject.AddComponent<ModifyMaxHealthAbility>();
                        ability.ChangeHealthToPercentage  = float.Parse( attribute.Value, CultureInfo.InvariantCulture ) * AbilityPotencyMultiplier;
                        _abilityComponents.Add( ability );
                    }
                    break;
                // Value holds ';'-separated "timeToLive,prefabName" entries, one
                // SpawnPrefabAbility each: "2,A;3,B" with a duration multiplier of 1.5 gives
                // TimeToLive values of 3 and 4.5. An entry with fewer than two fields still adds a
                // component with no settings.
                case Enums.GameItemAttributeTypes.SpawnPrefabAtPlayer:
                    {
                        string[] prefabStrings  = attribute.Value.Split( ';' );
                        for( int i = 0; i < prefabStrings.Length; i++ )
                        {
                            SpawnPrefabAbility ability  = gameObject.AddComponent<SpawnPrefabAbility>();
                            string[] prefabSettings     = prefabStrings[i].Split( ',' );

                            if( prefabSettings.Length >= 2 )
                            {
                                ability.TimeToLive      = float.Parse( prefabSettings[0], CultureInfo.InvariantCulture ) * AbilityDurationMultiplier;
                                ability.PrefabName      = prefabSettings[1];
                            }

                            _abilityComponents.Add( ability );
                        }
                    }
                    break;
                // Same format as SpawnPrefabAtPlayer, but each prefab is parented to this
                // controller's transform.
                case Enums.GameItemAttributeTypes.SpawnPrefabAsChild:
                    {
                        string[] prefabStrings = attribute.Value.Split(';');
                        for( int i = 0; i < prefabStrings.Length; i++ )
                        {
                            SpawnPrefabAbility ability  = gameObject.AddComponent<SpawnPrefabAbility>();
                            string[] prefabSettings     = prefabStrings[i].Split( ',' );

                            if( prefabSettings.Length >= 2 )
                            {
                                ability.TimeToLive          = float.Parse( prefabSettings[0], CultureInfo.InvariantCulture ) * AbilityDurationMultiplier;
                                ability.PrefabName          = prefabSettings[1];
                                ability.ParentTransform     = transform;
                            }

                            _abilityComponents.Add( ability );
                        }
                    }
                    break;
                // Same format, parented to the character model's angle transform, so _player must
                // already be resolved when Setup runs; Start resolves it before its first Setup
                // call.
                case Enums.GameItemAttributeTypes.SpawnPrefabAtAngleController:
                    {
                        string[] prefabStrings  = attribute.Value.Split( ';' );
                        for( int i = 0; i < prefabStrings.Length; i++ )
                        {
                            SpawnPrefabAbility ability  = gameObject.AddComponent<SpawnPrefabAbility>();
                            string[] prefabSettings     = prefabStrings[i].Split( ',' );

                            if( prefabSettings.Length >= 2 )
                            {
                                ability.TimeToLive      = float.Parse( prefabSettings[0], CultureInfo.InvariantCulture ) * AbilityDurationMultiplier;
                                ability.PrefabName      = prefabSettings[1];
                                ability.ParentTransform = _player.CharacterModelComponent.AngleTransform;
                            }

                            _abilityComponents.Add( ability );
                        }
                    }
                    break;
                // Same format, with IsAimed set instead of a parent.
                case Enums.GameItemAttributeTypes.SpawnPrefabAtReticle:
                    {
                        string[] prefabStrings = attribute.Value.Split(';');
                        for( int i = 0; i < prefabStrings.Length; i++ )
                        {
                            SpawnPrefabAbility ability  = gameObject.AddComponent<SpawnPrefabAbility>();
                            string[] prefabSettings     = prefabStrings[i].Split( ',' );

                            if( prefabSettings.Length >= 2 )
                            {
                                ability.TimeToLive      = float.Parse( prefabSettings[0], CultureInfo.InvariantCulture ) * AbilityDurationMultiplier;
                                ability.PrefabName      = prefabSettings[1];
                                ability.IsAimed         = true;
                            }

                            _abilityComponents.Add( ability );
                        }
                    }
                    break;
                case Enums.GameItemAttributeTypes.ModifyDamageForDuration:
                    {
                        IncreaseDamageAbility ability   = gameObject.AddComponent<IncreaseDamageAbility>();
                        ability.DamageMultiplier        = float.Parse( attribute.Value, CultureInfo.InvariantCulture ) * AbilityPotencyMultiplier;
                        _abilityComponents.Add( ability );
                    }
                    break;
                // Value is "seconds,lockOnBool". When both fields are present, the weapon is
                // disabled and lock-on follows the second field.
                case Enums.GameItemAttributeTypes.DisableAttack:
                    {
                        DisableAttackAbility ability    = gameObject.AddComponent<DisableAttackAbility>();
                        string[] disableSettings        = attribute.Value.Split(',');

                        if( disableSettings.Length >= 2 )
                        {
                            ability.DisableForSeconds   = float.Parse( disableSettings[0], CultureInfo.InvariantCulture ) * AbilityDurationMultiplier;
                            ability.DisableWeapon       = true;
                            ability.DisableLockOn       = bool.Parse( disableSettings[1] );
                        }

                        _abilityComponents.Add( ability );
                    }
                    break;
                // Value is "duration,amount[,canAim]". Only the duration is scaled, and
                // CanPerformAiming keeps its default when there is no third field.
                case Enums.GameItemAttributeTypes.ForceInput:
                    {
                        ForceInputAbility ability   = gameObject.AddComponent<ForceInputAbility>();
                        string[] forceSettings      = attribute.Value.Split( ',' );

                        if( forceSettings.Length >= 2 )
                        {
                            ability.ForceInputDuration  = float.Parse( forceSettings[0], CultureInfo.InvariantCulture ) * AbilityDurationMultiplier;
                            ability.ForceInputAmount    = float.Parse( forceSettings[1], CultureInfo.InvariantCulture );

                            if( forceSettings.Length >= 3 )
                            {
                                ability.CanPerformAiming    = bool.Parse( forceSettings[2] );
                            }
                        }

                        _abilityComponents.Add( ability );
                    }
                    break;
                // Divides by potency instead of multiplying, and treats a potency of zero as 1:
                // 0.5 with potency 2 gives 0.25, and with potency 0 gives 0.5.
                case Enums.GameItemAttributeTypes.ModifyRateOfFire:
                    {
                        ModifyRateOfFireAbility ability = gameObject.AddComponent<ModifyRateOfFireAbility>();
                        ability.RateOfFireMultiplier    = ( float.Parse( attribute.Value, CultureInfo.InvariantCulture ) / ( AbilityPotencyMultiplier == 0.0f ? 1.0f : AbilityPotencyMultiplier ) );
                        _abilityComponents.Add( ability );
                    }
                    break;
                // Uses the same divide-by-potency rule as the rate-of-fire case.
                case Enums.GameItemAttributeTypes.ModifyReloadSpeed:
                    {
                        ModifyReloadSpeedAbility ability    = gameObject.AddComponent<ModifyReloadSpeedAbility>();
                        ability.ReloadMultiplier            = ( float.Parse( attribute.Value, CultureInfo.InvariantCulture ) / ( AbilityPotencyMultiplier == 0.0f ? 1.0f : AbilityPotencyMultiplier ) );
                        _abilityComponents.Add( ability );
                    }
                    break;
                // Value is "delay,fireType"; the delay is not scaled by the duration multiplier.
                case Enums.GameItemAttributeTypes.ChangeFireType:
                    {
                        ChangeFireTypeAbility ability   = gameObject.AddComponent<ChangeFireTypeAbility>();
                        string[] fireSettings           = attribute.Value.Split( ',' );

                        if( fireSettings.Length >= 2 )
                        {
                            ability.Delay               = float.Parse( fireSettings[0], CultureInfo.InvariantCulture );
                            ability.ParseFireType( fireSettings[1] );
                        }

                        _abilityComponents.Add( ability );
                    }
                    break;
                // Value is "size,expansion"; only the size multiplier is scaled by potency.
                case Enums.GameItemAttributeTypes.ModifyProjectileSize:
                    {
                        ProjectileSizeModifier ability  = gameObject.AddComponent<ProjectileSizeModifier>();
                        string[] sizeSettings           = attribute.Value.Split( ',' );

                        if( sizeSettings.Length >= 2 )
                        {
                            ability.SizeMultiplier      = float.Parse( sizeSettings[0], CultureInfo.InvariantCulture ) * AbilityPotencyMultiplier;
                            ability.ParseRateOfExpansion( sizeSettings[1] );
                        }

                        _abilityComponents.Add( ability );
                    }
                    break;
                // Splits on ';' rather than ',', as "multiplier;effects", which keeps any commas
                // inside the effects part intact. The effects are loaded right after parsing.
                case Enums.GameItemAttributeTypes.ModifyDamageForShots:
                    {
                        ProjectileDamageModifier ability   = gameObject.AddComponent<ProjectileDamageModifier>();
                        string[] modifierSettings           = attribute.Value.Split( ';' );

                        if( modifierSettings.Length >= 2 )
                        {
                            ability.DamageMultiplier        = float.Parse( modifierSettings[0], CultureInfo.InvariantCulture ) * AbilityPotencyMultiplier;
                            ability.ParseEffectsString( modifierSettings[1] );
                            ability.LoadEffects();
                        }

                        _abilityComponents.Add( ability );
                    }
                    break;
                // Value is "duration,heldPrefabName"; the duration is scaled by the duration
                // multiplier.
                case Enums.GameItemAttributeTypes.SpawnWeaponReplacementPrefab:
                    {
                        SpawnHeldPrefabAbility ability  = gameObject.AddComponent<SpawnHeldPrefabAbility>();
                        string[] replaceSettings        = attribute.Value.Split(',');

                        if( replaceSettings.Length >= 2 )
                        {
                            ability.WeaponDisabledDuration  = float.Parse( replaceSettings[0], CultureInfo.InvariantCulture ) * AbilityDurationMultiplier;
                            ability.HeldPrefabName          = replaceSettings[1];
                        }

                        _abilityComponents.Add( ability );
                    }
                    break;
                // Jump height is used as parsed, with no multiplier.
                case Enums.GameItemAttributeTypes.JumpToHeight:
                    {
                        JumpAbility ability = gameObject.AddComponent<JumpAbility>();
                        ability.JumpHeight  = float.Parse( attribute.Value, CultureInfo.InvariantCulture );

                        _abilityComponents.Add( ability );
                    }
                    break;
                case Enums.GameItemAttributeTypes.AddMelee:
                    {
                        MeleeAbility ability = gameObject.AddComponent<MeleeAbility>();
                        _abilityComponents.Add( ability );
                    }
                    break;
                // FiringMode adds no component; attribute types with no case are skipped in the
                // same way.
                case Enums.GameItemAttributeTypes.FiringMode:
                    break;
                case Enums.GameItemAttributeTypes.ModifyProtection:
                    {
                        ShieldAbility ability       = gameObject.AddComponent<ShieldAbility>();
                        ability.ProtectionPercentage  = float.Parse( attribute.Value, CultureInfo.InvariantCulture ) * AbilityPotencyMultiplier;
                        _abilityComponents.Add( ability );
                    }
                    break;
                // The raw value is used as the material name; EquipWeapon below likewise passes
                // its value through unparsed as a profile name.
                case Enums.GameItemAttributeTypes.ReplaceCharacterMaterial:
                    {
                        ReplaceCharacterMaterialAbility ability = gameObject.AddComponent<ReplaceCharacterMaterialAbility>();
                        ability.MaterialName                    = attribute.Value;

                        _abilityComponents.Add( ability );
                    }
                    break;
                case Enums.GameItemAttributeTypes.ModifyHealthRegen:
                    {
                        ModifyHealthRegenAbility ability    = gameObject.AddComponent<ModifyHealthRegenAbility>();
                        ability.HealthRegenModifier         = float.Parse( attribute.Value, CultureInfo.InvariantCulture ) * AbilityPotencyMultiplier;

                        _abilityComponents.Add( ability );
                    }
                    break;
                case Enums.GameItemAttributeTypes.EquipWeapon:
                    {
                        EquipWeaponAbility ability  = gameObject.AddComponent<EquipWeaponAbility>();
                        ability.WeaponProfileName   = attribute.Value;

                        _abilityComponents.Add( ability );
                    }
                    break;
            }
        }

        // These properties are assigned only after every component is created, so code in a
        // component's Awake cannot see them.
        for( int i = 0; i < _abilityComponents.Count; i++ )
        {
            AbilityBase ab  = _abilityComponents[i];
            ab.Profile      = _profile;
            ab.Controller   = this;
            ab.Index        = i;
        }
    }

    /// <summary>
    /// Returns true only when the cooldown has passed and a profile is loaded; AbilityController
    /// raises AbilityUsed only on true.
    /// </summary>
    public bool UseAbility()
    {
        bool used = false;

        // A call with no profile loaded still passes this check and restarts the cooldown below.
        if( Time.time > _lastAbilityTime )
        {
            // Example: a use at 100 with a 10 second cooldown and an offset of 2 sets the end to
            // 108.
            _lastAbilityTime = Time.time + AbilityCooldown;

            if( _profile != null )
            {
                used = true;

                // Cant reload during effect if update is in TDM // We use jump for lobby and we dont want to stop the reload if they jump
                if( _profile.GameItemId != "jump" )
                {
                    _player.EquipmentControllerComponent.TryCancelReload();
                }

                // Runs the effects locally first, then asks other clients to run the same profile
                // label for this slot.
                UseAbilityRPC( _profile.GameItemId );
                _photonView.RPC( USE_ABILITY_RPC_NAME, PhotonTargets.Others, _profile.GameItemId, _slot.ToString() );

                // Blocks reload, ability use and weapon switching until the cast duration has
                // passed.
                StartCoroutine( DisableActionsForCastDuration() );

                // Starts the HUD cooldown display for this slot for player one, using the modified
                // cooldown.
                HudManager.Instance.StartAbilityCooldown( _slot, Enums.LocalPlayerType.PlayerOne, AbilityCooldown );
            }
            else
            {
                Logger.Debug( "Cannot use ability, there is none loaded." );
            }
        }

        return used;
    }

    /// <summary>
    /// The three flags are cleared only when the wait completes; the wait length is taken from
    /// _abilityCastDuration when the coroutine starts.
    /// </summary>
    private IEnumerator DisableActionsForCastDuration()
    {
        _player.EquipmentControllerComponent.ReloadDisabled = true;
        _player.EquipmentControllerComponent.AbilitiesDisabled = true;
        _player.EquipmentControllerComponent.SwitchWeaponDisabled = true;

        yield return new WaitForSeconds( _abilityCastDuration );

        _player.EquipmentControllerComponent.ReloadDisabled = false;
        _player.EquipmentControllerComponent.AbilitiesDisabled = false;
        _player.EquipmentControllerComponent.SwitchWeaponDisabled = false;
    }

    /// <summary>
    /// Also serves as the receiving path: plays the ability sound, rebuilds from the label if the
    /// held profile differs, then calls Use on every component in index order.
    /// </summary>
    public void UseAbilityRPC( string profileLabel )
    {
        if( _player != null )
        {
            _player.PlaySound( Enums.AudioEventType.Ability );
        }

        // Rebuilding here lets a client whose held profile differs, or who has none, still run the
        // sender's ability.
        if( _profile == null || _profile.GameItemId != profileLabel )
        {
            Setup( profileLabel );
        }

        foreach( var ability in _abilityComponents )
        {
            ability.Use();
        }
    }

    /// <summary>
    /// Components reach this through AbilityBase.CallRPCEvent; a profile must be loaded, because
    /// _profile.GameItemId is read here.
    /// </summary>
    public void ComponentEvent( int index, string key )
    {
        ComponentEventRPC( index, key, _profile.GameItemId );
        _photonView.RPC( COMPONENT_EVENT_RPC_NAME, PhotonTargets.Others, index, key, _profile.GameItemId, _slot.ToString() );
    }

    /// <summary>
    /// Rebuilds when the label differs, as UseAbilityRPC does, then passes the key to one
    /// component; an index outside the list is ignored.
    /// </summary>
    public void ComponentEventRPC( int index, string key, string profileLabel )
    {
        if( _player != null )
        {
            _player.PlaySound( Enums.AudioEventType.Ability );
        }

        if( _profile == null || _profile.GameItemId != profileLabel )
        {
            Setup( profileLabel );
        }

        if( index >= 0 && index < _abilityComponents.Count )
        {
            _abilityComponents[index].OnRPCEvent( key );
        }
    }

    /// <summary>
    /// Restores neutral multipliers and a zero offset. Components already built keep the values
    /// they were given until Setup runs again.
    /// </summary>
    public void ResetAbilityStats()
    {
        AbilityCooldownOffSet       = 0.0f;
        AbilityDurationMultiplier   = 1.0f;
        AbilityPotencyMultiplier    = 1.0f;
    }

    private void OnDestroy()
    {
        // Removes the handler added in Start.
        BBLGameManager.Instance.PerspectiveModeChanged  -= PerspectiveModeChanged;
    }
}
