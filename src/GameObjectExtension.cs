using System;
using UnityEngine;

public static class GameObjectExtension
{
    /// <summary>
    /// Enables or disables the GameObject if it exists.
    /// </summary>
    /// <returns><c>true</c>, if the GameObject's active state was set, <c>false</c> otherwise.</returns>
    /// <param name="go">The GameObject</param>
    /// <param name="active">If set to <c>true</c> active.</param>
    /// <param name="shouldLog">If set to <c>true</c> a warning is logged when the GameObject is null.</param>
    public static bool TrySetActive(this GameObject go, bool active, bool shouldLog = true)
    {
        if (go != null)
        {
            go.SetActive(active);
            return true;
        }

        // else
        if (shouldLog)
        {
            Logger.Warning("GameObject is null:\n" + Environment.StackTrace);
        }
        return false;
    }

    // Enables me while disabling them
    public static void EnableMeDisableThem(this GameObject me,  params GameObject[] them)
    {
        me.SetActive(true);
        for (var index = 0; index < them.Length; index++)
        {
            them[index].SetActive(false);
        }
    }
}
