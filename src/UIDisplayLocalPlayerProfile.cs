/*
 * Opens the side-bar profile for the current user when its button is clicked. If the button is not
 * assigned, it only logs a warning.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayLocalPlayerProfile : UIBaseComponentController {
	[SerializeField]
	private Button _button;

	private void Awake() {
		if (_button != null) {
			_button.onClick.AddListener(OpenPlayerProfile);
		}
		else {
			Debug.LogWarning("Button is null in " + GetType().Name);
		}
	}

	private void OpenPlayerProfile() {
		UIMainMenuSideBar.Open(UserManager.CurrentUser.UserId, UserManager.CurrentUser.GamerTag);
	}
}
