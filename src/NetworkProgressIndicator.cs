/*
 * Shows one shared "communicating with the server" popup that several callers can hold open at
 * once. Each owner object has its own show count. The popup is hidden only when every count is
 * back to zero, or when DismissAll is called. An optional timeout attaches an invoker that
 * dismisses one show for that owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class NetworkProgressIndicator
{
    private const string COMMUNICATING_WITH_SERVER_MESSAGE = "Communicating with the server...";

    private static GameObject _progressPopup;
    private static readonly string NETWORK_PROGRESS_PREFAB_NAME = "UI_NetworkProgressIndicator";
    private static event Action _onIndicatorDismissed;
    public static event Action OnIndicatorDismissed
    {
        add { _onIndicatorDismissed += value; }
        remove { _onIndicatorDismissed -= value; }
    }
    public static bool IsShowing { get; private set; }
    private static Dictionary<object, int> _showCountsForOwners;

    public static void ShowIndicator(object owner, string text = COMMUNICATING_WITH_SERVER_MESSAGE, bool addTimeout = false, float timeoutTime = 15f)
    {
        // The popup and the count table are created together on the first show. Until then a null
        // table means nothing has been shown, so dismiss calls do nothing.
        if (_progressPopup == null)
        {
            GameObject prefab = ObmeLorResources.Instance.Load("GUI/" + NETWORK_PROGRESS_PREFAB_NAME) as GameObject;
            _progressPopup = UIElementSpawner.CreateElementRenderedOnTop(prefab, UICanvasType.Popup);
            _showCountsForOwners = new Dictionary<object, int>();
        }

        int currentCount = 0;
        _showCountsForOwners.TryGetValue(owner, out currentCount);
        // Example: the same owner showing twice has count 2 and must dismiss twice.
        ++currentCount;
        _showCountsForOwners[owner] = currentCount;

        IsShowing = true;
        _progressPopup.TrySetActive(true);
        _progressPopup.transform.SetAsLastSibling();

        // Each timed show adds its own invoker component, and each invoker releases one show for
        // its owner.
        if (addTimeout && _progressPopup != null)
        {
            var delayedInvoke = _progressPopup.AddComponent<DelayedDelegateInvoker>();
            delayedInvoke.InvokeDelay = timeoutTime;
            delayedInvoke.Delegate = () => DismissIndicator(owner);
        }

        // A null text leaves the previous message in place.
        if (text != null)
        {
            Text textField = _progressPopup.GetComponentInChildren<Text>();
            textField.text = text;
        }
    }

    public static void DismissIndicator(object owner)
    {
        if (_showCountsForOwners != null)
        {
            int count;
            if (_showCountsForOwners.TryGetValue(owner, out count))
            {
                // Counts never go below zero. An unknown owner changes nothing but still triggers
                // the all-zero check below.
                if (count > 0)
                {
                    --count;
                    _showCountsForOwners[owner] = count;
                }
            }

            bool dismiss = true;

            foreach (var couple in _showCountsForOwners)
            {
                if (couple.Value > 0)
                {
                    dismiss = false;
                    break;
                }
            }

            if (dismiss)
            {
                DismissIndicator();
            }
        }
    }

    /// <summary>
    /// Clears all owners' counts at once and hides the popup if it exists.
    /// </summary>
    public static void DismissAll()
    {
        if (_showCountsForOwners != null)
        {
            _showCountsForOwners.Clear();
        }

        if (_progressPopup != null)
        {
            DismissIndicator();
        }
    }

    private static void DismissIndicator()
    {
        IsShowing = false;
        _progressPopup.TrySetActive(false);
        // Once hidden no show is pending, so pending timeouts are dropped.
        if (_progressPopup != null)
        {
            foreach (var invoker in _progressPopup.GetComponents<DelayedDelegateInvoker>())
            {
                UnityEngine.Object.Destroy(invoker);
            }
        }

        // Listeners are notified on every hide, whichever path caused it.
        if (_onIndicatorDismissed != null)
        {
            _onIndicatorDismissed();
        }
    }

}
