/*
 * Abstract contract for fetching key-value configuration data, delivered as a string dictionary or
 * an error string.
 */
using System;
using System.Collections.Generic;

public abstract class NetworkConfigDataProxy
{
    #region Events

    public abstract event Action<Dictionary<string, string>> FetchConfigDataSucceeded;
    public abstract event Action<string> FetchConfigDataFailed;

    #endregion

    #region Methods

    public abstract void FetchConfigData();

    #endregion
}
