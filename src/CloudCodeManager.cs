/*
 * Sends named server functions through one cloud code proxy and passes the outcome on to
 * listeners. Each public request method packs its arguments into an anonymous object and calls
 * RunCloudScript with the name of a CloudCodeFunctionNames member, so renaming a member changes
 * the function name that is sent. The request methods return nothing; results arrive through the
 * proxy's success and failure events, which Init hooks to this class's own events. Init therefore
 * has to run before any caller can hear about a result.
 */
using Enums;
using System;
using UnityEngine;

/// <summary>
/// Cloud code manager.
/// </summary>
public static class CloudCodeManager
{
    #region Variables

    /// <summary>
    /// The cloud code. This does all the api calls to cloud code
    /// </summary>
    static NetworkCloudCodeProxy _cloudCodeProxy = new PlayFabCloudCodeProxy();

    #endregion

    #region Events

    /// <summary>
    /// Occurs when run cloud script succeeds.
    /// </summary>
    private static event Action<CloudCodeFunctionNames, string> _runCloudScriptSucceeded;
    /// <summary>
    /// Occurs when run cloud script succeeds.
    /// </summary>
    public static event Action<CloudCodeFunctionNames, string> RunCloudScriptSucceeded
    {
        // The public event only forwards subscriptions to the private one, so outside code can
        // listen but only this class can raise it.
        add
        {
            _runCloudScriptSucceeded += value;
        }
        remove
        {
            _runCloudScriptSucceeded -= value;
        }
    }
    /// <summary>
    /// Occurs when run cloud script failed.
    /// </summary>
    private static event Action<string> _runCloudScriptFailed;
    /// <summary>
    /// Occurs when run cloud script failed.
    /// </summary>
    public static event Action<string> RunCloudScriptFailed
    {
        // Failure listeners receive only the error text, with no function name, so they cannot
        // tell which request failed.
        add
        {
            _runCloudScriptFailed += value;
        }
        remove
        {
            _runCloudScriptFailed -= value;
        }
    }

    #endregion

    #region Temp Logging

    /// <summary>
    /// Init the cloud code Manager.
    /// </summary>
    public static void Init()
    {
        // Unregister just incase
        _cloudCodeProxy.RunCloudScriptSucceeded -= RaiseRunCloudScriptSucceeded;
        // Removing a handler that was never added does nothing, so this unsubscribe-then-subscribe
        // order leaves one subscription per handler however many times Init runs; without it,
        // repeated Init calls would pass each result on several times.
        _cloudCodeProxy.RunCloudScriptFailed -= RaiseRunCloudScriptFailed;

        _cloudCodeProxy.RunCloudScriptSucceeded += RaiseRunCloudScriptSucceeded;
        _cloudCodeProxy.RunCloudScriptFailed += RaiseRunCloudScriptFailed;
    }

    /// <summary> 
    /// Handles the RunCloudScript failed event
    /// </summary>
    /// <param name="error">Error message</param>
    private static void RaiseRunCloudScriptFailed(string error)
    {
        // Raising an event with no subscribers would throw a NullReferenceException, hence the
        // check.
        if (_runCloudScriptFailed != null)
        {
            _runCloudScriptFailed(error);
        }
    }

    /// <summary> 
    /// Handles the RunCloudScript succeeded event
    /// </summary>
    /// <param name="functionName">Funciton name</param>
    /// <param name="results">Results of the function</param>
    private static void RaiseRunCloudScriptSucceeded(CloudCodeFunctionNames functionName, string results)
    {
        // The function identity is passed through unchanged, so a single listener can branch on
        // which request succeeded.
        if (_runCloudScriptSucceeded != null)
        {
            _runCloudScriptSucceeded(functionName, results);
        }
    }
    #endregion

    #region Cloud Script
    /// <summary>
    /// Runs the InitializeCharacter function in CloudCode.
    /// </summary>
    public static void InitializeCharacter(string characterType)
    {
        // The anonymous object's property names and values make up the whole request, and the
        // proxy receives it as a plain object.
        var requestModel = new { characterType = characterType };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.InitializeCharacter.ToString(), requestModel);
    }

    public static void GetAllUsersCharacters()
    {
        // Functions without arguments still get an empty object rather than null.
        var requestModel = new { };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.GetAllUsersCharacters.ToString(), requestModel);
    }

    public static void SetupNewUser()
    {
        var requestModel = new { };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.SetupNewUser.ToString(), requestModel);
    }

    public static void MatchCompleted(string matchResults, int kills, int deaths, int highestKillStreak, string characterId, bool privateMatch)
    {
        // playerLevel is read from ExperienceManager when this runs rather than supplied by the
        // caller, so it is whatever level is current when the match is reported.
        var requestModel = new { matchResults = matchResults, kills = kills, deaths = deaths, highestKillStreak = highestKillStreak, characterId = characterId, privateMatch = privateMatch, playerLevel = ExperienceManager.PlayerCurrentLevel };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.MatchCompleted.ToString(), requestModel);
    }

    public static void UpdateForNewVersion()
    {
        var requestModel = new { };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.UpdateForNewVersion.ToString(), requestModel);
    }

    public static void PlayerLeveledUp()
    {
        // Sends only the current level, again read from ExperienceManager at call time.
        var requestModel = new { playerLevel = ExperienceManager.PlayerCurrentLevel };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.PlayerLeveledUp.ToString(), requestModel);
    }

    public static void FetchUserStatistics(string playfabId)
    {
        var requestModel = new { playfabId = playfabId };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.FetchUserStatistics.ToString(), requestModel);
    }

    public static void RollNewArmorStats(string armorId)
    {
        var requestModel = new { armorId = armorId };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.RollNewArmorStats.ToString(), requestModel);
    }

    public static void GetServerTime()
    {
        var requestModel = new { };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.GetServerTime.ToString(), requestModel);
    }

    public static void UnlockChest(string chestId)
    {
        var requestModel = new { chestId = chestId };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.UnlockChest.ToString(), requestModel);
    }

    public static void CheckForFreeChest()
    {
        var requestModel = new { };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.CheckForFreeChest.ToString(), requestModel);
    }

    public static void RerollArmorStats(string armorId, string armorInstanceId, string tokenId, string tokenInstanceId)
    {
        // All four identifiers are passed through as given, with no checks here.
        var requestModel = new { armorId = armorId, armorInstanceId = armorInstanceId, tokenId = tokenId, tokenInstanceId = tokenInstanceId };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.RerollArmorStats.ToString(), requestModel);
    }

    public static void GetStoreName()
    {
        var requestModel = new { };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.GetStoreName.ToString(), requestModel);
    }

    public static void GrantNativeXReward(NativeXReward reward)
    {
        // The reward object is placed in the request as is.
        var requestModel = new { reward = reward };
        _cloudCodeProxy.RunCloudScript(CloudCodeFunctionNames.GrantNativeXReward.ToString(), requestModel);
    }
    #endregion
}
