namespace Constants
{
    /// <summary>
    /// Constants used to define durations for player features (in seconds, unless otherwise stated)
    /// </summary>
	public class DurationConstants
	{
            /// <summary>
            /// 24 h × 3600 s = 86400.
            /// </summary>
            public const int TWENTY_FOUR_HOUR_IN_SECONDS = 86400;
            public const int ONE_WEEK_IN_SECONDS = TWENTY_FOUR_HOUR_IN_SECONDS * 7;
	}
}
