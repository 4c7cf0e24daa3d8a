/*
 * Shows the current user's gamer tag, filling it at Awake and refreshing it on each successful
 * display-name fetch. The event's string argument is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayName : UIBaseComponentController {

	[SerializeField]
	private Text _displayNameText;

	private void Awake() {
		UpdateDisplayNameText();
		UserManager.DisplayNameFetchSucceeded += UpdateDisplayNameText;
	}

	private void OnDestroy() {
		UserManager.DisplayNameFetchSucceeded -= UpdateDisplayNameText;
	}

	private void UpdateDisplayNameText(string notUsed = "") {
		_displayNameText.text = UserManager.CurrentUser.GamerTag;
	}
}
