/*
 * Shows the icon of the ability in one slot for the champion on display. On a champion or ability
 * selection it picks the equipped ability if the displayed champion is the player's current one,
 * and otherwise that champion's default ability for the slot. It reloads the sprite only when that
 * ability differs from the one already shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayEquippedAbility : UIProfileSelectedHandler 
{
    [SerializeField] private Enums.AbilitySlot _slot;
    [SerializeField] private Image _abilityIcon;
    private AbilityProfile _displayedAbility;

    protected override void HandleChampionProfileSelected(ChampionProfile profile)
    {
        base.HandleChampionProfileSelected(profile);

        CheckAbilityChange();
    }

    protected override void HandleAbilityProfileSelected(AbilityProfile profile)
    {
        base.HandleAbilityProfileSelected(profile);

        CheckAbilityChange();
    }

    private void CheckAbilityChange()
    {
        AbilityProfile ability = GetAbilityToDisplay();

        // The first call always loads the sprite; later calls skip loading when the same ability
        // comes back, for example when the same champion is reselected.
        if (_displayedAbility == null || _displayedAbility != ability)
        {
            _abilityIcon.sprite = ability.LoadSprite();
        }

        _displayedAbility = ability;
    }

    private AbilityProfile GetAbilityToDisplay()
    {
        AbilityProfile ability = null;

        // This comparison decides between the live loadout and the champion's defaults.
        if (MainMenuCharacterDisplayerController.Instance.DisplayedChampion == LoadoutManager.Instance.GetCurrentPlayerProfile())
        {
            // display ability for currently loaded character
            ability = LoadoutManager.Instance.GetEquippedAbility(_slot);
        }
        else
        {
            // display default character ability
            var champ = MainMenuCharacterDisplayerController.Instance.DisplayedChampion;

            // Each slot reads its own default label; a slot outside these three leaves ability
            // null.
            switch (_slot)
            {
                case Enums.AbilitySlot.Slot1:
                    ability = ProfileManager.Instance.GetProfile<AbilityProfile>(champ.DefaultAbilitySlot1Label);
                    break;
                case Enums.AbilitySlot.Slot2:
                    ability = ProfileManager.Instance.GetProfile<AbilityProfile>(champ.DefaultAbilitySlot2Label);
                    break;
                case Enums.AbilitySlot.Slot3:
                    ability = ProfileManager.Instance.GetProfile<AbilityProfile>(champ.DefaultAbilitySlot3Label);
                    break;
            }
        }



        return ability;
    }
}
