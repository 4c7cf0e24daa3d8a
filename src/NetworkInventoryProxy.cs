using System;
using System.Collections.Generic;

/// <summary>
/// Used to manage player's fetch/consume inventory from the network.
/// ex: request to Playfab hosted titles.
/// </summary>
public abstract class NetworkInventoryProxy
{
	public abstract event Action<List<InventoryItem>> FetchInventorySucceeded;
	public abstract event Action<string> FetchInventoryFailed;
	/// <summary>
	/// Currency results have a success event but no failure event of their own.
	/// </summary>
	public abstract event Action<Dictionary<string, int>> FetchCurrencySucceeded;
	public abstract event Action ConsumeItemSucceeded;
	public abstract event Action<string> ConsumeItemFailed;
	public abstract void FetchInventory();
	/// <summary>
	/// usesToConsume defaults to one; the outcome is reported through the consume events.
	/// </summary>
	public abstract void ConsumeItem(string itemInstanceId, int usesToConsume = 1);
}
