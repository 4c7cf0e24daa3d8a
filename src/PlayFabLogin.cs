/*
 * Signs a player into PlayFab by device id, username, email or Facebook, or registers a new
 * account, and prepares Photon authentication before declaring the login done. Each successful
 * login or registration stores the PlayFab id and starts a fixed chain. First it requests the
 * cloud script URL, then a Photon authentication token. The token is handed to
 * PhotonConnectionManager before UserLoginSucceeded is raised with the stored id. A failed login
 * request, URL step or token step raises UserLoginFailed with the error message and logs it. A
 * failed registration raises UserAccountCreationFailed instead.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// A NetworkLogin type that handles all the PlayFab Login methods
/// </summary>
public class PlayFabLogin : OwrNetworkLogin {

    private const string PlayFabTitleId = "YOUR_PLAYFAB_TITLE_ID";
    private const string PhotonApplicationId = "YOUR_PHOTON_APP_ID";

    /// <summary>
    /// Set by HandleLogin or HandleRegisterPlayfabUser before the chain starts, and read only when
    /// the Photon token step succeeds.
    /// </summary>
    private string _playFabID = null;

    private event Action<string> _userLoginSucceeded = null;
    public override event Action<string> UserLoginSucceeded {
        add {
            this._userLoginSucceeded += value;
        }
        remove {
            this._userLoginSucceeded -= value;
        }
    }

    private event Action<string> _userLoginFailed = null;
    public override event Action<string> UserLoginFailed {
        add {
            this._userLoginFailed += value;
        }
        remove {
            this._userLoginFailed -= value;
        }
    }
    
    private event Action _userAccountCreated = null;
    public override event Action UserAccountCreationSucceeded {
        add {
            this._userAccountCreated += value;
        }
        remove {
            this._userAccountCreated -= value;
        }
    }
    
    private event Action<string> _userAccountCreationFailed = null;
    public override event Action<string> UserAccountCreationFailed {
        add {
            this._userAccountCreationFailed += value;
        }
        remove {
            this._userAccountCreationFailed -= value;
        }
    }
    

    /// <summary>
    /// Reads the PlayFab client's own session state instead of any flag kept here, so it does not
    /// reflect whether the cloud script or Photon token steps have completed.
    /// </summary>
    public override bool IsLoggedIn {
        get {
            return PlayFabClientAPI.IsClientLoggedIn();
        }
    }

    public override void LoginSeamlessly() {

        LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest();

        request.TitleId = PlayFabTitleId;
        // The Unity device identifier is sent as the Android device id whatever platform runs
        // this.
        request.AndroidDeviceId = SystemInfo.deviceUniqueIdentifier;
        // With CreateAccount set, an unknown device gets a new account rather than an error.
        // HandleLogin then sees NewlyCreated and raises UserAccountCreationSucceeded.
        request.CreateAccount = true;

        PlayFabClientAPI.LoginWithAndroidDeviceID(request, this.HandleLogin, this.HandleLoginError);
    }

    public override void Login(string username, string password) {

        LoginWithPlayFabRequest request = new LoginWithPlayFabRequest();

        request.Username = username;
        request.Password = password;
        request.TitleId = PlayFabTitleId;

        PlayFabClientAPI.LoginWithPlayFab(request, this.HandleLogin, this.HandleLoginError);
    }

    public override void LoginWithEmail(string email, string password) {

        LoginWithEmailAddressRequest request = new LoginWithEmailAddressRequest();

        request.Email = email;
        request.Password = password;
        request.TitleId = PlayFabTitleId;

        PlayFabClientAPI.LoginWithEmailAddress(request, this.HandleLogin, this.HandleLoginError);
    }

    public override void LoginWithFacebook() {

        // Without a valid Facebook session no request is sent. The failure event is raised at once
        // with a fixed message, and nothing is logged.
        if (ObmeLorFacebookManager.Instance.SessionIsValid)
        {
            LoginWithFacebookRequest request = new LoginWithFacebookRequest();

            request.AccessToken = ObmeLorFacebookManager.Instance.AccessToken;
            request.CreateAccount = true;

            PlayFabClientAPI.LoginWithFacebook(request, this.HandleLogin, this.HandleLoginError);
        }
        else
        {
            if (this._userLoginFailed != null)
            {
                this._userLoginFailed("Not logged into Facebook!");
            }
        }
    }
    
    private void HandleLogin(LoginResult result)
    {
        this._playFabID = result.PlayFabId;

        // Login success is not raised here. It waits until the cloud script URL and Photon token
        // steps have both succeeded.
        this.RequestCloudCodeURL();
            
        // Raised as soon as the chain has been started, not after it completes.
        if (result.NewlyCreated && this._userAccountCreated != null)
        {
            this._userAccountCreated.Invoke();
        }
    }
    
    private void RequestCloudCodeURL(){

        GetCloudScriptUrlRequest request = new GetCloudScriptUrlRequest();

        PlayFabClientAPI.GetCloudScriptUrl(request, this.HandleGetCloudScriptUrl, this.HandleGetCloudScriptURLError);
    }

    private void HandleGetCloudScriptUrl(GetCloudScriptUrlResult result){

        // The URL in the result is not read here; its success only moves the chain on to the
        // Photon token request.
        this.RequestPhotonAuthenticationToken();
    }

    private void RequestPhotonAuthenticationToken(){

        GetPhotonAuthenticationTokenRequest request = new GetPhotonAuthenticationTokenRequest();

        request.PhotonApplicationId = PhotonApplicationId;

        PlayFabClientAPI.GetPhotonAuthenticationToken(request, this.HandleGetPhotonAuthenticationToken, this.HandleGetPhotonAuthenticationTokenError);
    }

    private void HandleGetPhotonAuthenticationToken(GetPhotonAuthenticationTokenResult result){

        // The token is stored before the event, so login-success handlers can already find it on
        // PhotonConnectionManager.
        PhotonConnectionManager.Instance.PhotonCustomAuthenticationToken = result.PhotonCustomAuthenticationToken;

        if (this._userLoginSucceeded != null)
        {
            // Carries the PlayFab id saved when the chain started.
            this._userLoginSucceeded.Invoke(this._playFabID);
        }
    }

    private void HandleGetPhotonAuthenticationTokenError(PlayFabError error){

        if (this._userLoginFailed != null)
        {
            this._userLoginFailed.Invoke(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }

    private void HandleGetCloudScriptURLError(PlayFabError error)
    {
        if (this._userLoginFailed != null)
        {
            this._userLoginFailed.Invoke(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }

    private void HandleLoginError(PlayFabError error){

        if (this._userLoginFailed != null)
        {
            this._userLoginFailed.Invoke(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);

    }

    /// <summary>
    /// Used only for RegisterPlayFabUser failures; login failures go through HandleLoginError
    /// instead.
    /// </summary>
    private void HandleAccountCreationError(PlayFabError error){

        if (this._userAccountCreationFailed != null)
        {
            this._userAccountCreationFailed.Invoke(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }

    /// <summary>
    /// Creates the account seamlessly.
    /// For seamless, we use LoginWithAndroidDeviceID
    /// </summary>
    public override void CreateAccountSeamlessly()
    {
        // Creation and login are the same call here, because the device login asks for account
        // creation. A device that already has an account is simply logged in.
        this.LoginSeamlessly();
    }
    
    
    /// <summary>
    /// Creates the facebook account.
    /// For Facebook, we use LoginWithFacebook
    /// </summary>
    /// <param name="facebookId">Facebook identifier.</param>
    public override void CreateFacebookAccount(string facebookId)
    {
        // facebookId is ignored; the access token comes from the Facebook manager's current
        // session.
        this.LoginWithFacebook();
    }

    public override void CreateAccount(string password, string email, string username = ""){
        
        RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest();

        // Example: CreateAccount(pw, email) leaves Username unset and sets
        // RequireBothUsernameAndEmail to false. CreateAccount(pw, email, "name") sends the
        // username and requires both username and email.
        if (string.IsNullOrEmpty(username))
        {
            // Playfab will use generated username
            request.RequireBothUsernameAndEmail = false;
        }
        else
        {
            request.RequireBothUsernameAndEmail = true;
            request.Username = username;
        }

        request.Password = password;
        request.Email = email;
        request.TitleId = PlayFabTitleId;

        PlayFabClientAPI.RegisterPlayFabUser(request, this.HandleRegisterPlayfabUser, this.HandleAccountCreationError);
    }
    
    private void HandleRegisterPlayfabUser(RegisterPlayFabUserResult result) {

        // Registration starts the same chain as a login, so a successful registration ends in
        // UserLoginSucceeded, or in UserLoginFailed if a later step fails.
        this._playFabID = result.PlayFabId;

        this.RequestCloudCodeURL();
        
        // Unlike HandleLogin there is no NewlyCreated check, because every successful registration
        // is a new account.
        if (this._userAccountCreated != null)
        {
            this._userAccountCreated.Invoke();
        }

    }
}
