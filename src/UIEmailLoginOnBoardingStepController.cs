/*
 * Runs the email login step. A next click calls LoginManager.LoginWithEmail when both fields are
 * non-empty. On reported success, the entered email and password are stored under the persistent
 * keys "Email" and "PW" and onboarding moves to PullInformationFromServer. On failure, an error
 * popup shows the error.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEmailLoginOnBoardingStepController : UIButtonClickResolvedOnboardingStepController
{
    [SerializeField]
    private InputField _email;

    [SerializeField]
    private InputField _password;

    [SerializeField]
    private Button _nextButton;

    private PersistentString _emailPref;
    private PersistentString _passwordPref;

    protected override void Awake()
    {
        // Keeps the base class's index-to-step button wiring alongside the next button.
        base.Awake();

        _emailPref = new PersistentString("Email", string.Empty);
        _passwordPref = new PersistentString("PW", string.Empty);

        _nextButton.onClick.AddListener(TryEmailLogin);

        LoginManager.UserLoginSucceeded += HandleUserLoginSucceeded;
        LoginManager.UserLoginFailed += HandleUserLoginFailed;
    }

    private void OnDestroy()
    {
        LoginManager.UserLoginSucceeded -= HandleUserLoginSucceeded;
        LoginManager.UserLoginFailed -= HandleUserLoginFailed;
    }

    private void HandleUserLoginSucceeded(string notUsed)
    {
        _emailPref.Value = _email.text;
        _passwordPref.Value = _password.text;

        RaiseResolvedToStep(Enums.OnboardingStep.PullInformationFromServer);
    }

    private void HandleUserLoginFailed(string error)
    {
        UIConfirmMenu.CreateErrorPopup(error);
    }

    private void TryEmailLogin()
    {
        // Only emptiness is checked here; no format or length rules are applied, unlike account
        // creation.
        if (!string.IsNullOrEmpty(_email.text) &&
            !string.IsNullOrEmpty(_password.text))
        {
	        LoginManager.LoginWithEmail(_email.text, _password.text);
        }
    }
}
