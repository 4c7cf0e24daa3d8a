using System.Collections.Generic;
using UnityEngine;
using Enums;

/// <summary>
/// Manager for @id's.  @id's are solely used as a unique id to save on bandwith for spawning and updating
/// network gameobject.  Master client via the game script manages all @id's.
/// </summary>
public class IdManager
{
    /// <summary>
    /// Plain singleton, not a component, so its ids persist across scene loads until ClearLists is
    /// called.
    /// </summary>
    private static IdManager _instance;

    private Dictionary<int, Identification> _sceneIds;
    private Dictionary<int, Identification> _playerIds;

    /// <summary>
    /// Used for creating unique id's.  Note: this will only work if there is just 1 master client.  
    /// </summary>
    private int _idCount;

    private IdManager()
    {
        _idCount = 0;

        _sceneIds = new Dictionary<int, Identification>();
        _playerIds = new Dictionary<int, Identification>();
    }

    /// <summary>
    /// Single Id Manager
    /// </summary>
    /// <value>The instance.</value>
    public static IdManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IdManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Dictionary of Id Cards for scene objects
    /// </summary>
    /// <value>The scene identifier dictionary.</value>
    public Dictionary<int, Identification> SceneIdDictionary
    {
        get
        {
            return _sceneIds;
        }
    }

    private void IncreaseCount()
    {
        // Stops the counter at int.MaxValue and restarts it at 0, instead of letting the increment
        // wrap to a negative value.
        if (_idCount == int.MaxValue)
        {
            Logger.Warning("Resetting count to 0");
            _idCount = 0;
        }
        else
        {
            _idCount++;
        }
    }

    /// <summary>
    /// Master client adds a scene object, such as spawn points, etc.
    /// </summary>
    /// <param name="name">Name.</param>
    public Identification AddSceneObject(string name)
    {
        // Get the current unique Id
        int uniqueId = _idCount;

        // Create a Scene Id Card using the current count for it's @uniqueId
        Identification sceneId = new Identification(uniqueId, name);
        // Dictionary.Add throws if this id is already a key.
        _sceneIds.Add(uniqueId, sceneId);

        // Update count for the next unique Id
        IncreaseCount();

        return _sceneIds[uniqueId];
    }

    /// <summary>
    /// Master client adds a scene object, with a reference (optional)(
    /// to the game object recently instantiated or found in scene).
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="gameObject">Game object.</param>
    public Identification AddSceneObject(string name, GameObject gameObject)
    {
        Identification id = AddSceneObject(name);
        id.OwnerGameObject = gameObject;

        return id;
    }

    /// <summary>
    /// Adds a player by their photon network id (or player id) with their custom unique id for temporal components, such as damage, eta, etc
    /// </summary>
    /// <param name="networkId">Network id.</param>
    /// <param name="uniqueId">Unique id.</param>
    /// <param name="name">Name.</param>
    private Identification AddPlayer(int networkPlayerId, string name)
    {
        // A duplicate network id is logged and returns null. The existing entry is left unchanged.
        if (_playerIds.ContainsKey(networkPlayerId))
        {
            // Error
            Logger.Error("Trying to add PlayerId that already exists: " + networkPlayerId);
            return null;
        }

        _playerIds.Add(networkPlayerId, new Identification(_idCount, name));

        // Update count for the next unique Id
        IncreaseCount();

        return _playerIds[networkPlayerId];
    }

    private Identification AddPlayer(int networkPlayerId, int uniqueId, string name)
    {
        if (_playerIds.ContainsKey(networkPlayerId))
        {
            // Error
            Logger.Error("Trying to add PlayerId that already exists: " + networkPlayerId);
            return null;
        }

        // The caller supplies the unique id here, so the shared counter does not advance.
        _playerIds.Add(networkPlayerId, new Identification(uniqueId, name));

        return _playerIds[networkPlayerId];
    }

    private Identification AddPlayer(int networkPlayerId, string name, GameObject gameObject)
    {
        Identification id = AddPlayer(networkPlayerId, name);
        if (id == null)
        {
            return null;
        }

        id.OwnerGameObject = gameObject;

        return id;
    }

    /// <summary>
    /// Adds the player.
    /// </summary>
    /// <returns>The player.</returns>
    /// <param name="networkPlayerId">Network player identifier.</param>
    /// <param name="uniqueId">Unique identifier.</param>
    /// <param name="name">Name.</param>
    public Identification AddPlayer(int networkPlayerId, int uniqueId, string name, GameObject gameObject)
    {
        Identification id = AddPlayer(networkPlayerId, uniqueId, name);
        if (id == null)
        {
            return null;
        }

        id.OwnerGameObject = gameObject;

        return id;
    }

    /// <summary>
    /// Gets the player id.
    /// </summary>
    /// <returns>The player id.</returns>
    /// <param name="netowrkId">Netowrk identifier.</param>
    public Identification GetPlayerId(int networkId)
    {
        // Returns null for an unknown network id.
        if (!_playerIds.ContainsKey(networkId))
        {
            // Error
            return null;
        }
        return _playerIds[networkId];
    }

    /// <summary>
    /// Linear scan over all players. Returns -1 when no player holds this unique id.
    /// </summary>
    public int GetPlayerNetworkId(int uniqueId)
    {
        foreach (KeyValuePair<int, Identification> pair in _playerIds)
        {
            if (pair.Value.UniqueId == uniqueId)
            {
                return pair.Key;
            }
        }

        return -1;
    }

    // Get the objects
    public Identification GetSceneId(int uniqueId)
    {
        if (_sceneIds.ContainsKey(uniqueId))
        {
            return _sceneIds[uniqueId];
        }

        return null;
    }

    public Identification GetId(int uniqueId)
    {
        Identification id = null;

        foreach (KeyValuePair<int, Identification> pair in _playerIds)
        {
            if (pair.Value.UniqueId == uniqueId)
            {
                id = pair.Value;
                break;
            }
        }

        // Players are searched first, but a scene entry with the same id replaces any player
        // match.
        if (_sceneIds.ContainsKey(uniqueId))
        {
            id = _sceneIds[uniqueId];
        }

        return id;
    }

    /// <summary>
    /// Players are checked before scene objects, and the first match by GameObject is returned.
    /// </summary>
    public Identification GetId(GameObject gameObject)
    {
        // Check Players
        foreach (KeyValuePair<int, Identification> pair in _playerIds)
        {
            if (pair.Value.OwnerGameObject == gameObject)
            {
                return pair.Value;
            }
        }

        // Check Scene
        foreach (KeyValuePair<int, Identification> pair in _sceneIds)
        {
            if (pair.Value.OwnerGameObject == gameObject)
            {
                return pair.Value;
            }
        }

        // Not found
        return null;
    }

    /// <summary>
    /// Clears the player and scene lists and resets idCount to 0
    /// </summary>
    public void ClearLists()
    {
        _sceneIds.Clear();
        _playerIds.Clear();
        // Ids start again from 0 after a clear.
        _idCount = 0;
    }
}
