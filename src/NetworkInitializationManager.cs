using System;
using System.Collections.Generic;

/// <summary>
/// Used to initialize all main network managers and notify
/// subscribers of the initialization progress.
/// </summary>
public static class NetworkInitializationManager
{
    /// <summary>
    /// Ten distinct success handlers are subscribed below; if a handler is added or removed, this
    /// count must change with it or the fully-initialized event fires early or never.
    /// </summary>
    public const int NUMBER_OF_CALLBACKS = 10; // The number of success callbacks to require before notifying subscribers
    
    private const string RETRY_LABEL = "Retry"; // The button label for retrying
    
    private static int _numberOfSuccessedCallbacks; // The number of successful startup callbacks received
    
    private static event Action _networkFullyInitialized;
    
    /// <summary>
    /// Fired when all startup managers have successfully finished
    /// setting up.
    /// </summary>
    public static event Action NetworkFullyInitialized
    {
        add { _networkFullyInitialized += value; }
        remove { _networkFullyInitialized -= value; }
    }
    
    private static event Action _networkInitializationFailed;
    
    /// <summary>
    /// Fired when any startup manager fails during initialization. Subscribers
    /// to this event should attempt to re-initialize the network if possible.
    /// </summary>
    public static event Action NetworkInitializationFailed
    {
        add { _networkInitializationFailed += value; }
        remove { _networkInitializationFailed -= value; }
    }
    
    
    #region Init
    
    /// <summary>
    /// Initializes all of the necessary network managers.
    /// </summary>
    public static void Init()
    {        
        // Init can run again on retry, so the counter has to restart from zero or leftover
        // successes from a failed attempt would count toward the new one.
        _numberOfSuccessedCallbacks = 0; // Reset the success counter
        
        // Subscribing before any manager starts means a manager that answers synchronously inside
        // its Init is not missed.
        SubscribeToSuccessEvents(); // Subscribe to all checked success callbacks
        SubscribeToErrorEvents(); // Subscribe to all error callbacks
        
        PushNotificationManager.Init(); // Request all push notification info from the server
        InAppPurchaseManager.Init(); // Ask the server what IAPs we are allowed to see
        LoginManager.Init(); // Login to whichever login type we used
        NewUserSetupManager.Init(); // Check if this is a new user and if so, give them the default values
        CloudCodeManager.Init(); // Copy remote variables and check for new user
        ConfigDataManager.Init(); // Pull the global JSON configuration settings
        UserManager.Init(); // Request the custom and playerstats data for the current user
        UserStatisticsManager.Init(); // Set up stat tracking for the player (if they are a new user)
        GameItemManager.Instance.Init(); // Populate the static variables containing the game's pool of items
        UserInventoryManager.Init(); // Populate the static variables containing the user's inventory
        CurrencyManager.Init(); // Just a simple way to handle the storage of a user's currencies as well as buying items with currency
        CharacterManager.Init(); // Fetches the user's characters and puts them away into storage for the other player managers to use later
        PurchasingManager.Init(); // Downloads the layout of the store for the player
        BoostManager.Instance.Init(); // Build the boosts that are still active in our inventory
        LoadoutManager.Instance.Init(); // Fetches players loadout stored on the server
        UserAchievementManager.Instance.Init(); // Sets up the players achievements and fetches any completed ones stored on the server
        ObmeLorFacebookManager.Instance.Init(); // Initializes the user's Facebook session if a previous session exists
        MatchMakingManager.Init(); // Uses cloudscripts to put people on their correct scoring levels
        NetworkVersionChecker.Init(); // Check that the client version matches the server's latest version
        PlayerAccountUpdateManager.Init(); // Validates any missing user variables after sync
        ExperienceManager.Init(); // Builds an instance of the ExperienceManagers class to track the player's level and xp
        AdManager.Init(); // Sets up ad managers and network callbacks
		LocalNotificationManager.Init(); // Sets up local notifications
        EventTrackingManager.Init(); // Time of setup doesnt matter, it just requires the Bundler to have been inited already.
    }
    
    
    /// <summary>
    /// Subscribes to success event callbacks.
    /// </summary>
    private static void SubscribeToSuccessEvents()
    {
        // Removing before adding keeps exactly one subscription per handler when Init runs more
        // than once; removing a handler that is not attached is a no-op for C# events.
        LoginManager.UserLoginSucceeded -= new Action<string>(UserLoginSucceeded); // Make sure it isnt subscribed twice.
        ConfigDataManager.FetchConfigDataSucceeded -= new Action(FetchConfigDataSucceeded); // Make sure it isnt subscribed twice.
        UserManager.CustomDataFetchSucceeded -= new Action<Dictionary<string, string>>(CustomDataFetchSucceeded); // Make sure it isnt subscribed twice.
        UserManager.CustomReadOnlyDataFetchSucceeded -= new Action<Dictionary<string, string>>(CustomReadOnlyDataFetchSucceeded); // Make sure it isnt subscribed twice.
        UserManager.UserPropertiesFilled -= new Action(UserPropertiesFilled); // Make sure it isnt subscribed twice.
        GameItemManager.Instance.GameItemsPopulated -= new Action<List<GameItem>>(GameItemsPopulated); // Make sure it isnt subscribed twice.
        UserInventoryManager.FetchInventorySucceeded -= new Action(FetchInventorySucceeded); // Make sure it isnt subscribed twice.
        ProfileManager.Instance.LoadProfilesCompleted -= new Action(LoadProfilesCompleted); // Make sure it isnt subscribed twice.
        CharacterManager.FetchUsersCharactersSucceeded -= new Action(LoadCharactersCompleted); // Make sure it isnt subscribed twice.
        NetworkVersionChecker.LocalVersionMatchesNetwork -= new Action(LocalVersionChecksOut); // Make sure it isnt subscribed twice.
        
        LoginManager.UserLoginSucceeded += new Action<string>(UserLoginSucceeded); // Successfully logged into whichever auth-type we're trying
        ConfigDataManager.FetchConfigDataSucceeded += new Action(FetchConfigDataSucceeded); // Successfully pulled our global variable json
        UserManager.CustomDataFetchSucceeded += new Action<Dictionary<string, string>>(CustomDataFetchSucceeded); // Successfully pulled the user's custom title data
        UserManager.CustomReadOnlyDataFetchSucceeded += new Action<Dictionary<string, string>>(CustomReadOnlyDataFetchSucceeded); // Successfully pulled the user's custom read only data
        UserManager.UserPropertiesFilled += new Action(UserPropertiesFilled); // Successfully pulled the user's properties
        GameItemManager.Instance.GameItemsPopulated += new Action<List<GameItem>>(GameItemsPopulated); // Successfully built our item class from the network
        UserInventoryManager.FetchInventorySucceeded += new Action(FetchInventorySucceeded); // Successfully pulled the user's inventory
        ProfileManager.Instance.LoadProfilesCompleted += new Action(LoadProfilesCompleted); // Successfully pulled the user's runs, time history and score for rewards
        CharacterManager.FetchUsersCharactersSucceeded += new Action(LoadCharactersCompleted); // Successfully pulled the characters out of cloud script and they're stored in the game
        NetworkVersionChecker.LocalVersionMatchesNetwork += new Action(LocalVersionChecksOut); // Local version works!
    }
    
    
    /// <summary>
    /// Subscribes to error event callbacks.
    /// </summary>
    private static void SubscribeToErrorEvents()
    {
        // Error handlers are never removed after they fire, so the remove-then-add pair is what
        // stops a retry from stacking duplicate popups.
        LoginManager.UserLoginFailed -= new Action<string>(InitializationError); // Make sure it isnt subscribed twice.
        ConfigDataManager.FetchConfigDataFailed -= new Action(InitializationError); // Make sure it isnt subscribed twice.
        UserManager.CustomDataFetchFailed -= new Action<string>(InitializationError); // Make sure it isnt subscribed twice.
        UserManager.CustomReadOnlyDataFetchFailed -= new Action<string>(InitializationError); // Make sure it isnt subscribed twice.
        UserInventoryManager.FetchInventoryFailed -= new Action(InitializationError); // Make sure it isnt subscribed twice.
        
        LoginManager.UserLoginFailed += new Action<string>(InitializationError); // Could not log in to the network
        ConfigDataManager.FetchConfigDataFailed += new Action(InitializationError); // Could not get the config data
        UserManager.CustomDataFetchFailed += new Action<string>(InitializationError); // Could not get the user's custom title data
        UserManager.CustomReadOnlyDataFetchFailed += new Action<string>(InitializationError); // Could not get the user's custom readonly data
        UserInventoryManager.FetchInventoryFailed += new Action(InitializationError); // Could not get user's inventory
    }
    
    #endregion
    
    
    #region Success Callbacks
    
    private static void UserLoginSucceeded(object notUsed = null)
    {
        // Each success handler unsubscribes itself, so a manager that raises its event repeatedly
        // still adds only one to the counter.
        LoginManager.UserLoginSucceeded -= new Action<string>(UserLoginSucceeded); // Make sure it isnt subscribed twice.
        IncreaseSuccessedCallbacks();
    }
    
    
    private static void FetchConfigDataSucceeded()
    {
        ConfigDataManager.FetchConfigDataSucceeded -= new Action(FetchConfigDataSucceeded); // Make sure it isnt subscribed twice.
        IncreaseSuccessedCallbacks();
    }
    
    
    private static void CustomDataFetchSucceeded(object notUsed = null)
    {
        UserManager.CustomDataFetchSucceeded -= new Action<Dictionary<string, string>>(CustomDataFetchSucceeded); // Make sure it isnt subscribed twice.
        IncreaseSuccessedCallbacks();
    }
    
    
    private static void CustomReadOnlyDataFetchSucceeded(object notUsed = null)
    {
        UserManager.CustomReadOnlyDataFetchSucceeded -= new Action<Dictionary<string, string>>(CustomReadOnlyDataFetchSucceeded); // Make sure it isnt subscribed twice.
        IncreaseSuccessedCallbacks();
    }
    
    private static void UserPropertiesFilled()
    {
        UserManager.UserPropertiesFilled -= new Action(UserPropertiesFilled); // Make sure it isnt subscribed twice.
        IncreaseSuccessedCallbacks();
    }
    
    
    private static void GameItemsPopulated(object notUsed = null)
    {
        GameItemManager.Instance.GameItemsPopulated -= new Action<List<GameItem>>(GameItemsPopulated); // Make sure it isnt subscribed twice.
        IncreaseSuccessedCallbacks();
    }
    
    
    private static void FetchInventorySucceeded()
    {
        UserInventoryManager.FetchInventorySucceeded -= new Action(FetchInventorySucceeded); // Make sure it isnt subscribed twice.
        IncreaseSuccessedCallbacks();
    }
    
    
    private static void LoadProfilesCompleted()
    {
        ProfileManager.Instance.LoadProfilesCompleted -= new Action(LoadProfilesCompleted); // Make sure it isnt subscribed twice.
        IncreaseSuccessedCallbacks();
    }
    
    
    
    private static void LoadCharactersCompleted()
    {
        CharacterManager.FetchUsersCharactersSucceeded -= new Action(LoadCharactersCompleted); // Make sure it isnt subscribed twice.
        IncreaseSuccessedCallbacks();
    }
    
    
    private static void LocalVersionChecksOut()
    {
        NetworkVersionChecker.LocalVersionMatchesNetwork -= new Action(LocalVersionChecksOut); // Make sure it isnt subscribed twice.
        IncreaseSuccessedCallbacks();
    }
    
    
    /// <summary>
    /// Called whenever a successful asset is received. If all
    /// NUMBER_OF_CALLBACKS have received back then the 
    /// NetworkFullyInitialized event is fired.
    /// </summary>
    /// <param name="notUsed">Nothing is passed to this method.</param>
    private static void IncreaseSuccessedCallbacks(object notUsed = null)
    {
        ++_numberOfSuccessedCallbacks;
        // The check uses >= rather than ==, so any success arriving after the threshold fires the
        // completion event again.
        if (_numberOfSuccessedCallbacks >= NUMBER_OF_CALLBACKS)
        {
            // Server time is synced before subscribers are told, so the main menu starts with
            // server-based time.
            TimeManager.Instance.UpdateRealtimeFromServer();
            
            if (_networkFullyInitialized != null)
            {
                _networkFullyInitialized(); // We have all the data we need, boot the main menu
            }
        }
    }
    
    #endregion
    
    #region Error Callbacks
    
    private static void InitializationError()
    {
        InitializationError(null);
    }

    /// <summary>
    /// Handles all errors for the initialization process
    /// and raises the NetworkInitializationFailed event.
    /// </summary>
    /// <param name="notUsed">Nothing is passed to this method.</param>
    private static void InitializationError(object notUsed = null)
    {
        // Every failure, whatever its argument, shows the same popup; the failed event is raised
        // only when the player presses Retry, not when the error happens.
        UIConfirmMenu.CreateErrorPopup("Error: Unable to connect to Nimbus Network", RaiseNetworkInitializationFailed,
                                       RETRY_LABEL);
    }
    
    
    private static void RaiseNetworkInitializationFailed()
    {
        if (_networkInitializationFailed != null)
        {
            _networkInitializationFailed();
        }
    }
    
    #endregion
}
