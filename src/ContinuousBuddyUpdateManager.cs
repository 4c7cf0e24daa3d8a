/*
 * Keeps a hidden updater object that survives scene loads and runs two repeating coroutines while
 * buddy updates are switched on. StartUpdatingBuddyLists creates the object and starts both loops
 * by name, and StopUpdatingBuddyLists stops them and destroys it. One loop calls
 * TryUpdateBuddyList every 240 seconds, which goes ahead only when logged in, in the menu state,
 * and more than 30 seconds after the last accepted update. The other loop checks the same login
 * and menu conditions every 120 seconds.
 */
using System.Collections;
using UnityEngine;
using ObmeLorEngine.Core;

public class ContinuousBuddyUpdateManager : MonoBehaviour
{
    private static ContinuousBuddyUpdateManager _instance = null;
    private const float MINIMUM_BUDDY_UPDATE_TIME = 30f;
    private const float BUDDY_UPDATE_DELAY = 240f;
    private const float GAMERTAG_UPDATE_RATE = 120f;

    /// <summary>
    /// These strings must match the iterator method names exactly, because the coroutines are
    /// started and stopped by name.
    /// </summary>
    private const string UPDATE_BUDDY_LISTS_ROUTINE = "UpdateBuddyListsRoutine";
    private const string UPDATE_GAMERTAG_LISTS_ROUTINE = "UpdateBuddyGamertagsRoutine";

    private static GameObject _gameObjectInstance = null;
    /// <summary>
    /// Being static, this value survives Stop and Start, and because it starts at 0, no update
    /// passes until 30 seconds after startup.
    /// </summary>
    private static float _lastBuddyUpdateTime = 0f;

    private static void AllocUpdater()
    {
        // We are allocating only if there is no gameObject and no instance.
        if (_gameObjectInstance == null)
        {
            // We are adding DEBUG log to debug build because we want to make sure
            // we are allocating only one updater.
            Logger.Debug("Create ContinuousBuddyUpdateManager Instance");
            _gameObjectInstance = new GameObject("ContinuousBuddyUpdater");
            DontDestroyOnLoad(_gameObjectInstance);
            _instance = _gameObjectInstance.AddComponent<ContinuousBuddyUpdateManager>();
        }
    }

    private static void DeallocUpdater()
    {
        Destroy(_gameObjectInstance);
        _gameObjectInstance = null;
        _instance = null;
    }

    public static void StartUpdatingBuddyLists()
    {
        // Calling Start while the updater is already running does nothing, so the loops are never
        // doubled.
        if (_instance == null && _gameObjectInstance == null)
        {
            AllocUpdater();
            if (_instance != null)
            {
                _instance.StartCoroutine(UPDATE_BUDDY_LISTS_ROUTINE);
                _instance.StartCoroutine(UPDATE_GAMERTAG_LISTS_ROUTINE);
            }
        }
    }

    public static void StopUpdatingBuddyLists()
    {
        if (_instance != null)
        {
            _instance.StopCoroutine(UPDATE_BUDDY_LISTS_ROUTINE);
            _instance.StopCoroutine(UPDATE_GAMERTAG_LISTS_ROUTINE);
            DeallocUpdater();
        }
    }

    public static void TryUpdateBuddyList()
    {
        // Only allow updates to happen if logged in, not already updating, after the 
        // minimum update time, and only while in the menu
        if (_instance != null &&
            LoginManager.IsLoggedIn &&
            Time.realtimeSinceStartup > _lastBuddyUpdateTime + MINIMUM_BUDDY_UPDATE_TIME &&
            BBLGameManager.Instance.GameState == ObmeLorEngine.Core.Enums.GameState.Menu)
        {
            Logger.Debug("Updating buddy list & requests: " + Time.realtimeSinceStartup + " " + _lastBuddyUpdateTime + MINIMUM_BUDDY_UPDATE_TIME);
            // Example: with the last update at 100, a call at 125 is rejected and one at 131
            // passes, since the time must exceed 130; 131 then becomes the new reference.
            _lastBuddyUpdateTime = Time.realtimeSinceStartup;
        }
    }

    IEnumerator UpdateBuddyListsRoutine()
    {
        while (true)
        {
            TryUpdateBuddyList();
            yield return new WaitForSeconds(BUDDY_UPDATE_DELAY);
        }
    }

    IEnumerator UpdateBuddyGamertagsRoutine()
    {
        while (true)
        {
            if (LoginManager.IsLoggedIn && BBLGameManager.Instance.GameState == ObmeLorEngine.Core.Enums.GameState.Menu)
            {
                Logger.Debug("Update Tags");
            }
            yield return new WaitForSeconds(GAMERTAG_UPDATE_RATE);
        }
    }
}
