/*
 * Shows a chest information popup only while the PlayerPrefs key is unset, and sets the key once
 * the popup is created. The instance is kept in a static field so that a later Show or Dismiss can
 * destroy it.
 */
using UnityEngine;

public class NewChestInfoPopup
{
    private const string POPUP_PREFAB = "33.14_Popup_ChestInfo";
    private const string SEEN_POPUP_KEY = "CHEST_INFO_POPUP";

    private static GameObject _currentPopup;

    public static void Show()
    {
        Dismiss();
        if (!PlayerPrefs.HasKey(SEEN_POPUP_KEY))
        {
            GameObject popupObject = ObmeLorResources.Instance.Load<GameObject>("GUI/" + POPUP_PREFAB);
            if (popupObject != null)
            {
                _currentPopup = UIElementSpawner.CreateElementRenderedOnTop(popupObject, UICanvasType.Popup, string.Empty, null);
                PlayerPrefs.SetInt(SEEN_POPUP_KEY, 1);
            }
        }
    }

    public static void Dismiss()
    {
        if (_currentPopup != null)
        {
            GameObject.Destroy(_currentPopup);
        }
    }
}
