/*
 * Holds UI prefab names and screen scaling factors relative to a 1136x640 reference layout.
 */
using UnityEngine;

namespace Constants
{
	public class UIConstants
	{
		public class PrefabNames
		{		
			public const string UI_ROOT 				= "UIRoot";
			public const string UI_EVENTSYSTEM 			= "UIEventSystem";
			public const string MAIN_CANVAS 			= "MainCanvas";
			public const string POPUP_CANVAS 			= "PopupCanvas";
			
			public const string NETWORK_PROGRESS_INDICATOR 	= "UI_NetworkProgressIndicator";

			public const string LOGIN_DEVICE 			= "UI_Login_Device";
			public const string LOGIN_EDITOR 			= "UI_Login_Editor";
			
			public const string PURCHASE_CONFIRMATION_POPUP 	= "UI_PurchaseConfirmationPopup";
			public const string SERVER_BROWSER_POPUP 			= "UI_ServerBrowserPopup";
			public const string CREATE_GAME_POPUP 				= "UI_CreateGamePopup";
			public const string MATCH_END_POPUP					= "UI_MatchEndPopup";
			public const string MATCH_END_REWARDS_POPUP			= "UI_MatchEndRewardsPopup";
			public const string LEVELUP_POPUP					= "UI_LevelUpPopup";
			
			public const string OPEN_CHEST_POPUP				= "UI_OpenChestPopup";
			public const string ICON_SELECTION_POPUP			= "UI_IconSelectionPopup";
		}
		
	
		
		public static readonly Vector2 REFERENCE_RESOLUTION 		= new Vector2( 1136, 640 );
		/// <summary>
		/// Computed once, when the class is first used, from the screen size at that moment, so a
		/// later resolution or orientation change is not reflected. Example: a 2272x1280 screen
		/// gives (2, 2).
		/// </summary>
		public static readonly Vector2 CURRENT_SCREEN_OVER_REFERENCE = new Vector2( Screen.width / REFERENCE_RESOLUTION.x, Screen.height / REFERENCE_RESOLUTION.y );
		/// <summary>
		/// The reciprocal of the previous ratio, which it reads after it has been set because
		/// static initializers run in textual order; a 2272x1280 screen gives (0.5, 0.5).
		/// </summary>
		public static readonly Vector2 REFERENCE_OVER_CURRENT_SCREEN = new Vector2( 1.0f/CURRENT_SCREEN_OVER_REFERENCE.x, 1.0f/CURRENT_SCREEN_OVER_REFERENCE.y );
	}	
}
