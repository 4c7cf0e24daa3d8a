/*
 * Tutorial kinds, with None at zero as the default.
 */
namespace Enums
{
    public enum TutorialType
    {
        None,
        PurchasingTutorial,
        MatchmakingTutorial,
        HudTutorial
    }
}
