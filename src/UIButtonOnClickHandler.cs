/*
 * Base for components that run HandleOnClick when the assigned Button is clicked; a subclass that
 * overrides Awake must call base to keep the listener.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public abstract class UIButtonOnClickHandler : MonoBehaviour 
{
    [SerializeField] protected Button _button;

    protected virtual void Awake()
    {
        _button.onClick.AddListener(HandleOnClick);
    }

    protected abstract void HandleOnClick();
}
