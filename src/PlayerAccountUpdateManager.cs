/*
 * Brings a player's account up to date after the network has fully initialized, whenever the
 * stored last-played version is missing or lower than the local binary version. In that case it
 * subscribes to the cloud-code result events and runs the update script. On success it runs the
 * local step, stores the new version and raises the processed event. On failure it shows a popup
 * whose confirmation raises the failed event, and otherwise it raises the processed event at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using ObmeLor.MiniJSON;
using Enums;

public static class PlayerAccountUpdateManager
{
	const string LAST_PLAYED_VERSION = "lastPlayedVersion";

    public static event Action PlayerAccountVersionUpdateProcessed;
    public static event Action PlayerAccountVersionUpdateFailed;

    public static void Init()
    {
        // Removing the handler before adding it keeps repeated Init calls from attaching it twice.
        NetworkInitializationManager.NetworkFullyInitialized -= TryUpdatePlayerForNewVersion;
        NetworkInitializationManager.NetworkFullyInitialized += TryUpdatePlayerForNewVersion;
    }

    private static void TryUpdatePlayerForNewVersion()
    {
        if(ShouldPerformUpdate())
        {
            // Both handlers are removed when the update answers; removing them first keeps a
            // second initialization before that answer from attaching them twice.
            CloudCodeManager.RunCloudScriptSucceeded -= TryPerformLocalUpdate;
            CloudCodeManager.RunCloudScriptFailed -= ReturnToLogin;
            CloudCodeManager.RunCloudScriptSucceeded += TryPerformLocalUpdate;

            CloudCodeManager.RunCloudScriptFailed += ReturnToLogin;

            PerformCloudCodeUpdate();
        }
        else
        {
            RaiseUpdateProcessed();
        }
    }

    //! Called when we actually make any tragical changes to user profile structure
    private static bool ShouldPerformUpdate()
    {
        // An empty value triggers the update without parsing; otherwise a stored "3" against a
        // local version of 4 updates, while "4" does not. Any other non-numeric value makes
        // int.Parse throw.
        return (UserManager.CustomDataValue(LAST_PLAYED_VERSION) == string.Empty || 
                    int.Parse(UserManager.CustomDataValue(LAST_PLAYED_VERSION)) < BBLGameManager.Instance.LocalBinaryVersion);
    }

    private static void ReturnToLogin(string obj)
    {
        CloudCodeManager.RunCloudScriptSucceeded -= TryPerformLocalUpdate;
        CloudCodeManager.RunCloudScriptFailed -= ReturnToLogin;
        // The error text is passed through unused; accepting the popup raises the failed event.
        UIConfirmMenu.CreateErrorPopup("Update script failed. Accept to reinitialize.", RaiseUpdateFailed, "Ok");
    }

    private static void PerformCloudCodeUpdate()
    {
        CloudCodeManager.UpdateForNewVersion();
    }

    private static void TryPerformLocalUpdate(Enums.CloudCodeFunctionNames function, string results)
    {
        // The success event fires for any cloud-script function, so results from other functions
        // are ignored and the handlers stay attached.
        if(function == Enums.CloudCodeFunctionNames.UpdateForNewVersion)
        {
            CloudCodeManager.RunCloudScriptSucceeded -= TryPerformLocalUpdate;
            CloudCodeManager.RunCloudScriptFailed -= ReturnToLogin;
            PerformLocalUpdate();
            UpdatePlayerCustomData();

            RaiseUpdateProcessed();
        }
    }

    private static void PerformLocalUpdate()
    {
    }

    //! Server stores the version number
    private static void UpdatePlayerCustomData()
    {
        // Storing the current binary version makes ShouldPerformUpdate return false on later runs
        // with the same version.
        UserManager.UpdateUserCustomData(new Dictionary<string, string> 
        {
            { LAST_PLAYED_VERSION, BBLGameManager.Instance.LocalBinaryVersion.ToString() }
        }, false, true);
    }

    private static void RaiseUpdateProcessed()
    {
        if (PlayerAccountVersionUpdateProcessed != null)
        {
            PlayerAccountVersionUpdateProcessed();
        }
    }

    private static void RaiseUpdateFailed()
    {
        if(PlayerAccountVersionUpdateFailed != null)
        {
            PlayerAccountVersionUpdateFailed();
        }
    }
}
