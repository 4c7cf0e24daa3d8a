/*
 * Gathers the string keys shared with SplitForce: field names inside a variation, goal names to
 * track, and test names that identify each test. The test classes use these as switch case labels
 * and as constructor arguments, which is why they are const.
 */
using UnityEngine;
using UnitySplitForce;

namespace LanvaVia 
{
	public class SplitForceConstants
	{
		/// <summary>
		/// The test classes' CreateInstance methods spell some of these as literals, such as
		/// "ShowItems" and "LimitLow", so a rename here has to be matched there as well.
		/// </summary>
		public class FieldNames
		{
			public const string LIMITLOW = "LimitLow";
			public const string LIMITHIGH = "LimitHigh";
			public const string SHOW_LARGE_KEY_BUTTON = "Show Large Key Button";
			public const string ALLOW_SOFT_CURRENCY_PURCHASES = "Allow Soft Currency Purchases";
			public const string EXCHANGE_RATE = "Exchange Rate";
			public const string MYSTERY_BOX_PRICE = "Mystery Box Price";
			public const string MYSTERY_BOX_APPEARS_ONLY_ONCE = "Mystery Box Appears Only Once";
			public const string SHOW_COLLECTION_ITEMS = "ShowItems";
		}

		/// <summary>
		/// Used as case labels in TrackSingleGoal; a goal name missing from a test's switch is not
		/// reported.
		/// </summary>
		public class GoalNames
		{
			public const string TIME_PLAYED_SINCE_STARTUP = "Time Played Since Startup";
			public const string MATCHES_PLAYED = "Matches Played";
			public const string KEY_BUTTON_PRESSED = "Key Button Pressed";
			public const string SOFT_CURRENCY = "Soft Currency";
			public const string HARD_CURRENCY = "Hard Currency";
			public const string BOX_PURCHASED = "Box Purchased";
			public const string CHALLENGE_PLAYED = "Challenge Played";
			public const string MYSTERY_BOX_UNLOCKED = "Mystery Box Unlocked";
			public const string MYSTERY_BOX_MENU_VISIT = "Mystery Box Menu Visit";
		}

		/// <summary>
		/// Passed to GetVariation, TrackVariation and EndVariation as the key that identifies the
		/// test.
		/// </summary>
		public class TestNames
		{
			public const string MATCH_LENGTH = "Match Length";
			public const string KEY_MENU = "Key Menu";
			public const string KEY_PURCHASING_TEST = "Key Purchasing Test";
			public const string MYSTERY_BOX_PRICE_TEST = "Mystery Box Price Test";
			public const string MYSTERY_BOX_APPEARANCE_TEST = "Mystery Box Appearance Test";
			public const string ITEM_COLLECTION_TEST = "Item Collection Test";
		}
	}
}
