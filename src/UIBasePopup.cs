/*
 * Base for popups that can be closed by a tap-outside button. It raises PopupDestroyed just before
 * its GameObject is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIBasePopup : UIBaseComponentController
{
    [SerializeField]
    private Button _tapOutsideToCloseButton;

    #region Public events

    private event Action _popupDestroyed;
    /// <summary>
    /// Public add and remove accessors wrap a private event, so outside code can subscribe but only
    /// this class can raise it.
    /// </summary>
    public event Action PopupDestroyed
    {
        add { _popupDestroyed += value; }
        remove { _popupDestroyed -= value; }
    }

    #endregion

    #region init if you override these methods, remember that you must call base.method()

    #region Unity lifecycle

    protected virtual void Awake()
    {
        // The close button is optional. Without one, the popup closes only when code or a subclass
        // calls DestroyPopup.
        if (_tapOutsideToCloseButton != null)
            _tapOutsideToCloseButton.onClick.AddListener(DestroyPopup);
    }

    #endregion

    #endregion

    #region support functions

    #region Due to lifecycle


    protected virtual void DestroyPopup()
    {
        if (_popupDestroyed != null)
            _popupDestroyed();
        Destroy(this.gameObject);
    }
    #endregion

    #endregion
}
