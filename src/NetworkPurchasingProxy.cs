/*
 * Abstract purchase contract; results come back through the succeeded or failed event.
 */
using System;

public abstract class NetworkPurchasingProxy
{
	public abstract event Action<string, Enums.CurrencyType> PurchaseGameItemSucceeded;
	public abstract event Action<string> PurchaseGameItemFailed;
	public abstract void PurchaseGameItem(string gameItemId, Enums.CurrencyType currency);
}
