/*
 * Subscribes to the static CloudCodeManager success event while the component exists, and passes
 * on only the results of the one function chosen in the inspector to the abstract handler that
 * subclasses implement.
 */
using UnityEngine;
using ObmeLor.Common;

public abstract class CloudScriptSuccededHandler : MonoBehaviour
{
    [SerializeField] protected Enums.CloudCodeFunctionNames _triggeringFunction;
    
    protected abstract void HandleTriggeringFunctionSucceeded(string result);

    /// <summary>
    /// Subclasses that override Awake must call this base version, or the handler never subscribes.
    /// </summary>
    protected virtual void Awake()
    {
        CloudCodeManager.RunCloudScriptSucceeded += this.HandleRunCloudScriptSucceeded;
        return;
    }

    private void HandleRunCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string result)
    {
        if (functionName == _triggeringFunction)
        {
            HandleTriggeringFunctionSucceeded(result);
        }
        return;
    }

    /// <summary>
    /// Unsubscribing here keeps the static event from calling handlers on a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        CloudCodeManager.RunCloudScriptSucceeded -= this.HandleRunCloudScriptSucceeded;
        return;
    }
}
