/*
 * Store tab that lists purchasable items. On each enable it clears the grid and starts a fetch,
 * unless a fetch is already running, and shows a progress indicator. On success it dismisses the
 * indicator and adds one displayer per item. On failure it dismisses the indicator and offers a
 * Retry popup that starts a new fetch.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICurrencyIapTab : UIBaseComponentController {
	[SerializeField]
	private UIAutoScalingGrid _grid;

	/// <summary>
	/// Set by FetchStoreItems and cleared only by the indicator's dismissal event, so enabling the
	/// tab again mid-fetch neither clears the grid nor starts a second request.
	/// </summary>
	private bool _fetchingStoreItems;

	private void Awake() {
		InAppPurchaseManager.VerifiedStoreItemsFetchSucceeded += HandleVerifiedStoreItemsFetchSucceeded;
		InAppPurchaseManager.VerifiedStoreItemsFetchFailed += HandleVerifiedStoreItemsFetchFailed;
	}

	private void OnEnable() {
		if (_fetchingStoreItems == false) {
			_grid.Clear();
			FetchStoreItems();
		}
	}

	private void FetchStoreItems() {
		_fetchingStoreItems = true;
		NetworkProgressIndicator.OnIndicatorDismissed += HandleProgressIndicatorDismissed;
		NetworkProgressIndicator.ShowIndicator(this, "Fetching store items...");
		InAppPurchaseManager.PopulateIapStore();
	}

	private void HandleProgressIndicatorDismissed() {
		NetworkProgressIndicator.OnIndicatorDismissed -= HandleProgressIndicatorDismissed;
		_fetchingStoreItems = false;
	}

	private void HandleVerifiedStoreItemsFetchFailed(string error) {
		NetworkProgressIndicator.DismissIndicator(this);
		UIConfirmMenu.CreateTwoOptionsPopup(error, FetchStoreItems, null, "Retry");
	}

	private void HandleVerifiedStoreItemsFetchSucceeded(List<IapStoreItem> storeItems) {
		NetworkProgressIndicator.DismissIndicator(this);

		// Walks from the last item to the first, so displayers are created under the grid in
		// reverse list order.
		for (int index = storeItems.Count - 1; index > -1; index--) {
			UIIapStoreItemDisplayer.Create(storeItems[index], _grid.transform);
		}
	}

	private void OnDestroy() {
		NetworkProgressIndicator.DismissIndicator(this);
		InAppPurchaseManager.VerifiedStoreItemsFetchSucceeded -= HandleVerifiedStoreItemsFetchSucceeded;
		InAppPurchaseManager.VerifiedStoreItemsFetchFailed -= HandleVerifiedStoreItemsFetchFailed;
	}
}
