using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game item manager.
/// </summary>
public class GameItemManager : MonoBehaviour
{
    #region Constants
    private const string GAME_ITEM_MANAGER_NAME = "GameItemManager";
    private const string VERSION_CUSTOM_DATA_LABEL = "Version";
    private const float RETRY_AFTER_SECONDS = 30f;
    #endregion

    #region Instance
    /// <summary>
    /// The instance.
    /// </summary>
    private static GameItemManager _instance;
    /// <summary>
    /// Gets an the instance of the singleton.
    /// </summary>
    /// <value>The instance.</value>
    public static GameItemManager Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so a new one is created after
            // destruction. The "Manager" tag must be defined in the project, or setting it throws.
            if (_instance == null)
            {
                //Thanks Unity for having zero static initializers.
                var go = new GameObject(GAME_ITEM_MANAGER_NAME);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<GameItemManager>();
                _instance.tag = "Manager";
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// The game items by identifier.
    /// </summary>
    private static Dictionary<string, GameItem> _gameItemsById;

    /// <summary>
    /// The game item proxy.
    /// </summary>
    private static NetworkGameItemProxy _gameItemProxy = new PlayFabGameItemProxy();

    /// <summary>
    /// Gets all game items. Returns null if the game items are not populated.
    /// </summary>
    /// <value>All game items.</value>
    public List<GameItem> AllGameItems
    {
        get
        {
            if (_gameItemsById != null)
            {
                return new List<GameItem>(_gameItemsById.Values);
            }
            return null;
        }
    }

    /// <summary>
    /// Init the instance of the singleton.
    /// </summary>
    public void Init()
    {
        // Resets to empty, so AllGameItems returns an empty list rather than null until a fetch
        // succeeds.
        _gameItemsById = new Dictionary<string, GameItem>();

        //Unset for repeated registrations
        NewUserSetupManager.UserSetup -= HandleUserSetup;
        _gameItemProxy.FetchGameItemsSucceeded -= HandleFetchGameItemsSucceeded;
        _gameItemProxy.FetchGameItemsFailed -= HandleFetchGameItemsFailed;

        NewUserSetupManager.UserSetup += HandleUserSetup;
        _gameItemProxy.FetchGameItemsSucceeded += HandleFetchGameItemsSucceeded;
        _gameItemProxy.FetchGameItemsFailed += HandleFetchGameItemsFailed;
    }

    /// <summary>
    /// Raised after the users catalog items have been fetched.  Fetches all game items.
    /// </summary>
    private void HandleUserSetup()
    {
        // One-shot: later UserSetup raises do not refetch, unless Init is called again and
        // re-subscribes.
        NewUserSetupManager.UserSetup -= HandleUserSetup;
        _gameItemProxy.FetchAllGameItems();
    }

    /// <summary>
    /// Handles the raising of the game items populated event.
    /// </summary>
    public event Action<List<GameItem>> GameItemsPopulated;

    /// <summary>
    /// Handles the fetch game item succeeded event
    /// </summary>
    /// <param name="gameItems">Game items.</param>
    private void HandleFetchGameItemsSucceeded(List<GameItem> gameItems)
    {
        // The catalogue is replaced wholesale on each success.
        _gameItemsById = new Dictionary<string, GameItem>();

        if (gameItems != null)
        {
            foreach (var item in gameItems)
            {
                // A duplicate or null GameItemId throws here. That skips the remaining items and
                // the GameItemsPopulated event.
                _gameItemsById.Add(item.GameItemId, item);
            }

            // Subscribers receive a copy, so changing the list does not alter the catalogue.
            if (GameItemsPopulated != null)
            {
                GameItemsPopulated(AllGameItems);
            }
        }
        else
        {
            Logger.Warning("Game Items returned Null.");
            // A null reply leaves the catalogue empty and retries after 30 s. Retries repeat with
            // no limit while replies stay null or failing.
            StartCoroutine(FetchGameItemsAfterDelay());
        }
    }

    /// <summary>
    /// Handles the fetch game items failed event.
    /// </summary>
    /// <param name="error">Error.</param>
    private void HandleFetchGameItemsFailed(string error)
    {
        Logger.Warning("Get Game Items failed.");
        // The retry coroutine runs on this component and stops if its GameObject is destroyed.
        StartCoroutine(FetchGameItemsAfterDelay());
    }

    /// <summary>
    /// Tries to fetch game item products again after a delay period
    /// </summary>
    /// <returns>The game item products.</returns>
    private IEnumerator FetchGameItemsAfterDelay()
    {
        yield return new WaitForSeconds(RETRY_AFTER_SECONDS);
        _gameItemProxy.FetchAllGameItems();
    }

    /// <summary>
    /// Try to get a game item by id.
    /// </summary>
    /// <returns>The game item. Returns null if the item is not found.</returns>
    /// <param name="id">Item Id.</param>
    public GameItem GetGameItem(string id)
    {
        if (_gameItemsById == null)
        {
            Logger.Warning("Could not return Game item: " + id + ", game items are not populated");
            return null;
        }

        GameItem obj = null;
        // A null id makes TryGetValue throw ArgumentNullException; an unknown id returns null.
        _gameItemsById.TryGetValue(id, out obj);
        return obj;
    }
}
