/*
 * Four main menu states, with Home at zero as the default.
 */
namespace Enums
{
    public enum MainMenuState
    {
        Home, 
        CustomizeChampion, 
        IAP,
        Matchmaking
    }
}
