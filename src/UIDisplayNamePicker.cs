/*
 * Lets the player choose a display name. The input is stripped of unwanted whitespace and checked
 * locally. Only a name that passes is sent to the server, with interaction disabled and an
 * indicator shown while waiting. A failure or an unavailable name restores interaction, and an
 * unavailable name also shows an error.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayNamePicker : UIBaseComponentController {
	[SerializeField]
	private InputField _displayNameInput;
	[SerializeField]
	private Button _createButton;
	[SerializeField]
	private Text _errorText;

	private void Awake() {
		_createButton.onClick.AddListener(TryChangeDisplayName);
	}

	private void OnDestroy() {
		UserManager.DisplayNameUpdateFailed -= HandleDisplayNameUpdateFailed;
		UserManager.DisplayNameUnavailable -= HandleDisplayNameUnavailable;
	}

	private void TryChangeDisplayName() {
		_displayNameInput.text = NameChecker.UsernameWithoutBadWhitespace(_displayNameInput.text);

		if (NameChecker.UsernameFailsChecks(_displayNameInput.text)) {
			_errorText.text = NameChecker.NameError;
		}
		else {
			_errorText.text = string.Empty;
			DisableUserInteraction();

			// Removing before adding keeps exactly one subscription of each handler, however many
			// times the button is pressed.
			UserManager.DisplayNameUpdateFailed -= HandleDisplayNameUpdateFailed;
			UserManager.DisplayNameUnavailable -= HandleDisplayNameUnavailable;
			UserManager.DisplayNameUpdateFailed += HandleDisplayNameUpdateFailed;
			UserManager.DisplayNameUnavailable += HandleDisplayNameUnavailable;

			NetworkProgressIndicator.ShowIndicator(this, "Communicating with the server...", false);
			UserManager.UpdateDisplayName(_displayNameInput.text);
		}
	}

	private void HandleDisplayNameUpdateFailed(string error) {
		NetworkProgressIndicator.DismissIndicator(this);
		EnableUserInteraction();
	}

	private void HandleDisplayNameUnavailable() {
		NetworkProgressIndicator.DismissIndicator(this);
		EnableUserInteraction();

		_errorText.text = "Username unavailable: " + _displayNameInput.text;
	}
}
