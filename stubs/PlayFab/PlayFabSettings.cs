// Stand-in for the PlayFab client SDK (~2015): PlayFabSettings, PlayFabErrorCode (the codes the game
// tests and the stand-in backend answers with; names only, the service's numbers are not needed),
// and the Android push plug-in (PlayFabAndroidPlugin, PlayFabGoogleCloudMessaging). There is no
// Google Cloud Messaging service here: the plug-in has no push token until a host or test sets one.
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

        private static string _token;

        /// <summary>Returns the device's push token (null until one is set) and, when there is one,
        /// reports it through _RegistrationCallback as the plug-in did.</summary>
        public static string GetToken()
        {
            if (_token != null && _RegistrationCallback != null)
            {
                _RegistrationCallback(_token, null);
            }
            return _token;
        }

        /// <summary>Host/test entry: the token a push service would have issued to this device.</summary>
        public static void SetToken(string token)
        {
            _token = token;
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
