// Stand-in for the PlayFab client SDK (~2015): PlayFabSettings, PlayFabErrorCode (the codes the game
// tests and the stand-in backend answers with; names only, the service's numbers are not needed),
// and the Android push plug-in (PlayFabAndroidPlugin, PlayFabGoogleCloudMessaging). There is no
// Google Cloud Messaging service here: the plug-in has no push token unless a
// test's own call (PlayFabGoogleCloudMessaging.TestGiveToken) gives the device one.
using System;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public enum PlayFabErrorCode
    {
        Success,
        Unknown,
        InvalidParams,
        NotAuthenticated,
        AccountNotFound,
        InvalidUsernameOrPassword,
        InvalidEmailOrPassword,
        EmailAddressNotAvailable,
        UsernameNotAvailable,
        NameNotAvailable,
        InvalidFacebookToken,
        InvalidReceipt,
        ItemNotFound,
        WrongVirtualCurrency,
        WrongPrice,
        InsufficientFunds,
        NoRemainingUses,
        CharacterNotFound,
        StoreNotFound,
        CloudScriptNotFound
    }

    public static class PlayFabAndroidPlugin
    {
        /// <summary>Starts the push plug-in; it reports itself ready at once.</summary>
        public static void Init(string senderId)
        {
            PlayFabGoogleCloudMessaging.RaiseRegistrationReady(true);
        }
    }

    public static class PlayFabGoogleCloudMessaging
    {
        public static event Action<bool> _RegistrationReadyCallback;
        public static event Action<string, string> _RegistrationCallback;

        internal static string _deviceToken;

        /// <summary>There is no push service here: the device has no token, so _RegistrationCallback is never
        /// raised, unless a test gave it one (TestGiveToken); then the token is answered through it.</summary>
        public static string GetToken()
        {
            if (_deviceToken != null && _RegistrationCallback != null)
            {
                _RegistrationCallback(_deviceToken, null);
            }
            return _deviceToken;
        }

        /// <summary>Tests only: the push service gives the device this token (until PlayFabBackend.Reset).</summary>
        public static void TestGiveToken(string token)
        {
            _deviceToken = token;
        }

        internal static void RaiseRegistrationReady(bool status)
        {
            if (_RegistrationReadyCallback != null)
            {
                _RegistrationReadyCallback(status);
            }
        }
    }
}
