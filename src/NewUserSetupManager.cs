using System;
using System.Collections.Generic;

/// <summary>
/// Sets a new user's account up, if need be, with food and powerups, etc.
/// </summary>
public static class NewUserSetupManager
{
    /// <summary>
    /// A missing value or a value that parses to false both mean the new-user script must run.
    /// </summary>
    private const string INITIAL_ACCOUNT_SETUP_COMPLETED_KEY = "InitialAccountSetupCompleted"; // The user data key for whether or not the user has the initial account setup
    
    // Fires once we know this is not a new user or when the cloud script initializes the new user's account
    public static event Action UserSetup;
    
    /// <summary>
    /// Initializes the NewUserSetupManager.
    /// </summary>
    public static void Init()
    {
        UserManager.CustomDataFetchSucceeded -= new Action<Dictionary<string, string>>(HandleCustomDataFetchSucceeded); // Make sure it isnt subscribed twice.
        
        UserManager.CustomDataFetchSucceeded += new Action<Dictionary<string, string>>(HandleCustomDataFetchSucceeded); // Check if this is a new player
    }
    
    
    /// <summary>
    /// Custom data retrieved, check if this is a new user and 
    /// setup the account information if so.
    /// </summary>
    /// <param name="customData">The custom data dictionary for this user.</param>
    private static void HandleCustomDataFetchSucceeded(Dictionary<string, string> customData)
    {
        // Custom data events may carry another player's data; only the current user's entry is
        // acted on. The indexer throws if the dictionary has no PFID key.
        if (customData["PFID"] == UserManager.CurrentUser.UserId) // This is our user's data
        {
            string accountSetupCompleted = UserManager.CustomDataValue(INITIAL_ACCOUNT_SETUP_COMPLETED_KEY);
            // Boolean.Parse throws on any text other than true or false, ignoring case and
            // surrounding space.
            if (accountSetupCompleted == String.Empty || !Boolean.Parse(accountSetupCompleted)) // Value not found or it is false
            {
                CloudCodeManager.SetupNewUser(); // Run the new user setup script
                // This handler stays attached until the SetupNewUser script reports success;
                // results for other scripts are ignored. The subscription is made after the script
                // is started, so a synchronous completion would be missed.
                CloudCodeManager.RunCloudScriptSucceeded += new Action<Enums.CloudCodeFunctionNames, string>(HandleRunCloudScriptSucceeded); // Listen for the setup completion
            }
            else
            {
                RaiseUserSetup(); // This isnt a new user, so we can set the user as setup
            }
        }
    }
    
    /// <summary>
    /// Checks whether a cloud script completed is for new user setup, in which case we raise
    /// the user setup event.
    /// </summary>
    /// <param name="functionName">The script that completed.</param>
    /// <param name="results">The results from running the script.</param>
    private static void HandleRunCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string results)
    {
        if (functionName == Enums.CloudCodeFunctionNames.SetupNewUser)
        {
            CloudCodeManager.RunCloudScriptSucceeded -= new Action<Enums.CloudCodeFunctionNames, string>(HandleRunCloudScriptSucceeded); // Make sure it isnt subscribed twice.
            RaiseUserSetup();
        }
    }
    
    
    /// <summary>
    /// Raises the user setup event.
    /// </summary>
    private static void RaiseUserSetup()
    {
        if (UserSetup != null)
        {
            UserSetup();
        }
    }
}
