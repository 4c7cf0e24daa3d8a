using System;
using System.Collections.Generic;

/// <summary>
/// Used to fetch iap store items from network.
/// ex: request to Playfab hosted titles.
/// </summary>
public abstract class NetworkIapStoreItemFetcher
{
	public abstract event Action<List<IapStoreItem>> StoreItemsFetchSucceeded;
	public abstract event Action<string> StoreItemsFetchFailed;
	/// <summary>
	/// Returns nothing; results come back through the succeeded or failed event.
	/// </summary>
	public abstract void FetchStoreItems();
}
