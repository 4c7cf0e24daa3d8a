/*
 * Holds the prefab names for the main and equip menus.
 */
namespace Constants
{
	public class MenuPrefabConstants
	{
		public const string MAIN_MENU 			= "1.0_Menu_Main";
		public const string EQUIP_MENU			= "7.0_Menu_Equip";	
	}
}
