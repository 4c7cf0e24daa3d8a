/*
 * Console command that starts an asynchronous store fetch. It shows a progress indicator,
 * subscribes to the purchase manager's success and failure events, then calls PopulateIapStore.
 * Either handler, or destroying this component, calls Cleanup to unsubscribe both events and
 * dismiss the indicator.
 */
using System.Collections.Generic;

public class GetStoreItemsCommand : UnityCommand
{
    private NetworkIapStoreItemFetcher _storeFetcher = new PlayfabIapStoreItemFetcher();
	
    /// <summary>
    /// getstoreitems
    /// </summary>
	public override string ExecuteMethod(string[] options)
	{
		// More than one argument is rejected; zero or one is accepted and any argument is unused.
		if(options.Length > 1)
		{
			return OptionsLengthError(options, 1);
		}
		
		NetworkProgressIndicator.ShowIndicator(this, "Communicating with the server...", false, 15f);
		// Subscribing before PopulateIapStore lets the handlers receive a result even if it is
		// raised during that call.
		InAppPurchaseManager.VerifiedStoreItemsFetchSucceeded += this.HandleStoreItemsFetchSucceeded;
		InAppPurchaseManager.VerifiedStoreItemsFetchFailed += this.HandleStoreItemsFetchFailed;
		InAppPurchaseManager.PopulateIapStore();
				
		return "Fetching store items from network";
	}

    private void HandleStoreItemsFetchSucceeded(List<IapStoreItem> storeItems)
    {
        UnityEngine.Debug.Log("Fetched these items from the store: ");
        for (int i = 0; i < storeItems.Count; i++)
        {
            UnityEngine.Debug.Log(storeItems[i].Profile.GameItemId);
        }
        Cleanup();
    }

    private void HandleStoreItemsFetchFailed(string error)
    {
        // Cleanup runs first so the indicator is gone before the error popup shows.
        Cleanup();
        UIConfirmMenu.CreateErrorPopup(error, null, "Ok");
    }

    private void Cleanup()
    {
        InAppPurchaseManager.VerifiedStoreItemsFetchSucceeded -= this.HandleStoreItemsFetchSucceeded;
        InAppPurchaseManager.VerifiedStoreItemsFetchFailed -= this.HandleStoreItemsFetchFailed;
        NetworkProgressIndicator.DismissIndicator(this);
    }

    /// <summary>
    /// Removing a handler that is no longer attached has no effect on a C# event, so calling
    /// Cleanup again here is harmless.
    /// </summary>
    private void OnDestroy()
    {
        Cleanup();
    }
}
