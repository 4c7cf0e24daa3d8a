/*
 * Six ad-rule conditions, each paired with its negation, covering purchases and elapsed time.
 */
namespace Enums
{
    public enum AdRuleType
    {
        HasPurchasedAmount,
        HasNotPurchasedAmount,
        HasMadePurchaseWithinDays,
        HasNotMadePurchaseWithinDays,
        TimeHasElapsed,
        TimeHasNotElapsed
    }
}
