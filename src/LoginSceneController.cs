/*
 * Runs the login scene. On wake it starts network initialization and links each onboarding step so
 * that resolving one step activates another. It also retries the login method saved in PlayerPrefs
 * under LastLoginMethod. While that retry runs, the server-pull step is shown; a failed login or
 * missing saved email credentials switch to the choose-new-or-existing step. The static events
 * subscribed here are removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoginSceneController : MonoBehaviour
{
    [SerializeField] private UIOnboardingStepController[] _onboardingStepControllers;
    [SerializeField] private Button _lastButton;
    /// <summary>
    /// Set when a saved login method exists, and cleared again when the email route has no saved
    /// credentials, so Awake knows whether to show the server-pull step.
    /// </summary>
    private bool _tryingToLoginWithLastMethod;

    private void Awake()
    {
        NetworkInitializationManager.Init();
        NetworkInitializationManager.NetworkInitializationFailed += SceneLoader.LoadLogin;

        _lastButton.onClick.AddListener(SceneLoader.LoadMainMenu);

        foreach(UIOnboardingStepController controller in _onboardingStepControllers)
        {
            if (controller != null)
            {
                controller.ResolvedToStep += EnableNextController;
            }
        }
        // This must run before the check below, because it sets the flag that decides whether the
        // server-pull step is shown.
        TryLoginWithLastUsedMethod();
        if(_tryingToLoginWithLastMethod)
        {
            EnableNextController(Enums.OnboardingStep.PullInformationFromServer);
        }
    }

    private void TryLoginWithLastUsedMethod()
    {
        string loginMethodString = PlayerPrefs.GetString("LastLoginMethod", string.Empty);
        if (!string.IsNullOrEmpty(loginMethodString))
        {
            _tryingToLoginWithLastMethod = true;
            // Enum.Parse throws if the saved string names no LoginMethod member.
            LoginMethod loginMethod = (LoginMethod)Enum.Parse(typeof(LoginMethod), loginMethodString);
            switch (loginMethod)
            {
                case LoginMethod.DeviceID:
                    LoginManager.LoginSeamlessly();
                    break;
                case LoginMethod.Facebook:
                    LoginManager.LoginWithFacebook();
                    break;
                case LoginMethod.Email:
                    string email = PlayerPrefs.GetString("Email");
                    string password = PlayerPrefs.GetString("PW");
                    if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password))
                    {
                        LoginManager.LoginWithEmail(email, password);
                    }
                    else
                    {
                        _tryingToLoginWithLastMethod = false;
                        HandleUserLoginFailed(string.Empty);
                    }
                    break;
                default:
                    throw new ArgumentException("No case in LoginSceneController for " + loginMethodString);
            }

            LoginManager.UserLoginFailed += HandleUserLoginFailed;
        }
    }

    private void HandleUserLoginFailed(string obj)
    {
        LoginManager.UserLoginFailed -= HandleUserLoginFailed;
        EnableNextController(Enums.OnboardingStep.ChooseNewOrExistingUser);
    }

    private void OnDestroy()
    {
        LoginManager.UserLoginFailed -= HandleUserLoginFailed;
        NetworkInitializationManager.NetworkInitializationFailed -= SceneLoader.LoadLogin;
    }

    private void EnableNextController(Enums.OnboardingStep stepToEnable)
    {
        foreach (UIOnboardingStepController controller in _onboardingStepControllers)
        {
            if (controller != null)
            {
                controller.TrySetGameObjectActive(false);
            }
        }
        // The enum's integer value is the array index, so the step controllers must be ordered in
        // the inspector exactly as OnboardingStep is ordered.
        _onboardingStepControllers[(int)stepToEnable].TrySetGameObjectActive(true);
    }
}
