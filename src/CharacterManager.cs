/*
 * Caches the user's characters by champion type in static state and answers lookups for ids,
 * string data and integer stats. Init creates an empty map and wires the events. An inventory
 * fetch triggers a character fetch through the network proxy; the proxy's result rebuilds the map
 * and raises FetchUsersCharactersSucceeded. UpdateCharacterData sends data for an owned character
 * through the proxy. On success it raises UpdateCharacterDataSucceeded and then fetches again;
 * failures are passed on with their message. Lookups for characters the user does not own log a
 * warning and return an empty string or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CharacterManager
{
    /// <summary>
    /// Created when the type is initialized, so its events exist before Init subscribes to them.
    /// </summary>
    private static NetworkCharacterProxy _characterProxy = new PlayFabCharacterProxy();

    /// <summary>
    /// Null until Init runs; HasCharacter treats null as owning nothing.
    /// </summary>
    private static Dictionary<Enums.ChampionType, UserCharacter> _usersCharactersByType; 

    /// <summary>
    /// Backing delegates for the public events; each is null while it has no subscribers, so every
    /// raise checks it first.
    /// </summary>
    private static event Action _fetchUsersCharactersSucceeded;
    public static event Action FetchUsersCharactersSucceeded
    {
        add { _fetchUsersCharactersSucceeded += value; }
        remove { _fetchUsersCharactersSucceeded -= value; }
    }

    private static event Action _updateCharacterDataSucceeded;
    public static event Action UpdateCharacterDataSucceeded
    {
        add { _updateCharacterDataSucceeded += value; }
        remove { _updateCharacterDataSucceeded -= value; }
    }

    private static event Action<string> _updateCharacterDataFailed;
    public static event Action<string> UpdateCharacterDataFailed
    {
        add { _updateCharacterDataFailed += value; }
        remove { _updateCharacterDataFailed -= value; }
    }

    public static void Init()
    {
        _usersCharactersByType = new Dictionary<Enums.ChampionType, UserCharacter>();

        // Detaching each handler before attaching keeps it subscribed only once when Init is
        // called again.
        UserInventoryManager.FetchInventorySucceeded -= FetchUsersCharacters;
        _characterProxy.FetchUsersCharactersSucceeded -= HandleFetchUsersCharactersSucceeded;
        _characterProxy.UpdateCharacterDataSucceeded -= HandleUpdateCharacterDataSucceeded;
        _characterProxy.UpdateCharacterDataFailed -= RaiseUpdateCharacterDataFailed;

        UserInventoryManager.FetchInventorySucceeded += FetchUsersCharacters;
        _characterProxy.FetchUsersCharactersSucceeded += HandleFetchUsersCharactersSucceeded;
        _characterProxy.UpdateCharacterDataSucceeded += HandleUpdateCharacterDataSucceeded;
        _characterProxy.UpdateCharacterDataFailed += RaiseUpdateCharacterDataFailed;
    }

    private static void FetchUsersCharacters()
    {
        _characterProxy.FetchUsersCharacters();
    }

    private static void HandleFetchUsersCharactersSucceeded(List<UserCharacter> usersCharacters)
    {
        // Rebuilt from scratch on each fetch, so characters missing from the new list drop out;
        // Add throws ArgumentException if the list holds two characters of the same type.
        _usersCharactersByType = new Dictionary<Enums.ChampionType, UserCharacter>();

        foreach (UserCharacter userCharacter in usersCharacters)
        {
            _usersCharactersByType.Add(userCharacter.CharacterType, userCharacter);
        }

        if (_fetchUsersCharactersSucceeded != null) _fetchUsersCharactersSucceeded();
    }

    public static bool HasCharacter(Enums.ChampionType characterType)
    {
        return _usersCharactersByType != null
               && _usersCharactersByType.ContainsKey(characterType);
    }

    public static string GetCharactersId(Enums.ChampionType characterType)
    {
        if (HasCharacter(characterType))
        {
            return _usersCharactersByType[characterType].CharacterId;
        }

        Debug.LogWarning("Cannot get characters ID. User does not own character " + characterType);
        // An empty string is the result for an unowned character.
        return string.Empty;
    }

    public static string GetCharactersData(Enums.ChampionType characterType, string dataKey)
    {
        if (HasCharacter(characterType))
        {
            if (_usersCharactersByType[characterType].Data.ContainsKey(dataKey))
            {
                // A missing key logs a warning and falls through to an empty string, so callers
                // cannot tell it apart from a stored empty value.
                return _usersCharactersByType[characterType].Data[dataKey];
            }
            
            Debug.LogWarning("Cannot get characters data. Data " + dataKey + " does not exist.");
        }
        else
        {
            Debug.LogWarning("Cannot get characters data. User does not own character " + characterType);
        }

        return string.Empty;
    }

    public static void UpdateCharacterData(Enums.ChampionType characterType, Dictionary<string, string> data)
    {
        if (HasCharacter(characterType))
        {
            // The proxy is given the character's server id, not its champion type.
            _characterProxy.UpdateCharacterData(_usersCharactersByType[characterType].CharacterId, data);
        }
        else
        {
            Debug.LogWarning("Cannot update characters data. User does not own character " + characterType);
        }
    }

    private static void HandleUpdateCharacterDataSucceeded()
    {
        // Listeners are notified before the refetch starts, so the cached Data and Stats they read
        // at this point still hold the values from before the update.
        if (_updateCharacterDataSucceeded != null) _updateCharacterDataSucceeded();

        FetchUsersCharacters();
    }

    private static void RaiseUpdateCharacterDataFailed(string error)
    {
        if (_updateCharacterDataFailed != null) _updateCharacterDataFailed(error);
    }

    /// <summary>
    /// One entry per cached character, with its stat names converted to enum keys; the result is
    /// empty when the user owns no characters.
    /// </summary>
    public static Dictionary<Enums.ChampionType, Dictionary<Enums.CharacterStat, int>> GetAllOwnedCharactersStats()
    {
        Dictionary<Enums.ChampionType, Dictionary<Enums.CharacterStat, int>> statsByCharacter = new Dictionary<Enums.ChampionType, Dictionary<Enums.CharacterStat, int>>();

        foreach (KeyValuePair<Enums.ChampionType, UserCharacter> userCharacter in _usersCharactersByType)
        {
            statsByCharacter.Add(userCharacter.Key,
                                 ConvertDictionary(userCharacter.Value.Stats));
        }

        return statsByCharacter;
    }

    public static Dictionary<Enums.CharacterStat, int> GetCharactersStats(Enums.ChampionType characterType)
    {
        if (HasCharacter(characterType))
        {
            return ConvertDictionary(_usersCharactersByType[characterType].Stats);
        }
        
        Debug.LogWarning("Cannot get characters stats. User does not own character " + characterType);
        // Unowned characters give null here, not an empty dictionary.
        return null;
    }
    
    private static Dictionary<Enums.CharacterStat, int> ConvertDictionary(Dictionary<string, int> dictionary)
    {
        Dictionary<Enums.CharacterStat, int> convertedDictionary = new Dictionary<Enums.CharacterStat, int>();

        foreach (KeyValuePair<string, int> kvp in dictionary)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
            // CharacterStat member, so one unknown stat name fails the whole conversion.
            Enums.CharacterStat key = (Enums.CharacterStat) Enum.Parse(typeof(Enums.CharacterStat), kvp.Key);
            convertedDictionary.Add(key, kvp.Value);
        }

        return convertedDictionary;
    }
}
