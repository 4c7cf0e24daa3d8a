// Stand-in for the PlayFab client SDK (~2015): PlayFabSettings, PlayFabErrorCode (the codes the game
// tests and the stand-in backend answers with; names only, the service's numbers are not needed),
// and the Android push plug-in (PlayFabAndroidPlugin, PlayFabGoogleCloudMessaging). There is no
// Google Cloud Messaging service here: the plug-in has no push token.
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

        /// <summary>There is no push service here: the device never gets a token, so _RegistrationCallback is never
        /// raised.</summary>
        public static string GetToken()
        {
            return null;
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
