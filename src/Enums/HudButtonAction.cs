/*
 * HUD button actions; None is 0, so an unassigned field holds None, and the rest cover movement,
 * combat, ability slots, communication and consumables.
 */
namespace Enums
{
    public enum HudButtonAction
    {
        None,
        Jump,
        Fire,
        Melee,
        AbilitySlot1,
        AbilitySlot2,
        AbilitySlot3,
        Reload,
        Communication,
        Taunt,
        Follow,
        Ping,
        Help, 
        Consumable,
        ConsumableBar
    }
}
