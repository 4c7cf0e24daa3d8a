/*
 * Base for UI parts that react to equip-menu selections. In Awake it subscribes to all five grid
 * events twice, once with the general HandleProfileSelected and once with the type-specific
 * handler, so a selection runs both, general first. Each handler records the profile, and
 * subclasses override the handlers they need and call base to keep that record. When an inventory
 * fetch succeeds, the last selection is replayed through the same pair of handlers. All these
 * subscriptions are to static events and are removed in OnDestroy.
 */
using UnityEngine;

public abstract class UIProfileSelectedHandler : UIBaseComponentController 
{
    /// <summary>
    /// Written by every handler; only UpdateSelectedProfileState reads it.
    /// </summary>
    private BaseProfile _lastSelectedProfile;

    /// <summary>
    /// A subclass that overrides Awake must call base, or it receives no selections.
    /// </summary>
    protected virtual void Awake()
    {
        // Because the subscriptions are made in Awake, the handlers run even while this component
        // is disabled, until it is destroyed.
        UIEquipMenuChampionGridController.ChampionSelected += HandleProfileSelected;
        UIEquipMenuChampionGridController.ChampionSelected += HandleChampionProfileSelected;

        UIEquipMenuWeaponGridController.WeaponSelected += HandleProfileSelected;
        UIEquipMenuWeaponGridController.WeaponSelected += HandleWeaponProfileSelected;

        UIEquipMenuSkinGridController.SkinSelected += HandleProfileSelected;
        UIEquipMenuSkinGridController.SkinSelected += HandleSkinProfileSelected;

        UIEquipMenuArmorGridController.ArmorSelected += HandleProfileSelected;
        UIEquipMenuArmorGridController.ArmorSelected += HandleArmorProfileSelected;

        UIEquipMenuAbilityGridController.AbilitySelected += HandleProfileSelected;
        UIEquipMenuAbilityGridController.AbilitySelected += HandleAbilityProfileSelected;

        UserInventoryManager.FetchInventorySucceeded += UpdateSelectedProfileState;
    }

    protected virtual void HandleProfileSelected(BaseProfile profile)
    {
        _lastSelectedProfile = profile;
    }

    #region Profile Selection Handling
    protected virtual void HandleChampionProfileSelected(ChampionProfile champProfile)
    {
        _lastSelectedProfile = champProfile;
    }

    protected virtual void HandleWeaponProfileSelected(WeaponProfile weaponProfile)
    {
        _lastSelectedProfile = weaponProfile;
    }

    protected virtual void HandleSkinProfileSelected(SkinProfile skinProfile)
    {
        _lastSelectedProfile = skinProfile;
    }

    protected virtual void HandleArmorProfileSelected(ArmorProfile armorProfile)
    {
        _lastSelectedProfile = armorProfile;
    }

    protected virtual void HandleAbilityProfileSelected(AbilityProfile abilityProfile)
    {
        _lastSelectedProfile = abilityProfile;
    }
    #endregion

    /// <summary>
    /// Replays the selection in the same order as a live one: the general handler first, then the
    /// handler matching the runtime type. For example, a stored SkinProfile calls
    /// HandleProfileSelected and then HandleSkinProfileSelected. Nothing happens before the first
    /// selection.
    /// </summary>
    private void UpdateSelectedProfileState()
    {
        if (_lastSelectedProfile != null)
        {
            HandleProfileSelected(_lastSelectedProfile);

            if (_lastSelectedProfile is ChampionProfile)
            {
                HandleChampionProfileSelected(_lastSelectedProfile as ChampionProfile);
            }
            else if (_lastSelectedProfile is WeaponProfile)
            {
                HandleWeaponProfileSelected(_lastSelectedProfile as WeaponProfile);
            }
            else if (_lastSelectedProfile is SkinProfile)
            {
                HandleSkinProfileSelected(_lastSelectedProfile as SkinProfile);
            }
            else if (_lastSelectedProfile is ArmorProfile)
            {
                HandleArmorProfileSelected(_lastSelectedProfile as ArmorProfile);
            }
            else if (_lastSelectedProfile is AbilityProfile)
            {
                HandleAbilityProfileSelected(_lastSelectedProfile as AbilityProfile);
            }
        }
    }

    /// <summary>
    /// Must mirror Awake exactly; a missed removal would leave a static event holding this
    /// destroyed component.
    /// </summary>
    protected virtual void OnDestroy()
    {
        UIEquipMenuChampionGridController.ChampionSelected -= HandleProfileSelected;
        UIEquipMenuChampionGridController.ChampionSelected -= HandleChampionProfileSelected;

        UIEquipMenuWeaponGridController.WeaponSelected -= HandleProfileSelected;
        UIEquipMenuWeaponGridController.WeaponSelected -= HandleWeaponProfileSelected;

        UIEquipMenuSkinGridController.SkinSelected -= HandleProfileSelected;
        UIEquipMenuSkinGridController.SkinSelected -= HandleSkinProfileSelected;

        UIEquipMenuArmorGridController.ArmorSelected -= HandleProfileSelected;
        UIEquipMenuArmorGridController.ArmorSelected -= HandleArmorProfileSelected;

        UIEquipMenuAbilityGridController.AbilitySelected -= HandleProfileSelected;
        UIEquipMenuAbilityGridController.AbilitySelected -= HandleAbilityProfileSelected;

        UserInventoryManager.FetchInventorySucceeded -= UpdateSelectedProfileState;
    }
}
