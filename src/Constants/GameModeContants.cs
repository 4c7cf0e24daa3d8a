/*
 * Holds four weekly challenge tier thresholds, rising in steps of ten from 10 to 40.
 */
namespace Constants	
{		
	public class GameModeContants
	{
		public class WeeklyChallenge
		{
			public const int TIER_1 = 10;
			public const int TIER_2 = 20;
			public const int TIER_3 = 30;
			public const int TIER_4 = 40;
		}
	}
}
