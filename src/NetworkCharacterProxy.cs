/*
 * Abstract contract for a character-data backend: callers start a fetch or an update and learn the
 * outcome through the matching events.
 */
using System;
using System.Collections.Generic;

public abstract class NetworkCharacterProxy
{
    #region Events

    public abstract event Action<List<UserCharacter>> FetchUsersCharactersSucceeded;
    public abstract event Action UpdateCharacterDataSucceeded;
    public abstract event Action<string> UpdateCharacterDataFailed;

    #endregion

    #region Methods

    public abstract void FetchUsersCharacters();
    public abstract void UpdateCharacterData(string characterId, Dictionary<string, string> data);

    #endregion
}
