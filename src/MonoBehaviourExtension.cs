/*
 * Helpers on a MonoBehaviour: one switches its GameObject on or off and logs a stack trace when
 * given null, and one searches upward for the nearest ancestor with a given component.
 */
using System;
using UnityEngine;

public static class MonoBehaviourExtension 
{   
    public static bool TrySetGameObjectActive(this MonoBehaviour mb, bool active, bool shouldLog = true)
    {
        // Unity's overloaded != makes a destroyed component take the logging branch too.
        if (mb != null)
        {
            return mb.gameObject.TrySetActive(active, shouldLog);
        }

        // else
        if (shouldLog)
        {
            Logger.Warning("MonoBehaviour is null:\n" + Environment.StackTrace);
        }
        return false;
    }

    public static T GetNearestComponentUpHierarchy<T>(this MonoBehaviour self) where T : MonoBehaviour
    {
        // The search starts at the parent, so a component on this GameObject itself is never
        // returned; null when no ancestor has one.
        Transform parentTrans = self.transform.parent;
        T foundMB = null;
        while (parentTrans != null && foundMB == null)
        {
            foundMB = parentTrans.gameObject.GetComponent<T>();
            parentTrans = parentTrans.parent;
        }

        return foundMB;
    }
}
