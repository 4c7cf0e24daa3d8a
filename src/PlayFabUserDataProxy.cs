/*
 * Wraps PlayFab client calls for a player's account behind the events of a base proxy: linking
 * Facebook, updating and fetching the title display name, and writing and reading custom user
 * data. Each public method builds a PlayFab request and passes it to PlayFabClientAPI with a pair
 * of private callbacks. The success callback turns the result into a plain value and raises the
 * matching succeeded event. The error callback raises the failed event with the error message and
 * then logs it through PlayFabLogger. Calls are asynchronous, and results arrive only through
 * these events, which carry no request identity beyond the PFID entry added to fetched custom
 * data.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class PlayFabUserDataProxy : OwrNetworkUserDataProxy
{
    /// <summary>
    /// Holds no state of its own, so every event starts with no subscribers and listeners must be
    /// attached before any request is made.
    /// </summary>
    public PlayFabUserDataProxy() {}

    public override event Action LinkAccountWithFacebookSucceeded
    {
        add => _linkAccountWithFacebookSucceeded += value;
        remove => _linkAccountWithFacebookSucceeded -= value;
    }
    /// <summary>
    /// An event declared with explicit add/remove accessors cannot be invoked directly, so each
    /// override forwards to a private field-like event like this one, which the handlers below
    /// invoke.
    /// </summary>
    private event Action _linkAccountWithFacebookSucceeded;
    
    public override event Action<string> LinkAccountWithFacebookFailed
    {
        add => _linkAccountWithFacebookFailed += value;
        remove => _linkAccountWithFacebookFailed -= value;
    }
    private event Action<string> _linkAccountWithFacebookFailed;
    
    public override event Action<string> DisplayNameUpdateSucceeded
    {
        add => _displayNameUpdateSucceeded += value;
        remove => _displayNameUpdateSucceeded -= value;
    }
    private event Action<string> _displayNameUpdateSucceeded;
    
    public override event Action<string> DisplayNameUpdateFailed
    {
        add => _displayNameUpdateFailed += value;
        remove => _displayNameUpdateFailed -= value;
    }
    private event Action<string> _displayNameUpdateFailed;
    
    public override event Action DisplayNameUnavailable
    {
        add => _displayNameUnavailable += value;
        remove => _displayNameUnavailable -= value;
    }
    private event Action _displayNameUnavailable;
    
    public override event Action<string> DisplayNameFetchSucceeded
    {
        add => _displayNameFetchSucceeded += value;
        remove => _displayNameFetchSucceeded -= value;
    }
    private event Action<string> _displayNameFetchSucceeded;
    
    public override event Action<string> DisplayNameFetchFailed
    {
        add => _displayNameFetchFailed += value;
        remove => _displayNameFetchFailed -= value;
    }
    private event Action<string> _displayNameFetchFailed;
    
    public override event Action CustomDataUpdateSucceeded
    {
        add => _customDataUpdateSucceeded += value;
        remove => _customDataUpdateSucceeded -= value;
    }
    private event Action _customDataUpdateSucceeded;
    
    public override event Action<string> CustomDataUpdateFailed
    {
        add => _customDataUpdateFailed += value;
        remove => _customDataUpdateFailed -= value;
    }
    private event Action<string> _customDataUpdateFailed;
    
    public override event Action<Dictionary<string, string>> CustomDataFetchSucceeded
    {
        add => _customDataFetchSucceeded += value;
        remove => _customDataFetchSucceeded -= value;
    }
    private event Action<Dictionary<string, string>> _customDataFetchSucceeded;
    
    public override event Action<string> CustomDataFetchFailed
    {
        add => _customDataFetchFailed += value;
        remove => _customDataFetchFailed -= value;
    }
    private event Action<string> _customDataFetchFailed;
    
    public override event Action<Dictionary<string, string>> CustomReadOnlyDataFetchSucceeded
    {
        add => _customReadOnlyDataFetchSucceeded += value;
        remove => _customReadOnlyDataFetchSucceeded -= value;
    }
    private event Action<Dictionary<string, string>> _customReadOnlyDataFetchSucceeded;
    
    public override event Action<string> CustomReadOnlyDataFetchFailed
    {
        add => _customReadOnlyDataFetchFailed += value;
        remove => _customReadOnlyDataFetchFailed -= value;
    }
    private event Action<string> _customReadOnlyDataFetchFailed;


    #region Facebook Linking


    public override void LinkAccountWithFacebook() {

        // With no valid session, no request is sent, and the failed event is raised synchronously
        // with a fixed message before this method returns.
        if(ObmeLorFacebookManager.Instance.SessionIsValid)
        {
             LinkFacebookAccountRequest request = new LinkFacebookAccountRequest()
             {
                 AccessToken = ObmeLorFacebookManager.Instance.AccessToken
             };

            // The token is read at the moment of the call, and success is reported with no
            // arguments, so listeners learn only that linking worked.
            PlayFabClientAPI.LinkFacebookAccount(request, HandleLinkFacebookAccount, HandleLinkFacebookAccountError);
        }
        else {

            // Raising an event with no subscribers would throw a NullReferenceException, so every
            // raise in this class is guarded by a null check.
            if(_linkAccountWithFacebookFailed != null) {

                _linkAccountWithFacebookFailed("Not logged into Facebook!");
            }
        }
    }

    private void HandleLinkFacebookAccount(LinkFacebookAccountResult result) {

        if(_linkAccountWithFacebookSucceeded != null) {
            _linkAccountWithFacebookSucceeded();
        }
    }
    
    private void HandleLinkFacebookAccountError(PlayFabError error) {

        if(_linkAccountWithFacebookFailed != null) {
            _linkAccountWithFacebookFailed(error.ErrorMessage);
        }

        // Logging comes after the listeners run, so an exception thrown by a listener propagates
        // before the error is logged.
        PlayFabLogger.LogPlayFabError(error);
    }

    #endregion

    #region Display Name 
    public override void UpdateDisplayName(string desiredDisplayName) {

        var request = new UpdateUserTitleDisplayNameRequest {
            DisplayName = desiredDisplayName
        };

        // The desired name is sent as given and the server decides whether to accept it.
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, HandleDisplayNameUpdate, HandleDisplayNameUpdateError);
    }

    private void HandleDisplayNameUpdate(UpdateUserTitleDisplayNameResult result) {
		
		if(_displayNameUpdateSucceeded != null) {
            // Reports the name returned by the server rather than the argument that was passed in.
            _displayNameUpdateSucceeded(result.DisplayName);
		}
    }

    private void HandleDisplayNameUpdateError(PlayFabError error) {

        if(_displayNameUpdateFailed != null) {
            _displayNameUpdateFailed(error.ErrorMessage);
		}
        
        // For NameNotAvailable, both DisplayNameUpdateFailed and then DisplayNameUnavailable are
        // raised, so one rejected name can reach a listener twice if it subscribes to both.
        if (error.Error == PlayFabErrorCode.NameNotAvailable) {
            if(_displayNameUnavailable != null) 
                _displayNameUnavailable();
        }

        PlayFabLogger.LogPlayFabError(error);
    }
    #endregion

    #region Display Name Fetching
    public override void FetchDisplayName(string playfabId) {
        var request = new GetAccountInfoRequest() {
            PlayFabId = playfabId
        };

        PlayFabClientAPI.GetAccountInfo(request, HandleGetDisplayName, HandleGetDisplayNameError);
    }

    private void HandleGetDisplayName(GetAccountInfoResult result) {

        // Only the title-level display name is passed on, and the rest of the account info is
        // discarded.
        string displayName = result.AccountInfo.TitleInfo.DisplayName;
		
		if(_displayNameFetchSucceeded != null) {
            _displayNameFetchSucceeded(displayName);
		}
    }

    private void HandleGetDisplayNameError(PlayFabError error) {

        if(_displayNameFetchFailed != null) {
            _displayNameFetchFailed(error.ErrorMessage);
		}

        PlayFabLogger.LogPlayFabError(error);
    }
    #endregion

    #region Custom Data Update
    /// <summary>
    /// isGameSpecific selects between title-scoped and publisher-scoped user data, and isPublic
    /// selects the permission. For example, UpdateCustomData(d) calls UpdateCustomTitleData(d,
    /// false) and writes d to title data as Private.
    /// </summary>
    public override void UpdateCustomData(Dictionary<string, string> customData, bool isPublic = false, bool isGameSpecific = true) {

            if(isGameSpecific) {
                UpdateCustomTitleData(customData, isPublic);
            }
            else {
                UpdateCustomPublisherData(customData, isPublic);
            }
    }

    private void UpdateCustomTitleData(Dictionary<string, string> customData, bool isPublic) {
        var request = new UpdateUserDataRequest() {
            Data = customData,
            Permission = isPublic ? UserDataPermission.Public : UserDataPermission.Private
        };

        // The result is discarded because the succeeded event carries nothing. Both the title path
        // and the publisher path share these handlers, so listeners cannot tell which store was
        // written.
        PlayFabClientAPI.UpdateUserData(request, 
            (result) => HandleUpdateCustomData(),
            HandleUpdateCustomDataError);
    }

    private void UpdateCustomPublisherData(Dictionary<string, string> customData, bool isPublic) {
        var request = new UpdateUserDataRequest() {
            Data = customData,
            Permission = isPublic ? UserDataPermission.Public : UserDataPermission.Private
        };

        PlayFabClientAPI.UpdateUserPublisherData(request, 
            (result) => HandleUpdateCustomData(),
            HandleUpdateCustomDataError);
    }

    private void HandleUpdateCustomData() {

        if(_customDataUpdateSucceeded != null) {
            _customDataUpdateSucceeded();
		}
    }

    private void HandleUpdateCustomDataError(PlayFabError error) {

        if(_customDataUpdateFailed != null) {
            _customDataUpdateFailed(error.ErrorMessage);
		}

        PlayFabLogger.LogPlayFabError(error);
    }

    #endregion

    #region Custom Data Fetching
    /// <summary>
    /// keys defaults to null and is passed to the request unchanged.
    /// </summary>
    public override void FetchCustomData(string playfabId, List<string> keys = null) {

        var request = new GetUserDataRequest() {
            PlayFabId = playfabId, // Fetch data for a specific user
            Keys = keys  // Keys of user data values to return
        };

        // The lambda captures playfabId so the handler can stamp the reply with the player that
        // was asked for.
        PlayFabClientAPI.GetUserData(request, result => HandleFetchUserCustomData(result, playfabId), HandleFetchUserCustomDataError);
    }

    /// <summary>
    /// The reply names the player it was asked for under "PFID", unless the server sent one.
    /// </summary>
    private void HandleFetchUserCustomData(GetUserDataResult result, string playfabId) {
        Dictionary<string, string> data = KeyValueDictionaryFromUserDataResult(result);
        // Fetching for "A" with stored data {level:"3"} yields {level:"3", PFID:"A"}. If the
        // stored data already holds a PFID key, that entry is left untouched.
        if (!data.ContainsKey("PFID")) {
            data.Add("PFID", playfabId);
        }

         if(_customDataFetchSucceeded != null) {
            _customDataFetchSucceeded(data);
		}
    }

    /// <summary>
    /// Flattens each UserDataRecord to its Value string and drops the record's other fields. When
    /// Data is null, the result is an empty dictionary, so the succeeded event always receives a
    /// non-null map. Keys come from a dictionary and are unique, so Add cannot throw on duplicates
    /// here.
    /// </summary>
    private Dictionary<string, string> KeyValueDictionaryFromUserDataResult(GetUserDataResult result) {
        var keyValueDictionary = new Dictionary<string, string>();

        if(result.Data != null) {
            foreach (KeyValuePair<string, UserDataRecord> item in result.Data)
            {
                keyValueDictionary.Add(item.Key, item.Value.Value);
            }
        }

        return keyValueDictionary;
    }

    private void HandleFetchUserCustomDataError(PlayFabError error) {

        if(_customDataFetchFailed != null) {
            _customDataFetchFailed(error.ErrorMessage);
		}

        PlayFabLogger.LogPlayFabError(error);
    }
    #endregion

    #region Custom Read Only Data Fetching

    /// <summary>
    /// Reads the read-only user data store; this class has no method that writes it. Unlike
    /// FetchCustomData, keys has no default value here.
    /// </summary>
    public override void FecthCustomReadOnlyData(string playfabId, List<string> keys) {
        var request = new GetUserDataRequest() {
            PlayFabId = playfabId, // Fetch data for a specific user
            Keys = keys  // Keys of user data values to return
        };

        PlayFabClientAPI.GetUserReadOnlyData(request, HandleFetchUserCustomReadOnlyData, HandleFetchUserCustomReadOnlyDataError);
    }

    /// <summary>
    /// No PFID entry is added on this path, so listeners must track for themselves which player
    /// each reply belongs to.
    /// </summary>
    private void HandleFetchUserCustomReadOnlyData(GetUserDataResult result) {
        Dictionary<string, string> data = KeyValueDictionaryFromUserReadOnlyDataResult(result);

         if(_customReadOnlyDataFetchSucceeded != null) {
            _customReadOnlyDataFetchSucceeded(data);
		}
    }

    /// <summary>
    /// Performs the same flattening as KeyValueDictionaryFromUserDataResult, but as a separate
    /// method, so a change to one conversion does not affect the other.
    /// </summary>
    private Dictionary<string, string> KeyValueDictionaryFromUserReadOnlyDataResult(GetUserDataResult result) {
        var keyValueDictionary = new Dictionary<string, string>();

        if(result.Data != null) {
            foreach (KeyValuePair<string, UserDataRecord> item in result.Data)
            {
                keyValueDictionary.Add(item.Key, item.Value.Value);
            }
        }

        return keyValueDictionary;
    }

    private void HandleFetchUserCustomReadOnlyDataError(PlayFabError error) {

        // Failures of read-only fetches go to their own event and never to CustomDataFetchFailed.
        if(_customReadOnlyDataFetchFailed != null) {
            _customReadOnlyDataFetchFailed(error.ErrorMessage);
		}

        PlayFabLogger.LogPlayFabError(error);
    }

    #endregion
}
