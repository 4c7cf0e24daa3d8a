/*
 * Runs the choose-display-name onboarding step. The create button cleans and checks the typed name
 * locally, then asks UserManager to update it while a progress indicator shows and input is
 * disabled. Moving on to ChooseProfileIcon waits for two separate signals, game items populated
 * and user properties filled, which may arrive in either order. Each handler unsubscribes itself,
 * sets its flag and calls the shared check. Failure and unavailable-name events dismiss the
 * indicator and re-enable input, and OnDestroy removes every subscription in case an event never
 * fired.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChooseDisplayNameOnboardingStepController : UIOnboardingStepController
{
    [SerializeField]
    private InputField _displayNameInput;

    [SerializeField]
    private Button _createButton;

    [SerializeField]
    private Text _errorText;

    /// <summary>
    /// Two latches set by the one-shot handlers; the step resolves only once both are true.
    /// </summary>
    private bool _haveLoadedGameItems;
    private bool _haveUpdatedDisplayName;

    private void Awake()
    {
        _createButton.onClick.AddListener(TryChangeDisplayName);

        GameItemManager.Instance.GameItemsPopulated += HandleGameItemsPopulated;
        UserManager.UserPropertiesFilled += HandleUserPropertiesFilled;
    }

    private void HandleUserPropertiesFilled()
    {
        UserManager.UserPropertiesFilled -= HandleUserPropertiesFilled;

        _haveUpdatedDisplayName = true;
        TryMoveOnToChoosingProfileIcon();
    }

    private void HandleGameItemsPopulated(object notUsed)
    {
        GameItemManager.Instance.GameItemsPopulated -= HandleGameItemsPopulated;

        _haveLoadedGameItems = true;
        TryMoveOnToChoosingProfileIcon();
    }

    private void TryMoveOnToChoosingProfileIcon()
    {
        // Whichever handler arrives second triggers the resolve; the first only sets its flag.
        if (_haveLoadedGameItems && _haveUpdatedDisplayName)
        {
            NetworkProgressIndicator.DismissIndicator(this);
            RaiseResolvedToStep(Enums.OnboardingStep.ChooseProfileIcon);
        }
    }

    private void OnDestroy()
    {
        UserManager.UserPropertiesFilled -= HandleUserPropertiesFilled;
        UserManager.DisplayNameUpdateFailed -= HandleDisplayNameUpdateFailed;
        UserManager.DisplayNameUnavailable -= HandleDisplayNameUnavailable;
        GameItemManager.Instance.GameItemsPopulated -= HandleGameItemsPopulated;
    }

    void TryChangeDisplayName()
    {
        // The cleaned name is written back into the field, so both the check and the server
        // request use exactly what the user now sees.
        _displayNameInput.text = NameChecker.UsernameWithoutBadWhitespace(_displayNameInput.text);
        bool displayNameFailsChecks = NameChecker.UsernameFailsChecks(_displayNameInput.text);
        if (displayNameFailsChecks)
        {
            _errorText.text = NameChecker.NameError;
        }
        else
        {
            _errorText.text = string.Empty;
            DisableUserInteraction(false);

            // Avoid double subscribe
            UserManager.DisplayNameUpdateFailed -= HandleDisplayNameUpdateFailed;
            UserManager.DisplayNameUnavailable -= HandleDisplayNameUnavailable;

            UserManager.DisplayNameUpdateFailed += HandleDisplayNameUpdateFailed;
            UserManager.DisplayNameUnavailable += HandleDisplayNameUnavailable;

            // The indicator is keyed by this component, so the DismissIndicator calls in the
            // result handlers and in TryMoveOnToChoosingProfileIcon close this same one.
            NetworkProgressIndicator.ShowIndicator(this, "Communicating with the server...", false, 15f);
            UserManager.UpdateDisplayName(_displayNameInput.text);
        }
    }

    void HandleDisplayNameUpdateFailed(string error)
    {
        NetworkProgressIndicator.DismissIndicator(this);
        EnableUserInteraction(false);
    }

    void HandleDisplayNameUnavailable()
    {
        NetworkProgressIndicator.DismissIndicator(this);
        EnableUserInteraction(false);
        // Input stays as typed so the user can edit it and press create again, which re-subscribes
        // through the remove-then-add above.
        _errorText.text = "Username unavailable: " + _displayNameInput.text;
    }
}
