/*
 * Login screen that retries the login method saved under LastLoginMethod in PlayerPrefs and stays
 * hidden while it does. With no saved method, it waits for the user to pick Facebook or device-ID
 * login. Each attempt disables interaction and subscribes to the login failure event, so a failure
 * shows the screen and enables it again.
 */
using System;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using ObmeLor.Common;

public class UILoginPopup : UIBaseComponentController
{
    [SerializeField]
    private Button _loginButton;
    [SerializeField]
    private Button _skipButton;

    private string _lastLoginMethod;

    private void Awake()
    {
        _lastLoginMethod = PlayerPrefs.GetString("LastLoginMethod", string.Empty);
        SetupButtonHandlers();
        if(!string.IsNullOrEmpty(_lastLoginMethod))
        {
            Hide();
            LoginWithLastUsedMethod();
        }
    }

    private void LoginWithLastUsedMethod()
    {
        // Enum.Parse throws if the saved string names no LoginMethod member; a parsed value other
        // than DeviceID or Facebook just shows the screen.
        LoginMethod method = (LoginMethod)Enum.Parse(typeof(LoginMethod), _lastLoginMethod);
        switch(method)
        {
            case LoginMethod.DeviceID:
                LoginWithDeviceID();
                break;
            case LoginMethod.Facebook:
                LoginWithFacebook();
                break;
            default:
                Show();
                break;
        }
    }

    private void SetupButtonHandlers()
    {
        _loginButton.onClick.AddListener(LoginWithFacebook);
        _skipButton.onClick.AddListener(LoginWithDeviceID);
    }

    private void LoginWithFacebook()
    {
        DisableUserInteraction();
        LoginManager.UserLoginFailed += (_) =>
            {
                ShowAndEnableInteractionAndRaycasts();
            };

        LoginManager.LoginWithFacebook();
    }

    private void LoginWithDeviceID()
    {
        DisableUserInteraction();
        LoginManager.UserLoginFailed += (_) =>
            {
                ShowAndEnableInteractionAndRaycasts();
            };

        LoginManager.LoginSeamlessly();
    }
}
