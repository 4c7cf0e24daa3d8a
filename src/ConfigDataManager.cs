using Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Config data manager.
/// </summary>
public static class ConfigDataManager
{
    /// <summary>
    /// The config data dictionary.
    /// </summary>
    static Dictionary<string, string> _configData;
    /// <summary>
    /// The configuration data proxy.
    /// </summary>
    static NetworkConfigDataProxy _configDataProxy = new PlayFabConfigDataProxy();

    #region Events
    /// <summary>
    /// Occurs when get config data succeeds.
    /// </summary>
    private static event Action _fetchConfigDataSucceeded;
    /// <summary>
    /// Occurs when get config data succeeds.
    /// </summary>
    public static event Action FetchConfigDataSucceeded
    {
        add
        {
            _fetchConfigDataSucceeded += value;
        }
        remove
        {
            _fetchConfigDataSucceeded -= value;
        }
    }
    /// <summary>
    /// Occurs when get config data fails.
    /// </summary>
    private static event Action _fetchConfigDataFailed;
    /// <summary>
    /// Occurs when get config data fails.
    /// </summary>
    public static event Action FetchConfigDataFailed
    {
        add
        {
            _fetchConfigDataFailed += value;
        }
        remove
        {
            _fetchConfigDataFailed -= value;
        }
    }
    #endregion

    /// <summary>
    /// Init this instance.
    /// </summary>
    public static void Init()
    {
        // Unregister just incase
        LoginManager.UserLoginSucceeded -= UserLoginSucceeded;

        _configDataProxy.FetchConfigDataSucceeded -= RaiseFetchConfigDataSucceeded;
        _configDataProxy.FetchConfigDataFailed -= RaiseFetchConfigDataFailed;
        
        // This fetch runs on every successful login, not only the first.
        LoginManager.UserLoginSucceeded += UserLoginSucceeded;
        _configDataProxy.FetchConfigDataSucceeded += RaiseFetchConfigDataSucceeded;
        _configDataProxy.FetchConfigDataFailed += RaiseFetchConfigDataFailed;
    }

    /// <summary>
    /// After logging in, fetch the config data.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    private static void UserLoginSucceeded(string userId)
    {
        FetchConfigData();
    }

    /// <summary>
    /// Fetchs the configuration data
    /// </summary>
    private static void FetchConfigData()
    {
        _configDataProxy.FetchConfigData();
    }

    /// <summary> 
    /// Stores the fetched config data and invokes _fetchConfigDataSucceeded
    /// </summary>
    /// <param name="configData">Config data.</param>
    private static void RaiseFetchConfigDataSucceeded(Dictionary<string, string> configData)
    {
        // The whole dictionary is replaced, so keys missing from a later fetch are gone. Until the
        // first success it is null.
        _configData = configData;

        if (_fetchConfigDataSucceeded != null)
        {
            _fetchConfigDataSucceeded();
        }
    }

    /// <summary> 
    /// Invokes function called _fetchConfigDataFailed
    /// </summary>
    /// <param name="error">Error message</param>
    private static void RaiseFetchConfigDataFailed(string error)
    {
        // The error text is dropped, and subscribers learn only that the fetch failed.
        if (_fetchConfigDataFailed != null)
        {
            _fetchConfigDataFailed();
        }
    }

    /// <summary>
    /// Gets the string data.
    /// </summary>
    /// <returns>The string data.</returns>
    /// <param name="configKey">Config data key.</param>
    public static string GetConfigData(ConfigDataKeys configKey)
    {
        // Null is returned both before the first fetch and for a missing key. Either case is only
        // logged, so callers must handle null.
        if (_configData != null)
        {
            // Keys are looked up by the enum member's name.
            if (_configData.ContainsKey(configKey.ToString()))
            {
                return _configData[configKey.ToString()];
            }
            else
            {
                Debug.Log("Config data key not found: " + configKey);
            }
        }
        else
        {
            Debug.Log("Config data not initialized");
        }
        return null;
    }

    /// <summary>
    /// Gets the float data.
    /// </summary>
    /// <returns>The configuration data value.</returns>
    /// <param name="configKey">Config data key.</param>
    public static float GetConfigDataValue(ConfigDataKeys configKey)
    {
        var value = GetConfigData(configKey);
        var num = 0f;
        // TryParse fails on null and on non-numeric text, and parses with the invariant culture.
        // Either case ends in InvalidCastException, never a default.
        if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out num))
        {
            return num;
        }
        throw new InvalidCastException("Cannot cast config data " + configKey.ToString() + " to float");
    }
}
