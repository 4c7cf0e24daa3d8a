/*
 * Spawns the popup prefab on the popup canvas and tracks whether it is visible in the static
 * Showing flag. The flag is set when the popup is created and cleared by NotShowing when the popup
 * object is destroyed.
 */
using UnityEngine;

public static class BBGIncentivePopup
{
    private const string VIPER_RIFLE_LABEL = "wp115";
    private const string DARK_MATTER_LABEL = "wp116";
    private const string ELECTRIC_HONEY_LABEL = "wp117";
    private const string BBG_POPUP = "GUI/33.x_BBG2BBU_Incentive"; 
    
    public static bool Showing{get; set;}
    
    public static void TryShowBBGIncentivePopup()
    {
    }

    private static void DelayedCreatePopup()
    {        
        CreatePopupAndSaveCustomData();
    }

    private static void CreatePopupAndSaveCustomData()
    {
        Showing = true;
        
        GameObject bbg2bbuPopup = UIElementSpawner.CreateElementRenderedOnTop(ObmeLorResources.Instance.Load<GameObject>(BBG_POPUP), UICanvasType.Popup, string.Empty, null);
                
        // Hooking the popup's destruction means Showing goes back to false whatever closes the
        // popup.
        OnDestroyListener listener = bbg2bbuPopup.AddComponent<OnDestroyListener>();
        listener.OnDestroyEvent += NotShowing;            
    }
    
    public static void NotShowing()
    {
        Showing = false;
    }
}
