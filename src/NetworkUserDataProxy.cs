using System;
using System.Collections.Generic;

/// <summary>
/// Used to manage player's data from network.
/// ex: request to Playfab hosted titles.
/// </summary>
public abstract class NetworkUserDataProxy
{
	public abstract event Action<string> DisplayNameUpdateSucceeded;
	public abstract event Action<string> DisplayNameUpdateFailed;
	/// <summary>
	/// Kept apart from DisplayNameUpdateFailed and carries no message.
	/// </summary>
	public abstract event Action DisplayNameUnavailable;
	public abstract event Action<string> DisplayNameFetchSucceeded;
	public abstract event Action<string> DisplayNameFetchFailed;
	public abstract event Action CustomDataUpdateSucceeded;
	public abstract event Action<string> CustomDataUpdateFailed;
	public abstract event Action<Dictionary<string, string>> CustomDataFetchSucceeded;
	public abstract event Action<string> CustomDataFetchFailed;
	public abstract event Action<Dictionary<string, string>> CustomReadOnlyDataFetchSucceeded;
	public abstract event Action<string> CustomReadOnlyDataFetchFailed;

	public abstract void UpdateDisplayName(string desiredDisplayName);
	/// <summary>
	/// Takes a player id, so it can fetch a name other than the local player's.
	/// </summary>
	public abstract void FetchDisplayName(string playfabId);
	/// <summary>
	/// By default the data is written as private and game-specific.
	/// </summary>
	public abstract void UpdateCustomData(Dictionary<string, string> customData, bool isPublic = false, bool isGameSpecific = true);
	
	/// <summary>
	/// Fetches the custom data of a player.
	/// </summary>
	/// <param name="playfabId">Id of the player whose data is fetched.</param>
	/// <param name="keys">Keys of the data to fetch.</param>
	public abstract void FetchCustomData(string playfabId, List<string> keys = null);
	/// <summary>
	/// Read-only data has its own event pair; keys defaults to null as in FetchCustomData.
	/// </summary>
	public abstract void FecthCustomReadOnlyData(string playfabId, List<string> keys = null);
}
