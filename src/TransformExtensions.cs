using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    public static void ResetTransformLocally(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Also zeroes offsets of a RectTransform so it fills its anchor box after the local reset.
    /// </summary>
    public static void ResetUITransformLocally(this Transform transform)
    {
        transform.ResetTransformLocally();

        // There may be an issue where we want ResetUITransformLocally for something that is a RectTransform but which has a size of 0.  In this case should be use
        // corner to anchor?  Or might we use anchor to corner if there is a problem for example?  It's not clear we would ever run into that particular situation,
        // but this may require additional thought.
        RectTransform rectTransform = transform as RectTransform;
        if (rectTransform != null)
        {
            rectTransform.CornersToAnchors();
        }
    }

    /// <summary>
    /// Recursion depth equals the hierarchy depth.
    /// </summary>
    public static void SetLayerRecursively(this Transform transform, int layer)
    {
        transform.gameObject.layer = layer;

        for (int iChild = 0; iChild < transform.childCount; iChild++)
        {
            SetLayerRecursively(transform.GetChild(iChild), layer);
        }
    }

    public static Transform TryGetChildOf(this Transform transform, string childName)
    {
        // FindChild searches direct children only, and accepts a path with slashes.
        Transform childTransform = transform.FindChild(childName);
        if (childTransform == null)
        {
            Debug.LogError("Child named " + childName + " of parent " + (transform.name) + " could not be found!");
        }

        return childTransform;
    }

    /// <summary>
    /// Returns null, not an empty array, when there are no children; callers must check.
    /// </summary>
    public static Transform[] Children(this Transform transform)
    {
        if (transform.childCount > 0)
        {
            Transform[] children = new Transform[transform.childCount];
            for (int iChild = 0; iChild < children.Length; iChild++)
            {
                children[iChild] = transform.GetChild(iChild);
            }
            return children;
        }

        return null;
    }

    /// <summary>
    /// Unlike Children, always returns a list, empty when there are no RectTransform children.
    /// </summary>
    public static List<RectTransform> RectChildren(this Transform transform)
    {
        List<RectTransform> childrenRectTrans = new List<RectTransform>();
        Transform[] childrenTrans = transform.Children();
        if (childrenTrans != null)
        {
            for (int i = 0; i < childrenTrans.Length; i++)
            {
                RectTransform rectTrans = childrenTrans[i] as RectTransform;
                if (rectTrans != null)
                {
                    childrenRectTrans.Add(rectTrans);
                }
            }
        }

        return childrenRectTrans;
    }

    // This should really be called TryReplaceTWithUInChildrenOfGameObjectTransform.  Because it is really only going to get run on a GameObject's transform.
    public static List<U> ReplaceTWithUInChildren<T, U>(this Transform transform)
        where T : Component
        where U : Component
    {
        List<U> addedComponents = new List<U>();

        // Direct children only; a child with several T components has only the first replaced.
        for (int iChild = 0; iChild < transform.childCount; iChild++)
        {
            Transform child = transform.GetChild(iChild);
            T componentToReplace = null;
            if ((componentToReplace = child.GetComponent<T>()) != null)
            {
                // DestroyImmediate is needed so the slot is free before AddComponent; U is still
                // added to the same GameObject even if one of a conflicting kind remains.
                Object.DestroyImmediate(componentToReplace);
                addedComponents.Add(child.gameObject.AddComponent<U>());
            }
        }

        return addedComponents;
    }

    /// <summary>
    /// Checks direct children at every level before descending, depth-first by child order; returns
    /// the first match.
    /// </summary>
    public static Transform FindChildRecursively(this Transform transform, string childName)
    {
        Transform childTransform = transform.Find(childName);
        if (childTransform != null)
        {
            return childTransform;
        }

        for (int iChild = 0; iChild < transform.childCount; iChild++)
        {
            childTransform = transform.GetChild(iChild).FindChildRecursively(childName);
            if (childTransform != null)
            {
                return childTransform;
            }
        }

        return null;
    }
}
