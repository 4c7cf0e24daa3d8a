/*
 * Enables or disables one cached UI event system object. On first use it reuses a scene object
 * named "UIEventSystem" or instantiates one from a resource prefab. A destroyed cached object
 * compares equal to null in Unity, so it is looked up again.
 */
using UnityEngine;

public static class UIEventSystem
{
    private static GameObject _uiEventSystem;
    private static ResourcesPrefab _uiEventSystemPrefab = new ResourcesPrefab("GUI/UIEventSystem", true);
    
    public static void ToogleEventSystem(bool enabled)
    {
        if (_uiEventSystem == null)
        {
            _uiEventSystem = GameObject.Find("UIEventSystem");

            if (_uiEventSystem == null)
            {
                _uiEventSystem = InstantiatedUIEventSystem();
            }
        }

        _uiEventSystem.SetActive(enabled);
    }

    private static GameObject InstantiatedUIEventSystem()
    {
        GameObject eventSystem = Object.Instantiate(_uiEventSystemPrefab.Prefab) as GameObject;
        return eventSystem;
    }

}
