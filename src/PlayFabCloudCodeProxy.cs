/*
 * Runs a named PlayFab cloud script action and reports the outcome through two events.
 * RunCloudScript sends the function name as the ActionId. On success the returned ActionId is
 * parsed back into CloudCodeFunctionNames and raised with the encoded results string. On failure
 * the error message is raised and then logged.
 */
using System;

using PlayFab;
using PlayFab.ClientModels;

using UnityEngine;

public class PlayFabCloudCodeProxy : NetworkCloudCodeProxy {

    private event Action<Enums.CloudCodeFunctionNames, string> _runCloudScriptSucceeded = null;
    public override event Action<Enums.CloudCodeFunctionNames, string> RunCloudScriptSucceeded {
        add {
            this._runCloudScriptSucceeded += value;
        }
        remove {
            this._runCloudScriptSucceeded -= value;
        }
    }
    
    private event Action<string> _runCloudScriptFailed = null;
    public override event Action<string> RunCloudScriptFailed {
        add {
            this._runCloudScriptFailed += value;
        }
        remove {
            this._runCloudScriptFailed -= value;
        }
    }

    public override void RunCloudScript(string functionName, object parameters) {
        PlayFabClientAPI.RunCloudScript(new RunCloudScriptRequest() {
            ActionId = functionName, 
            Params = parameters
        }, this.HandleRunCloudScriptSucceeded, this.HandleRunCloudScriptFailed);
    }

    private void HandleRunCloudScriptSucceeded(RunCloudScriptResult result) {

        // Enum.Parse is case-sensitive and throws when the returned ActionId matches no enum
        // member, in which case the success event is not raised.
        var functionName = (Enums.CloudCodeFunctionNames) Enum.Parse(typeof(Enums.CloudCodeFunctionNames), result.ActionId);

        if (this._runCloudScriptSucceeded != null)
        {
            // Every subscriber receives every successful call, so each one has to filter on the
            // function name to pick out its own result.
            this._runCloudScriptSucceeded.Invoke(functionName, result.ResultsEncoded);    
        }
        
    }

    private void HandleRunCloudScriptFailed(PlayFabError error) {

        if (this._runCloudScriptFailed != null)
        {
            this._runCloudScriptFailed.Invoke(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);
    }
}
