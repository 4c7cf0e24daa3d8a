/*
 * Sends game item purchases to a PlayFab purchasing proxy and raises the proxy's success and
 * failure results again as static events of its own. Call Init before purchase results are needed.
 * Init removes its handlers and then adds them again, so repeated calls still leave one
 * subscription each.
 */
using System;

public static class PurchasingManager
{
	#region Members

	/// <summary>
	/// Created once by the static initializer. Every purchase and every result goes through this
	/// one instance.
	/// </summary>
	private static NetworkPurchasingProxy _purchasingProxy = new PlayFabPurchasingProxy();

	public static event Action<string, Enums.CurrencyType> PurchaseGameItemSucceeded
	{
		add
		{
			_purchaseGameItemSucceeded += value;
		}
		remove
		{
			_purchaseGameItemSucceeded -= value;
		}
	}

	private static event Action<string, Enums.CurrencyType> _purchaseGameItemSucceeded;

	public static event Action<string> PurchaseGameItemFailed
	{
		add
		{
			_purchaseGameItemFailed += value;
		}
		remove
		{
			_purchaseGameItemFailed -= value;
		}
	}

	private static event Action<string> _purchaseGameItemFailed;

	#endregion





	#region Public Methods

	public static void Init()
	{
		// Removing first stops a second Init from doubling the handlers, because removing a
		// delegate that isn't attached does nothing.
		_purchasingProxy.PurchaseGameItemSucceeded -= HandlePurchaseGameItemSucceeded;
		_purchasingProxy.PurchaseGameItemFailed -= RaisePurchaseGameItemFailed;
		_purchasingProxy.PurchaseGameItemSucceeded += HandlePurchaseGameItemSucceeded;
		_purchasingProxy.PurchaseGameItemFailed += RaisePurchaseGameItemFailed;
	}

	public static void PurchaseGameItem(string gameItemId, Enums.CurrencyType currency)
	{
		_purchasingProxy.PurchaseGameItem(gameItemId, currency);
	}

	#endregion





	#region Private Methods

	private static void HandlePurchaseGameItemSucceeded(string gameItemId, Enums.CurrencyType currrency)
	{
		if (_purchaseGameItemSucceeded != null)
		{
			_purchaseGameItemSucceeded(gameItemId, currrency);
		}
	}

	private static void RaisePurchaseGameItemFailed(string error)
	{
		if (_purchaseGameItemFailed != null)
		{
			_purchaseGameItemFailed(error);
		}
	}

	#endregion
}
