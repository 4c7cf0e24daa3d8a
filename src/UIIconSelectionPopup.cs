/*
 * Spawns the icon selection popup prefab on the popup canvas and returns its component, which may
 * be null if the prefab lacks it.
 */
using UnityEngine;

public class UIIconSelectionPopup : UIBasePopup
{
    private static ResourcesPrefab _popupPrefab = new ResourcesPrefab("GUI/UI_IconSelectionPopup");

    public static UIIconSelectionPopup CreatePopup()
    {
        GameObject go = UIElementSpawner.CreateElementRenderedOnTop(_popupPrefab.Prefab, UICanvasType.Popup);
        UIIconSelectionPopup iconSelectionPopup = go.GetComponent<UIIconSelectionPopup>();

        return iconSelectionPopup;
    }
}
