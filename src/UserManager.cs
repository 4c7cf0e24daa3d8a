/*
 * Holds the signed-in player's profile and cached custom and read-only data, on top of a user-data
 * proxy. Init wires the proxy's callbacks and the login event, and a login then stores the user id
 * and requests custom data, read-only data and the display name. Replies for the current user
 * update CurrentUser or the caches, either replacing a cache on a full fetch or merging keys on a
 * partial one. Each reply is then passed on through a public event that wraps a private one. A
 * successful custom data update or a chest-unlock script triggers a fresh fetch.
 */
using System;
using System.Collections.Generic;
using Enums;
using ObmeLor;
using UnityEngine;

public class UserManager
{
    #region Variables

    private const string DEFAULT_CATALOG = "b741979050fb";
    /// <summary>
    /// Local copy of the current user's custom data; replies for other players are only forwarded
    /// to listeners, never stored here.
    /// </summary>
    private static Dictionary<string, string> _customData;
    private static Dictionary<string, string> _customReadOnlyData;
    private static OwrNetworkUserDataProxy _userDataProxy;
    /// <summary>
    /// Set by each fetch request: true when no key list was given, so the next reply replaces the
    /// cache instead of merging into it. One flag serves all requests, so it reflects only the
    /// latest request.
    /// </summary>
    private static bool _isFetchingAllCustomData;
    private static bool _isFetchingAllCustomReadOnlyData;
    /// <summary>
    /// The display name and read-only data callbacks carry no player id, so the id from the last
    /// request is kept here to tell whose data came back. If two requests overlap, the later id is
    /// used for both replies. A custom data reply names its player under "PFID" (the proxy adds it).
    /// </summary>
    private static string _lastRequestedDisplayNamePlayfabId;
    private static string _lastRequestedCustomReadOnlyDataPlayfabId;

    /// <summary>
    /// Each public event forwards add and remove to a private event. Only the private one is
    /// raised, after a null check for the case where no listener is attached.
    /// </summary>
    private static event Action _userPropertiesFilled;
    public static event Action UserPropertiesFilled
    {
        add
        {
            _userPropertiesFilled += value;
        }
        remove
        {
            _userPropertiesFilled -= value;
        }
    }

    private static event Action _linkAccountWithFacebookSucceeded;
    public static event Action LinkAccountWithFacebookSucceeded
    {
        add
        {
            _linkAccountWithFacebookSucceeded += value;
        }
        remove
        {
            _linkAccountWithFacebookSucceeded -= value;
        }
    }

    private static event Action<string> _linkAccountWithFacebookFailed;
    public static event Action<string> LinkAccountWithFacebookFailed
    {
        add
        {
            _linkAccountWithFacebookFailed += value;
        }
        remove
        {
            _linkAccountWithFacebookFailed -= value;
        }
    }

    private static event Action<string> _displayNameUpdateSucceeded;
    public static event Action<string> DisplayNameUpdateSucceeded
    {
        add
        {
            _displayNameUpdateSucceeded += value;
        }
        remove
        {
            _displayNameUpdateSucceeded -= value;
        }
    }

    private static event Action<string> _displayNameUpdateFailed;
    public static event Action<string> DisplayNameUpdateFailed
    {
        add
        {
            _displayNameUpdateFailed += value;
        }
        remove
        {
            _displayNameUpdateFailed -= value;
        }
    }

    private static event Action _displayNameUnavailable;
    public static event Action DisplayNameUnavailable
    {
        add
        {
            _displayNameUnavailable += value;
        }
        remove
        {
            _displayNameUnavailable -= value;
        }
    }

    private static event Action<string> _displayNameFetchSucceeded;
    public static event Action<string> DisplayNameFetchSucceeded
    {
        add
        {
            _displayNameFetchSucceeded += value;
        }
        remove
        {
            _displayNameFetchSucceeded -= value;
        }
    }

    private static event Action<string> _displayNameFetchFailed;
    public static event Action<string> DisplayNameFetchFailed
    {
        add
        {
            _displayNameFetchFailed += value;
        }
        remove
        {
            _displayNameFetchFailed -= value;
        }
    }

    private static event Action _customDataUpdateSucceeded;
    public static event Action CustomDataUpdateSucceeded
    {
        add
        {
            _customDataUpdateSucceeded += value;
        }
        remove
        {
            _customDataUpdateSucceeded -= value;
        }
    }

    private static event Action<string> _customDataUpdateFailed;
    public static event Action<string> CustomDataUpdateFailed
    {
        add
        {
            _customDataUpdateFailed += value;
        }
        remove
        {
            _customDataUpdateFailed -= value;
        }
    }

    private static event Action<Dictionary<string, string>> _customDataFetchSucceeded;
    public static event Action<Dictionary<string, string>> CustomDataFetchSucceeded
    {
        add
        {
            _customDataFetchSucceeded += value;
        }
        remove
        {
            _customDataFetchSucceeded -= value;
        }
    }

    private static event Action<string> _customDataFetchFailed;
    public static event Action<string> CustomDataFetchFailed
    {
        add
        {
            _customDataFetchFailed += value;
        }
        remove
        {
            _customDataFetchFailed -= value;
        }
    }

    private static event Action<Dictionary<string, string>> _customReadOnlyDataFetchSucceeded;
    public static event Action<Dictionary<string, string>> CustomReadOnlyDataFetchSucceeded
    {
        add
        {
            _customReadOnlyDataFetchSucceeded += value;
        }
        remove
        {
            _customReadOnlyDataFetchSucceeded -= value;
        }
    }

    private static event Action<string> _customReadOnlyDataFetchFailed;
    public static event Action<string> CustomReadOnlyDataFetchFailed
    {
        add
        {
            _customReadOnlyDataFetchFailed += value;
        }
        remove
        {
            _customReadOnlyDataFetchFailed -= value;
        }
    }

    private static event Action<string> _remotePlayerDisplayNameFetchSucceeded;
    public static event Action<string> RemotePlayerDisplayNameFetchSucceeded
    {
        add
        {
            _remotePlayerDisplayNameFetchSucceeded += value;
        }
        remove
        {
            _remotePlayerDisplayNameFetchSucceeded -= value;
        }
    }

    #endregion

    #region Properties 

    /// <summary>
    /// Builds a new user on every read, with an empty gamer tag, a 100-character random id drawn
    /// from letters and digits, and the default catalog. Callers that need the same anonymous user
    /// must keep the returned instance.
    /// </summary>
    public static UserEntity AnonymousUser
    {
        get
        {
            return new UserEntity
            {
                GamerTag = string.Empty,
                UserId = ObmeLor.Random.RandomString(100, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"),
                Catalog = DEFAULT_CATALOG
            };
        }
    }

    /// <summary>
    /// CurrentUser is replaced by Init and may be set by any caller; the login and fetch handlers
    /// write into whatever instance it holds when they run.
    /// </summary>
    public static UserEntity CurrentUser { get; set; }
    public static Action<UserEntity> SuccessCallback { get; set; }
    public static Action<string> FailureCallback { get; set; }

    #endregion

    #region Constructor

    /// <summary>
    /// Runs once before first use and sets the same starting state that Init restores, but
    /// subscribes to nothing, so no replies are handled until Init is called.
    /// </summary>
    static UserManager()
    {
        _customData = new Dictionary<string, string>();
        _customReadOnlyData = new Dictionary<string, string>();
        _userDataProxy = new PlayFabUserDataProxy();

        CurrentUser = AnonymousUser;
        SuccessCallback = null;
        FailureCallback = null;
    }

    #endregion

    #region Initialization

    public static void Init()
    {
        // Init clears custom data and its full-fetch flag but leaves the read-only cache, its flag
        // and the last requested ids as they are.
        CurrentUser = AnonymousUser;
        SuccessCallback = null;
        FailureCallback = null;
        _customData = new Dictionary<string, string>();
        _isFetchingAllCustomData = false;

        // Every handler is removed before being added, so calling Init again does not attach it
        // twice; removing a handler that is not attached has no effect.
        LoginManager.UserLoginSucceeded -= HandleUserLoginSucceeded;
        _userDataProxy.CustomDataUpdateSucceeded -= HandleCustomDataUpdateSucceeded;
        _userDataProxy.CustomDataUpdateFailed -= RaiseCustomDataUpdateFailed;
        _userDataProxy.CustomDataFetchSucceeded -= HandleCustomDataFetchSucceeded;
        _userDataProxy.CustomDataFetchFailed -= RaiseCustomDataFetchFailed;
        _userDataProxy.DisplayNameFetchSucceeded -= HandleDisplayNameFetchSucceeded;
        _userDataProxy.DisplayNameFetchFailed -= RaiseDisplayNameFetchFailed;
        _userDataProxy.DisplayNameUpdateSucceeded -= HandleDisplayNameUpdateSucceeded;
        _userDataProxy.DisplayNameUpdateFailed -= RaiseDisplayNameUpdateFailed;
        _userDataProxy.DisplayNameUnavailable -= RaiseDisplayNameUnavailable;
        _userDataProxy.CustomReadOnlyDataFetchSucceeded -= HandleCustomReadOnlyDataFetchSucceeded;
        _userDataProxy.CustomReadOnlyDataFetchFailed -= RaiseCustomReadOnlyDataFetchFailed;
        CloudCodeManager.RunCloudScriptSucceeded -= HandleRunCloudCodeSucceeded;

        LoginManager.UserLoginSucceeded += HandleUserLoginSucceeded;
        _userDataProxy.CustomDataUpdateSucceeded += HandleCustomDataUpdateSucceeded;
        _userDataProxy.CustomDataUpdateFailed += RaiseCustomDataUpdateFailed;
        _userDataProxy.CustomDataFetchSucceeded += HandleCustomDataFetchSucceeded;
        _userDataProxy.CustomDataFetchFailed += RaiseCustomDataFetchFailed;
        _userDataProxy.DisplayNameFetchSucceeded += HandleDisplayNameFetchSucceeded;
        _userDataProxy.DisplayNameFetchFailed += RaiseDisplayNameFetchFailed;
        _userDataProxy.DisplayNameUpdateSucceeded += HandleDisplayNameUpdateSucceeded;
        _userDataProxy.DisplayNameUpdateFailed += RaiseDisplayNameUpdateFailed;
        _userDataProxy.DisplayNameUnavailable += RaiseDisplayNameUnavailable;
        _userDataProxy.CustomReadOnlyDataFetchSucceeded += HandleCustomReadOnlyDataFetchSucceeded;
        _userDataProxy.CustomReadOnlyDataFetchFailed += RaiseCustomReadOnlyDataFetchFailed;
        CloudCodeManager.RunCloudScriptSucceeded += HandleRunCloudCodeSucceeded;
    }

    #endregion

    /// <summary>
    /// This is called when a run cloud code call succeeds, so that the read-only
    /// user data can be refreshed after a chest is unlocked
    /// </summary>
    private static void HandleRunCloudCodeSucceeded(CloudCodeFunctionNames functionName, string result)
    {
        if (functionName == CloudCodeFunctionNames.UnlockChest)
        {
            // Only UnlockChest triggers a refresh, and any other script result is ignored here.
            // The refresh fetches all of the current user's read-only data.
            FetchUserCustomReadOnlyData(CurrentUser.UserId);
        }
    }

    #region Update Display Name

    public static void UpdateDisplayName(string desiredDisplayName)
    {
        // The outcome comes back through HandleDisplayNameUpdateSucceeded,
        // RaiseDisplayNameUpdateFailed or RaiseDisplayNameUnavailable.
        _userDataProxy.UpdateDisplayName(desiredDisplayName);
    }

    private static void HandleDisplayNameUpdateSucceeded(string displayName)
    {
        CurrentUser.GamerTag = displayName;
        // The Photon player name is set too, so the networked player carries the new name.
        // UserPropertiesFilled is raised before DisplayNameUpdateSucceeded.
        PhotonNetwork.player.name = displayName;

        if (_userPropertiesFilled != null)
        {
            _userPropertiesFilled();
        }

        if (_displayNameUpdateSucceeded != null)
        {
            _displayNameUpdateSucceeded(displayName);
        }
    }

    private static void RaiseDisplayNameUpdateFailed(string error)
    {
        if (_displayNameUpdateFailed != null)
        {
            _displayNameUpdateFailed(error);
        }
    }

    private static void RaiseDisplayNameUnavailable()
    {
        if (_displayNameUnavailable != null)
        {
            _displayNameUnavailable();
        }
    }

    #endregion

    #region Fetch Display Name

    public static void FetchDisplayName()
    {
        FetchDisplayName(CurrentUser.UserId);
    }

    public static void FetchDisplayName(string playfabId)
    {
        _lastRequestedDisplayNamePlayfabId = playfabId;
        _userDataProxy.FetchDisplayName(playfabId);
    }

    private static void HandleDisplayNameFetchSucceeded(string displayName)
    {
        // Compares the id recorded at request time with the current user's id. A match updates
        // CurrentUser, and anything else goes only to RemotePlayerDisplayNameFetchSucceeded.
        if (_lastRequestedDisplayNamePlayfabId == CurrentUser.UserId)
        {
            // A null or empty name keeps the old gamer tag and skips UserPropertiesFilled, but
            // DisplayNameFetchSucceeded is still raised with it.
            if (!string.IsNullOrEmpty(displayName))
            {
                CurrentUser.GamerTag = displayName;

                if (_userPropertiesFilled != null)
                {
                    _userPropertiesFilled();
                }
            }

            if (_displayNameFetchSucceeded != null)
            {
                _displayNameFetchSucceeded(displayName);
            }
        }
        else
        {
            if (_remotePlayerDisplayNameFetchSucceeded != null)
            {
                _remotePlayerDisplayNameFetchSucceeded(displayName);
            }
        }
    }

    private static void RaiseDisplayNameFetchFailed(string error)
    {
        if (_displayNameFetchFailed != null)
        {
            _displayNameFetchFailed(error);
        }
    }

    #endregion

    #region Fetch Custom Data

    /// <summary>
    /// The incoming dictionary names the player it was fetched for under "PFID", so replies to
    /// overlapping fetches for other players are told apart.
    /// </summary>
    private static void HandleCustomDataFetchSucceeded(Dictionary<string, string> serverCustomData)
    {
        // The indexer throws KeyNotFoundException when PFID is absent, so every reply must carry
        // that key.
        if (serverCustomData["PFID"] == CurrentUser.UserId)
        {
            if (_isFetchingAllCustomData)
            {
                // A full fetch adopts the incoming dictionary itself as the cache, PFID entry
                // included, so keys held locally but missing from the reply are dropped.
                _customData.Clear();
                _customData = serverCustomData;
            }
            else
            {
                // A partial fetch merges: local {a:1, b:2} with reply {b:3, PFID:x} becomes {a:1,
                // b:3, PFID:x}.
                UpdateLocalCustomData(serverCustomData);
            }
        }

        // Listeners are told about every reply, whichever player it belongs to.
        if (_customDataFetchSucceeded != null)
        {
            _customDataFetchSucceeded(serverCustomData);
        }
    }

    /// <summary>
    /// Existing keys are overwritten and new ones added; no key is ever removed here.
    /// </summary>
    private static void UpdateLocalCustomData(Dictionary<string, string> serverCustomData)
    {
        foreach (KeyValuePair<string, string> data in serverCustomData)
        {
            if (_customData.ContainsKey(data.Key))
            {
                _customData[data.Key] = data.Value;
            }
            else
            {
                _customData.Add(data.Key, data.Value);
            }
        }
    }

    private static void RaiseCustomDataFetchFailed(string error)
    {
        if (_customDataFetchFailed != null)
        {
            _customDataFetchFailed(error);
        }
    }

    #endregion

    #region Fetch Custom ReadOnlyData

    private static void HandleCustomReadOnlyDataFetchSucceeded(Dictionary<string, string> serverCustomReadOnlyData)
    {
        // Read-only replies may lack PFID, so the last requested id is written into the incoming
        // dictionary itself. That lets listeners tell which player the data belongs to, and on a
        // full fetch the entry lands in the cache too.
        if (!serverCustomReadOnlyData.ContainsKey("PFID"))
        {
            serverCustomReadOnlyData.Add("PFID", _lastRequestedCustomReadOnlyDataPlayfabId);
        }

        // Unlike custom data, ownership is decided by the recorded request id rather than by the
        // reply's PFID entry.
        if (_lastRequestedCustomReadOnlyDataPlayfabId == CurrentUser.UserId)
        {
            // Same replace-or-merge rule as custom data, driven by the read-only full-fetch flag.
            if (_isFetchingAllCustomReadOnlyData)
            {
                _customReadOnlyData.Clear();
                _customReadOnlyData = serverCustomReadOnlyData;
            }
            else
            {
                UpdateLocalCustomReadOnlyData(serverCustomReadOnlyData);
            }
        }

        if (_customReadOnlyDataFetchSucceeded != null)
        {
            _customReadOnlyDataFetchSucceeded(serverCustomReadOnlyData);
        }
    }

    private static void UpdateLocalCustomReadOnlyData(Dictionary<string, string> serverCustomReadOnlyData)
    {
        foreach (KeyValuePair<string, string> cdata in serverCustomReadOnlyData)
        {
            if (_customReadOnlyData.ContainsKey(cdata.Key))
            {
                _customReadOnlyData[cdata.Key] = cdata.Value;
            }
            else
            {
                _customReadOnlyData.Add(cdata.Key, cdata.Value);
            }
        }
    }

    private static void RaiseCustomReadOnlyDataFetchFailed(string error)
    {
        if (_customReadOnlyDataFetchFailed != null)
        {
            _customReadOnlyDataFetchFailed(error);
        }
    }

    #endregion

    #region Update Custom Data

    private static void HandleCustomDataUpdateSucceeded()
    {
        // With no key list this is a full fetch, so its reply replaces the whole local cache. The
        // update event is raised right after that request is sent.
        FetchUserCustomData(CurrentUser.UserId);

        if (_customDataUpdateSucceeded != null)
        {
            _customDataUpdateSucceeded();
        }
    }

    private static void RaiseCustomDataUpdateFailed(string error)
    {
        if (_customDataUpdateFailed != null)
        {
            _customDataUpdateFailed(error);
        }
    }

    #endregion

    #region User Login Succeeded

    private static void HandleUserLoginSucceeded(string userId)
    {
        // The id and device serial are written onto the existing CurrentUser object rather than a
        // new one. The three fetches that follow all use the new id and request every key.
        CurrentUser.UserId = userId;
        CurrentUser.DeviceSerial = BBLGameManager.Instance.DeviceSerial;
        FetchUserCustomData(CurrentUser.UserId);
        FetchUserCustomReadOnlyData(CurrentUser.UserId);
        FetchDisplayName(CurrentUser.UserId);
    }

    #endregion

    #region Custom Data

    public static void UpdateUserCustomData(Dictionary<string, string> customData, bool isPublic = false, bool isGameSpecific = true)
    {
        // isPublic and isGameSpecific default to false and true and are passed to the proxy
        // unchanged; success leads to a full re-fetch in HandleCustomDataUpdateSucceeded.
        _userDataProxy.UpdateCustomData(customData, isPublic, isGameSpecific);
    }

    public static void FetchUserCustomData(string playfabId, List<string> keys = null)
    {
        // A null key list marks the request as a full fetch. Any list, even an empty one, makes
        // the reply merge into the cache.
        _isFetchingAllCustomData = keys == null;
        _userDataProxy.FetchCustomData(playfabId, keys);
    }

    public static string CustomDataValue(string key)
    {
        // A missing key returns the empty string, the same result as a key stored with an empty
        // value.
        if (_customData.ContainsKey(key))
        {
            return _customData[key];
        }

        return string.Empty;
    }

    #endregion

    #region CustomReadOnlyData

    public static void FetchUserCustomReadOnlyData(string playfabId, List<string> keys = null)
    {
        _lastRequestedCustomReadOnlyDataPlayfabId = playfabId;
        _isFetchingAllCustomReadOnlyData = keys == null;
        _userDataProxy.FecthCustomReadOnlyData(playfabId, keys);
    }

    public static string CustomReadOnlyDataValue(string key)
    {
        if (_customReadOnlyData.ContainsKey(key))
        {
            return _customReadOnlyData[key];
        }

        return string.Empty;
    }

    #endregion
}
