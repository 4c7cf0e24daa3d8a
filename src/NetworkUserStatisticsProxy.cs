using System;
using System.Collections.Generic;

/// <summary>
/// This proxy class provides an interface for the code to request user statistics
/// provided in the Enums.UserStat enum.
/// </summary>
public abstract class NetworkUserStatisticsProxy
{
	/// <summary>
	/// Results arrive through these events; FetchUserStatistics itself returns nothing.
	/// </summary>
	public abstract event Action<Dictionary<Enums.UserStat, int>> FetchUserStatisticsSucceeded;
	public abstract event Action<string> FetchUserStatisticsFailed; 

	/// <summary>
	/// We use this call to fetch all user statistics defined in Enums.UserStat
	/// and return a Dictionary with a Key of the UserStat enum and the corresponding
	/// int value to represent the stats.
	/// </summary>
	public abstract void FetchUserStatistics();
}
