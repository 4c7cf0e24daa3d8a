// Stand-in for the PlayFab client SDK (~2015): PlayFabClientAPI, the 26 calls the game makes. Each
// call is sent to the in-process title backend (PlayFab.Internal.PlayFabBackend) and answered on a
// later engine frame by a hidden PlayFabHttp object, as the SDK's web requests were. The client keeps
// the session (the logged-in PlayFabId) as the SDK kept its session ticket.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        private static string _playFabId;

        public static bool IsClientLoggedIn()
        {
            return _playFabId != null;
        }

        internal static void Logout()
        {
            _playFabId = null;
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, ErrorCallback errorCallback)
        {
            // Does not fill TitleId from PlayFabSettings.TitleId or check it, unlike the SDK,
            // whose login calls take the settings value when the request has none and fail without
            // one.
            Send(false, id => PlayFabBackend.LoginWithAndroidDeviceID(request), r => _playFabId = r.PlayFabId, resultCallback, errorCallback);
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(false, id => PlayFabBackend.LoginWithPlayFab(request), r => _playFabId = r.PlayFabId, resultCallback, errorCallback);
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(false, id => PlayFabBackend.LoginWithEmailAddress(request), r => _playFabId = r.PlayFabId, resultCallback, errorCallback);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(false, id => PlayFabBackend.LoginWithFacebook(request), r => _playFabId = r.PlayFabId, resultCallback, errorCallback);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(false, id => PlayFabBackend.RegisterPlayFabUser(request), r => _playFabId = r.PlayFabId, resultCallback, errorCallback);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.LinkFacebookAccount(id, request), null, resultCallback, errorCallback);
        }

        public static void GetCloudScriptUrl(GetCloudScriptUrlRequest request, Action<GetCloudScriptUrlResult> resultCallback, ErrorCallback errorCallback)
        {
            // Answers an empty result without going to the backend, unlike the SDK's call, which
            // returns the title's cloud script Url.
            Send(true, id => new GetCloudScriptUrlResult(), null, resultCallback, errorCallback);
        }

        public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.GetPhotonAuthenticationToken(id, request), null, resultCallback, errorCallback);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.GetAccountInfo(id, request), null, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.UpdateUserTitleDisplayName(id, request), null, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.UpdateUserData(id, request), null, resultCallback, errorCallback);
        }

        public static void UpdateUserPublisherData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.UpdateUserPublisherData(id, request), null, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.GetUserData(id, request, false), null, resultCallback, errorCallback);
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.GetUserData(id, request, true), null, resultCallback, errorCallback);
        }

        public static void UpdateCharacterData(UpdateCharacterDataRequest request, Action<UpdateCharacterDataResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.UpdateCharacterData(id, request), null, resultCallback, errorCallback);
        }

        public static void GetUserStatistics(GetUserStatisticsRequest request, Action<GetUserStatisticsResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.GetUserStatistics(id), null, resultCallback, errorCallback);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.GetTitleData(request), null, resultCallback, errorCallback);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.GetCatalogItems(request), null, resultCallback, errorCallback);
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.GetStoreItems(request), null, resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.GetUserInventory(id), null, resultCallback, errorCallback);
        }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.ConsumeItem(id, request), null, resultCallback, errorCallback);
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.PurchaseItem(id, request), null, resultCallback, errorCallback);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.ValidateGooglePlayPurchase(id, request), null, resultCallback, errorCallback);
        }

        public static void RunCloudScript(RunCloudScriptRequest request, Action<RunCloudScriptResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.RunCloudScript(id, request), null, resultCallback, errorCallback);
        }

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, ErrorCallback errorCallback)
        {
            Send(true, id => PlayFabBackend.AndroidDevicePushNotificationRegistration(id, request), null, resultCallback, errorCallback);
        }

        /// <summary>
        /// Queues the request; on a later frame the backend answers it and the result or error
        /// callback runs. onSuccess updates the client session before the caller hears of it.
        /// </summary>
        private static void Send<TResult>(bool needsLogin, Func<string, TResult> call, Action<TResult> onSuccess, Action<TResult> resultCallback, ErrorCallback errorCallback)
        {
            PlayFabHttp.Enqueue(() =>
            {
                TResult result;
                try
                {
                    // A call made while logged out reaches errorCallback as NotAuthenticated on a
                    // later frame, unlike the SDK, which throws an exception from the call itself
                    // at once with this message.
                    if (needsLogin && _playFabId == null)
                    {
                        throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    }
                    result = call(_playFabId);
                }
                catch (PlayFabException e)
                {
                    if (errorCallback != null)
                    {
                        errorCallback(new PlayFabError { HttpCode = 400, HttpStatus = "BadRequest", Error = e.Code, ErrorMessage = e.Message });
                    }
                    return;
                }
                if (onSuccess != null)
                {
                    onSuccess(result);
                }
                if (resultCallback != null)
                {
                    resultCallback(result);
                }
            });
        }
    }
}

namespace PlayFab.Internal
{
    /// <summary>
    /// Hidden object that delivers the answers of queued requests from its Update, one frame or
    /// more after they were sent. Created on first use and re-created if it was destroyed.
    /// </summary>
    public class PlayFabHttp : MonoBehaviour
    {
        private static PlayFabHttp _instance;
        private static List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();

        public static void Enqueue(Action request)
        {
            if (_instance == null)
            {
                var go = new GameObject("PlayFabHttp");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<PlayFabHttp>();
            }
            _pending.Add(new KeyValuePair<int, Action>(Time.frameCount, request));
        }

        internal static void Clear()
        {
            _pending.Clear();
        }

        private void Update()
        {
            // Only requests sent on an earlier frame are answered; callbacks may send new ones.
            List<KeyValuePair<int, Action>> due = _pending.FindAll(p => p.Key < Time.frameCount);
            _pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var request in due)
            {
                try
                {
                    request.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
