/*
 * Fetches PlayFab title data for every key named in the ConfigDataKeys enum and hands the
 * resulting string map to subscribers. FetchConfigData builds the key list and starts the request.
 * The success handler raises the library's Data dictionary, and the failure handler raises the
 * error message and then logs the error.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

using UnityEngine;

public class PlayFabConfigDataProxy : NetworkConfigDataProxy {

    private event Action<Dictionary<string, string>> _fetchConfigDataSucceeded = null;
    public override event Action<Dictionary<string, string>> FetchConfigDataSucceeded {
        add {
            this._fetchConfigDataSucceeded += value;
        }
        remove {
            this._fetchConfigDataSucceeded -= value;
        }
    }
    
    private event Action<string> _fetchConfigDataFailed = null;
    public override event Action<string> FetchConfigDataFailed {
        add {
            this._fetchConfigDataFailed += value;
        }
        remove {
            this._fetchConfigDataFailed -= value;
        }
    }

    public override void FetchConfigData() {
        
        GetTitleDataRequest getRequest = new GetTitleDataRequest();
        // Enum.GetNames yields each member's name, so adding a member to ConfigDataKeys adds a key
        // of that exact name to the request.
        getRequest.Keys = Enum.GetNames(typeof(Enums.ConfigDataKeys)).ToList();


        PlayFabClientAPI.GetTitleData(getRequest,
                                        this.HandleFetchConfigDataSucceeded,
                                        this.HandleFetchConfigDataFailed);
    }


    private void HandleFetchConfigDataSucceeded(GetTitleDataResult result) {

        if (this._fetchConfigDataSucceeded != null)
        {
            // result.Data is passed through unchanged, and no defaults are filled in here for
            // requested keys.
            this._fetchConfigDataSucceeded.Invoke(result.Data);
        }

    }

    private void HandleFetchConfigDataFailed(PlayFabError error) {

        if (this._fetchConfigDataFailed != null)
        {
            this._fetchConfigDataFailed.Invoke(error.ErrorMessage);
        }

        PlayFabLogger.LogPlayFabError(error);

    }
}
