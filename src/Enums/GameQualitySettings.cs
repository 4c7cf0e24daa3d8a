/*
 * Quality levels ordered from High at 0 down to Low at 2.
 */
namespace Enums
{
    public enum GameQualitySettings
    {
        High = 0,
        Medium,
        Low
    }
}
