using System;
using System.Linq;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

using JsonFx.Json;

using UnityEngine;

public class PlayFabCharacterProxy : NetworkCharacterProxy {

    private event Action<List<UserCharacter>> _fetchUsersCharactersSucceeded = null;
    public override event Action<List<UserCharacter>> FetchUsersCharactersSucceeded {
        add {
            this._fetchUsersCharactersSucceeded += value;
        }
        remove {
            this._fetchUsersCharactersSucceeded -= value;
        }
    }
    
    private event Action _updateCharacterDataSucceeded = null;
    public override event Action UpdateCharacterDataSucceeded {
        add {
            this._updateCharacterDataSucceeded += value;
        }
        remove {
            this._updateCharacterDataSucceeded -= value;
        }
    }
    
    private event Action<string> _updateCharacterDataFailed = null;
    public override event Action<string> UpdateCharacterDataFailed {
        add {
            this._updateCharacterDataFailed += value;
        }
        remove {
            this._updateCharacterDataFailed -= value;
        }
    }
    
    /// <summary>
    /// The call is issued before the handler is attached, so the handler relies on the result
    /// arriving on a later callback rather than synchronously.
    /// </summary>
    public override void FetchUsersCharacters() {
        
        CloudCodeManager.GetAllUsersCharacters();

        CloudCodeManager.RunCloudScriptSucceeded += HandleRunCloudScriptSucceeded;
        
    }

    /// <summary>
    /// This handler hears every cloud script result, so it ignores other function names and
    /// detaches only once its own result arrives, making each fetch a one-shot listener.
    /// </summary>
    private void HandleRunCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string results)
    {                                           
        if (functionName == Enums.CloudCodeFunctionNames.GetAllUsersCharacters)
        {
            CloudCodeManager.RunCloudScriptSucceeded -= HandleRunCloudScriptSucceeded;

            if (this._fetchUsersCharactersSucceeded != null)
            {
                this._fetchUsersCharactersSucceeded.Invoke(this.DeserializeUserCharacters(results));
            }

        }
    }

    /// <summary>
    /// A malformed character is logged and skipped, so the returned list can be shorter than the
    /// server array; a malformed top-level payload still throws to the caller.
    /// </summary>
    private List<UserCharacter> DeserializeUserCharacters(string json) {

        //Create an empty list for the results
        List<UserCharacter> retVal = new List<UserCharacter>();

        //Use the static reader to assign the Json data as array of dictionaries
        var jsonData = JsonReader.Deserialize<Dictionary<string, object>[]>(json);

        //For each usercharacter dictionary
        foreach (var usercharacter in jsonData)
        {
            //Wrap in a try to avoid conversion errors
            try
            {

                //Allocate a new UserCharacter instance
                UserCharacter character = new UserCharacter();

                //Set the CharacterID basic member
                character.CharacterId = (string)usercharacter["CharacterId"];

                //Set the CharacterType basic member, dealing with potential new values that might throw an exception
                character.CharacterType = (Enums.ChampionType)Enum.Parse(typeof(Enums.ChampionType), (string)usercharacter["CharacterType"]);

                //Prepare some nested character data
                Dictionary<string, object> characterDataOptions = usercharacter["Data"] as Dictionary<string, object>;

                //Convert the data into a Dictionary<String, string> that the UserCharacter object expects
                character.Data = characterDataOptions.ToDictionary(k => k.Key, k => k.Value == null ? string.Empty : (string)k.Value);

                //Do the same for the stats
                Dictionary<string, object> characterDataStats = usercharacter["Stats"] as Dictionary<string, object>;

                //Assign the stats a the Dictionary<string, int>
                character.Stats = characterDataStats.ToDictionary(k => k.Key, k => k.Value == null ? 0 : (int)k.Value);

                //Add the newly defined character to the results
                retVal.Add(character);

            }
            catch (Exception exception)
            {
                // A CharacterType the enum lacks, a missing key or a non-string data value all
                // land here and drop only that one character.
                Debug.Log("Got Character with incorrect format. Details: ");
                Debug.LogException(exception);
            }
        }

        //Return the results
        return retVal;
    }

    public override void UpdateCharacterData(string characterId, Dictionary<string, string> data) {
        
        PlayFabClientAPI.UpdateCharacterData(new UpdateCharacterDataRequest() {
            CharacterId = characterId, 
            Data = data
        }, this.HandleUpdateCharacterDataSucceeded, this.HandleUpdateCharacterDataFailed);
        
    }

    private void HandleUpdateCharacterDataSucceeded(UpdateCharacterDataResult result) {

        if (_updateCharacterDataSucceeded != null)
        {
            this._updateCharacterDataSucceeded.Invoke();
        }

    }

    private void HandleUpdateCharacterDataFailed(PlayFabError error) {

        if (_updateCharacterDataFailed != null)
        {
            this._updateCharacterDataFailed.Invoke(error.ErrorMessage);
        }

        // Subscribers are told of the failure before it is logged.
        PlayFabLogger.LogPlayFabError(error);
    }
}
