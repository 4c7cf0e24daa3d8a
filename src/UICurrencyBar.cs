/*
 * Shows the player's soft and hard currency amounts. It fills them from CurrencyManager on Awake
 * and updates them on each CurrencyUpdated event. It also follows main-menu state changes, turning
 * interaction off during matchmaking and back on in every other state. Both static subscriptions
 * are removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICurrencyBar : UIBaseComponentController {
	[SerializeField]
	private Text _hardCurrencyText;
	[SerializeField]
	private Text _softCurrencyText;

	public event Action IapButtonPressed;

	private void Awake() {
		MainMenuSceneController.MainMenuStateChanged += HandleMainMenuStateChanged;
		CurrencyManager.CurrencyUpdated += UpdateCurrencyDisplay;
		InitializeCurrencyTexts();
	}

	private void OnDestroy() {
		MainMenuSceneController.MainMenuStateChanged -= HandleMainMenuStateChanged;
		CurrencyManager.CurrencyUpdated -= UpdateCurrencyDisplay;
	}

	private void InitializeCurrencyTexts() {
		UpdateCurrencyDisplay(Enums.CurrencyType.SoftCurrency, CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency));
		UpdateCurrencyDisplay(Enums.CurrencyType.HardCurrency, CurrencyManager.AmountOfCurrency(Enums.CurrencyType.HardCurrency));
	}

	/// <summary>
	/// Any other currency type matches no case and leaves both texts unchanged.
	/// </summary>
	private void UpdateCurrencyDisplay(Enums.CurrencyType type, int updatedCurrency) {
		switch (type) {
			case Enums.CurrencyType.SoftCurrency:
				_softCurrencyText.text = updatedCurrency.ToString();
				break;
			case Enums.CurrencyType.HardCurrency:
				_hardCurrencyText.text = updatedCurrency.ToString();
				break;
		}

	}

	private void RaiseIapButtonPressed() {
		if (IapButtonPressed != null) {
			IapButtonPressed();
		}
	}

	private void HandleMainMenuStateChanged(Enums.MainMenuState updatedState) {
		ToggleInteractability(updatedState);
	}

	/// <summary>
	/// Every state except Matchmaking re-enables interaction, so the bar recovers as soon as
	/// matchmaking ends.
	/// </summary>
	private void ToggleInteractability(Enums.MainMenuState mainMenuState) {
		switch (mainMenuState) {
			case Enums.MainMenuState.Matchmaking:
				DisableUserInteraction();
				break;
			default:
				EnableUserInteraction();
				break;
		}
	}
}
