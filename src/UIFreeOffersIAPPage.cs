/*
 * Free-offer page whose two buttons show an app offer or a video offer through AdManager.
 * Listeners are added on each enable and all removed on disable, so they never stack.
 */
using System.Collections.Generic;
using ObmeLorEngine.Core;
using UnityEngine;
using UnityEngine.UI;

public class UIFreeOffersIAPPage : UIBaseComponentController {
	[SerializeField]
	private Button _appOfferButton;
	[SerializeField]
	private Button _videoOfferButton;
	[SerializeField]
	private List<GameObject> _disabledOfferwallItems;

	private void OnEnable() {
		TryDisableOfferwallItems();

		_appOfferButton.onClick.AddListener(ShowAppOffer);
		_videoOfferButton.onClick.AddListener(ShowVideoOffer);
	}

	private void OnDisable() {
		_appOfferButton.onClick.RemoveAllListeners();
		_videoOfferButton.onClick.RemoveAllListeners();
	}

	private void TryDisableOfferwallItems() {
		// Only the exact text "false" from remote config hides the listed items; any other value
		// leaves them as they are.
		if (ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.offerwallEnabled) == "false") {
			foreach (GameObject disabledOfferwallItem in _disabledOfferwallItems) {
				disabledOfferwallItem.SetActive(false);
			}
		}
	}

	private void ShowAppOffer() {
		AdManager.ShowAppOffer();
	}

	private void ShowVideoOffer() {
		AdManager.ShowVideoOffer();
	}
}
