/*
 * Base for UI panels that controls visibility, input and fading through the CanvasGroup on the
 * same GameObject, which RequireComponent guarantees exists. Show and Hide switch the GameObject
 * itself, while the interaction and raycast setters change the group's interactable and
 * blocksRaycasts flags, and can also change them on every CanvasGroup beneath it. The fade
 * coroutines animate the group's alpha and have to be run through StartCoroutine on an active
 * object.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class UIBaseComponentController : MonoBehaviour
{
    #region support vars

    private CanvasGroup _frameBacker;
    /// <summary>
    /// Looks up the CanvasGroup on first access and caches it, so subclasses can use _frame from
    /// Awake onward without their own lookup.
    /// </summary>
    protected CanvasGroup _frame
    {
        get
        {
            if (_frameBacker == null)
            {
                _frameBacker = GetComponent<CanvasGroup>();
            }
            return _frameBacker;
        }
    }

    #endregion


    #region public api

    public void Hide()
    {
        gameObject.TrySetActive(false);
    }

    public void Show()
    {
        gameObject.TrySetActive(true);
    }

    /// <summary>
    /// Activates the object first, then turns on interaction and raycast blocking; the Hide variant
    /// below does the same steps with the opposite values.
    /// </summary>
    public void ShowAndEnableInteractionAndRaycasts(bool affectChildrenCanvasGroups = false)
    {
        Show();
        EnableUserInteraction(affectChildrenCanvasGroups);
        EnableRaycastBlocking(affectChildrenCanvasGroups);
    }

    public void HideAndDisableInteractionAndRaycasts(bool affectChildrenCanvasGroups = false)
    {
        Hide();
        DisableUserInteraction(affectChildrenCanvasGroups);
        DisableRaycastBlocking(affectChildrenCanvasGroups);
    }

    public void EnableRaycastBlocking(bool affectChildrenCanvasGroups = false)
    {
        SetBlockRaycasts(true, affectChildrenCanvasGroups);
    }

    public void DisableRaycastBlocking(bool affectChildrenCanvasGroups = false)
    {
        SetBlockRaycasts(false, affectChildrenCanvasGroups);
    }

    private void SetBlockRaycasts(bool blocksRaycasts, bool affectChildrenCanvasGroups = false)
    {
        _frame.blocksRaycasts = blocksRaycasts;
        if (affectChildrenCanvasGroups){
            SetChildrenBlockRaycasts(blocksRaycasts);
        }
    }

    private void SetChildrenBlockRaycasts(bool blocksRaycasts)
    {
        // GetComponentsInChildren includes the CanvasGroup on this same object and, by default,
        // only active descendants, so groups under inactive objects keep their old flag.
        CanvasGroup[] _frames = _frame.GetComponentsInChildren<CanvasGroup>();
        foreach (CanvasGroup frame in _frames)
        {
            frame.blocksRaycasts = blocksRaycasts;
        }
    }

    public void EnableUserInteraction(bool affectChildrenCanvasGroups = false)
    {
        SetUserInteraction(true, affectChildrenCanvasGroups);
    }

    public void DisableUserInteraction(bool affectChildrenCanvasGroups = false)
    {
        SetUserInteraction(false, affectChildrenCanvasGroups);
    }

    private void SetUserInteraction(bool interactable, bool affectChildrenCanvasGroups = false)
    {
        _frame.interactable = interactable;

        if (affectChildrenCanvasGroups){
            SetChildrenUserInteraction(interactable);
        }
    }

    private void SetChildrenUserInteraction(bool interactable)
    {
        CanvasGroup[] _frames = _frame.GetComponentsInChildren<CanvasGroup>();
        foreach (CanvasGroup frame in _frames)
        {
            frame.interactable = interactable;
        }
    }

    /// <summary>
    /// Fades from whatever alpha the group has now. The inner fade is started as a nested coroutine
    /// on this component, so the caller must itself run FadeTo with StartCoroutine to wait on it.
    /// </summary>
    public IEnumerator FadeTo(float desiredOpacity, float duration)
    {
        yield return StartCoroutine(FadeToFrom(_frame.alpha, desiredOpacity, duration));
    }

    public IEnumerator FadeToFrom(float startOpacity, float desiredOpacity, float duration)
    {
        float timer = 0f;

        // Alpha follows timer / duration: with start 1, target 0 and duration 0.5, alpha is 0.5
        // once 0.25 s have passed. A duration of zero or less skips the loop entirely.
        while (timer < duration)
        {
            _frame.alpha = Mathf.Lerp(startOpacity, desiredOpacity, timer / duration);
            timer += Time.deltaTime;
            yield return null;
        }

        // Sets the exact target after the loop, because the last lerp factor used inside the loop
        // is below 1 and would leave alpha short of the target.
        _frame.alpha = desiredOpacity;
    }

    #endregion
}
