/*
 * Labels for the five daily reward days, each made of the shared prefix followed by the day
 * number.
 */
using UnityEngine;

namespace Constants
{
	public class DailyRewardConstants
	{
		public const string DAILY_REWARD_PREFIX = "dy";
		public const string DAY_ONE_LABEL = "dy1";
		public const string DAY_TWO_LABEL = "dy2";
		public const string DAY_THREE_LABEL = "dy3";
		public const string DAY_FOUR_LABEL = "dy4";
		public const string DAY_FIVE_LABEL = "dy5";
	}
}
