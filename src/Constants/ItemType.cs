/*
 * Ten item categories, whose underlying values run 0 to 9 in declaration order.
 */
namespace Constants
{
	public enum ItemType
	{
		champion,
		skin,
		weapon,
		ability,
		statusEffect,
		melee,
		consumable,
		armor,
		accountIcon,
		inAppPurchase
	}
}
