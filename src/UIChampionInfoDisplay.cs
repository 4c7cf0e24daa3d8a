/*
 * Detail panel for the equip menu. It listens to the static selection events of the skin,
 * champion, weapon and ability grids and shows the sub-panel that matches the selected profile's
 * type. It then writes the profile name into the shared title and fills that sub-panel's fields.
 * Every handler follows the same order: choose the sub-panel, set the common info, then set the
 * type-specific text. Subscriptions are made in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIChampionInfoDisplay : UIBaseComponentController
{
    private const string CONFIRMATION_MESSAGE = "READY FOR BATTLE?";

    #region Inspector variables

    [SerializeField]
    private Text _title;

    #region Weapon profile fields

    [SerializeField]
    private Text _damage;

    [SerializeField]
    private Text _fireRate;

    [SerializeField]
    private Text _clipSize;

    [SerializeField]
    private Text _reloadTime;

    #endregion

    #region Champion profile fields

    [SerializeField]
    private Text _championDescription;

    #endregion

    #region Skin profile fields

    [SerializeField]
    private Text _skinDescription;

    #endregion

    #region Ability profile fields

    [SerializeField]
    private Text _abilityDescription;

    [SerializeField]
    private Text _abilityCooldown;

    #endregion

    #region Weapon profile UI
    /// <summary>
    /// Containers for the four sub-panels. ToggleUiItemsForProfile calls EnableMeDisableThem on the
    /// one matching the selection and passes the other three as arguments.
    /// </summary>
    [SerializeField]
    private UIBaseComponentController _weaponProfileDisplay;

    #endregion

    #region Champion profile UI
    [SerializeField]
    private UIBaseComponentController _championProfileDisplay;

    #endregion

    #region Skin profile display
    [SerializeField]
    private UIBaseComponentController _skinProfileDisplay;

    #endregion

    #region Ability profile display
    [SerializeField]
    private UIBaseComponentController _abilityProfileDisplay;

    #endregion

    #endregion

    #region Init

    #region Unity lifecycle

    /// <summary>
    /// Subscribing in Awake means only selections raised after this object has woken up are shown;
    /// an earlier selection does not reach this panel.
    /// </summary>
    private void Awake()
    {
        SubscribeToEvents();
    }

    #endregion

    private void SubscribeToEvents()
    {
        UIEquipMenuSkinGridController.SkinSelected += HandleSkinSelected;
        UIEquipMenuChampionGridController.ChampionSelected += HandleChampionSelected;
        UIEquipMenuWeaponGridController.WeaponSelected += HandleWeaponSelected;
        UIEquipMenuAbilityGridController.AbilitySelected += HandleAbilitySelected;
    }

    #endregion

    #region Due to UI lifecycle

    private void HandleAbilitySelected(AbilityProfile selectedAbility)
    {
        ToggleUiItemsForProfile(selectedAbility);
        DisplayCommonInfoForProfile(selectedAbility);
        // The ability description comes from DescriptionWithServerValues rather than the plain
        // Description used for skins and champions. The cooldown text is read straight from
        // PropertyValues by the Cooldown attribute key.
        _abilityDescription.text = selectedAbility.DescriptionWithServerValues();
        _abilityCooldown.text = selectedAbility.PropertyValues[Enums.GameItemAttributeTypes.Cooldown];
    }

    private void HandleSkinSelected(SkinProfile selectedSkin)
    {
        ToggleUiItemsForProfile(selectedSkin);
        DisplayCommonInfoForProfile(selectedSkin);
        // Skins and champions fill only a description field besides the shared title.
        _skinDescription.text = selectedSkin.Description;
    }

    private void HandleChampionSelected(ChampionProfile selectedChampion)
    {
        ToggleUiItemsForProfile(selectedChampion);
        DisplayCommonInfoForProfile(selectedChampion);
        _championDescription.text = selectedChampion.Description;
    }

    private void HandleWeaponSelected(WeaponProfile selectedWeapon)
    {
        ToggleUiItemsForProfile(selectedWeapon);
        DisplayCommonInfoForProfile(selectedWeapon);
        // Weapon stats are converted with plain ToString, with no units or rounding added.
        _damage.text = selectedWeapon.Damage.ToString();
        _fireRate.text = selectedWeapon.FireRate.ToString();
        _clipSize.text = selectedWeapon.AmmoCapacity.ToString();
        _reloadTime.text = selectedWeapon.ReloadTime.ToString();
    }

    /// <summary>
    /// Tests the profile against the four types in order with is. Any other profile type throws a
    /// UnityException, so a new profile type needs a branch here before its selection event is
    /// wired to this panel.
    /// </summary>
    private void ToggleUiItemsForProfile(BaseProfile profile)
    {
        if (profile is WeaponProfile) {
            _weaponProfileDisplay.gameObject.EnableMeDisableThem(_championProfileDisplay.gameObject, _skinProfileDisplay.gameObject, _abilityProfileDisplay.gameObject);
        } else if (profile is ChampionProfile) {
            _championProfileDisplay.gameObject.EnableMeDisableThem(_weaponProfileDisplay.gameObject, _skinProfileDisplay.gameObject, _abilityProfileDisplay.gameObject);
        } else if (profile is SkinProfile) {
            _skinProfileDisplay.gameObject.EnableMeDisableThem(_weaponProfileDisplay.gameObject, _championProfileDisplay.gameObject, _abilityProfileDisplay.gameObject);
        } else if (profile is AbilityProfile) {
            _abilityProfileDisplay.gameObject.EnableMeDisableThem(_weaponProfileDisplay.gameObject, _championProfileDisplay.gameObject, _skinProfileDisplay.gameObject);
        } else {
            throw new UnityException("Profile type not handled!");
        }
    }

    /// <summary>
    /// Setting the title is the only step shared by all four handlers.
    /// </summary>
    private void DisplayCommonInfoForProfile(BaseProfile profile)
    {
        SetTitleTextForProfile(profile);
    }

    private void SetTitleTextForProfile(BaseProfile profile)
    {
        _title.text = profile.Name;
    }

    /// <summary>
    /// The events are static, so without this removal they would keep this destroyed component
    /// referenced and later write to its destroyed Text fields.
    /// </summary>
    private void OnDestroy()
    {
        UnsubscribeToEvents();
    }

    private void UnsubscribeToEvents()
    {
        UIEquipMenuSkinGridController.SkinSelected -= HandleSkinSelected;
        UIEquipMenuChampionGridController.ChampionSelected -= HandleChampionSelected;
        UIEquipMenuWeaponGridController.WeaponSelected -= HandleWeaponSelected;
        UIEquipMenuAbilityGridController.AbilitySelected -= HandleAbilitySelected;
    }

    #endregion
}
