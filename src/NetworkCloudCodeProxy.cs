/*
 * Abstract contract for running a named cloud script, reporting results through succeeded or
 * failed events.
 */
using Enums;
using System;

public abstract class NetworkCloudCodeProxy
{
    #region Events

    public abstract event Action<CloudCodeFunctionNames, string> RunCloudScriptSucceeded;
    public abstract event Action<string> RunCloudScriptFailed;

    #endregion

    public abstract void RunCloudScript(string functionName, object parameters);
}
